/*
 * Converts colours between HSV and RGB, with every channel read and written as a float in the 0 to
 * 1 range. Each method fills its three out parameters, and a zero saturation or a grey input is
 * handled as a special case.
 */
using UnityEngine;

namespace BELNEZA
{
	public static class ColorConversion
	{
		public static void HSVtoRGB( float h, float s, float v, out float r, out float g, out float b )
		{
			if (s == 0f)
			{
				r = v;
				g = v;
				b = v;
			}
			else
			{
				// The hue is scaled into six sectors, where i is the sector and x - i the position
				// inside it. For example, h = 0.5 gives x = 3 and i = 3, so the result is r = v(1
				// - s), g = v and b = v, which is cyan.
				float x = h * 6f;
				float i = Mathf.Floor( x );
				float f0 = v * ( 1f - s );
				float f1 = v * ( 1f - s * ( x - i ) );
				float f2 = v * ( 1f - s * ( 1f - ( x - i ) ) );
				if ( i == 0f ) { r = v; g = f2; b = f0; }
				else if ( i == 1f ) { r = f1; g = v; b = f0; }
				else if ( i == 2f ) { r = f0; g = v; b = f2; }
				else if ( i == 3f ) { r = f0; g = f1; b = v; }
				else if ( i == 4f ) { r = f2; g = f0; b = v; }
				else { r = v; g = f0; b = f1; }
			}
		}

		public static void RGBtoHSV( float r, float g, float b, out float h, out float s, out float v )
		{
			float min = Mathf.Min(new float[] {r, g, b});
			float max = Mathf.Max(new float[] {r, g, b});
			float dif = max - min;

			v = max;

			if (dif == 0f)
			{
				h = 0f;
				s = 0f;
			}
			else
			{
				float cr = (((max - r) / 6f) + (dif / 2f)) / dif;
				float cg = (((max - g) / 6f) + (dif / 2f)) / dif;
				float cb = (((max - b) / 6f) + (dif / 2f)) / dif;

				s = dif / max;

				// The hue offset depends on which channel is largest. For example, pure red (1, 0,
				// 0) gives cb = cg = 0.667, so h = 0.
				if (r == max) { h = cb - cg; }
				else if (g == max) { h = 1f / 3f + cr - cb; }
				else { h = 2f / 3f + cg - cr; }

				// This wraps h back into the 0 to 1 range.
				if (h < 0f) h += 1f;
				if (h > 1f) h -= 1f;
			}
		}
	}
}
