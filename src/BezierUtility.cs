/*
 * Cubic Bezier helpers for splines whose x coordinate is measured along the curve. GetPoint and
 * GetFirstDerivative evaluate one segment, and SnapToFrame rounds x to a 30-per-unit grid.
 * GetArcTimeLengthMap samples a spline into entries of cumulative x distance, which
 * GetConstantTime then searches to turn a fraction of that distance into spline time. IsKey tests
 * whether an index is a multiple of three.
 */
using UnityEngine;
using System.Collections.Generic;

public class BezierUtility
{
	public const int TARGET_FRAME_RATE = 30;
	public const int APPROXIMATION_INTERVALS = 25; // there are n + 1 points in this

	/// <summary>
	/// Pairs a spline time with the cumulative x distance reached at that time; entries are
	/// appended in increasing time.
	/// </summary>
	public class ArcTimeLength
	{
		public float ArcTime;
		public float ArcLength;

		public ArcTimeLength(float time, float length)
		{
			ArcTime = time;
			ArcLength = length;
		}
	}

	public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		// This is the Bernstein form of a cubic, with t outside 0..1 clamped, so t = 0.5 gives (p0
		// + 3p1 + 3p2 + p3) / 8.
		t = Mathf.Clamp01(t);
		float omt = 1f - t;
		return omt * omt * omt * p0 + 3f * omt * omt * t * p1 + 3f * omt * t * t * p2 + t * t * t * p3;
	}

	public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		t = Mathf.Clamp01(t);
		float omt = 1f - t;
		// At t = 0 the derivative reduces to 3(p1 - p0), and at t = 1 to 3(p3 - p2).
		return 3f * omt * omt * (p1 - p0) + 6f * omt * t * (p2 - p1) + 3f * t * t * (p3 - p2);
	}

	public static Vector3 SnapToFrame(Vector3 point)
	{
		float time = point.x * TARGET_FRAME_RATE;
		// Rounds half up to the nearest frame: x = 0.52 gives 15.6, floor(16.1) = 16, and 16 / 30
		// ≈ 0.533.
		time = Mathf.Floor(time + 0.5f);
		time /= TARGET_FRAME_RATE;
		point.x = time;
		return point;
	}

	public static List<ArcTimeLength> GetArcTimeLengthMap(BezierSpline spline)
	{
		// Samples 25 intervals per curve, so 2 curves give 50 intervals of 0.02 and 51 entries.
		int intervals = APPROXIMATION_INTERVALS * spline.CurveCount;
		float distPart = 1f / intervals;
		float lastLength = 0f;
		Vector3 lastXPoint = spline.Evaluate(0f, false, false);
		List<ArcTimeLength> map = new List<ArcTimeLength>();
		//This index is key!!!
		map.Add(new ArcTimeLength(0f, 0f));
		for (int i = 1; i <= intervals; i++)
		{
			float time = i * distPart;
			Vector3 newXPoint = spline.Evaluate(time, false, false);
			// Only horizontal travel is accumulated, so length grows with x distance and ignores
			// y.
			lastLength += Mathf.Abs(newXPoint.x - lastXPoint.x);
			map.Add(new ArcTimeLength(time, lastLength));
			lastXPoint = newXPoint;
		}
		return map;
	}

	public static float GetConstantTime(float u, List<ArcTimeLength> arcTimeLengthMap)
	{
		if (u <= 0f)
		{
			return 0f;
		}
		else if (u >= 1f)
		{
			return 1f;
		}
		if (arcTimeLengthMap == null || arcTimeLengthMap.Count == 0)
		{
			return 0f;
		}
		// The last entry holds the total, so a map whose x never changes returns 0.
		float totallength = arcTimeLengthMap[arcTimeLengthMap.Count - 1].ArcLength;
		if (totallength <= float.Epsilon)
		{
			return 0f;
		}
		float lengthAtTime = u * totallength; // u% of total length
		int lerpIndex = 0;
		int upIndex = 1;
		float prevLength = 0f;
		float nextLength = 0f;
		// This linear scan finds the first bracket whose length range holds the target. Example:
		// with entries (0.04, 1) and (0.08, 3) and a total of 10, u = 0.2 gives target 2, the
		// bracket at i = 2, lerpAmount 0.5 and time 0.06.
		for (int i = 1; i < arcTimeLengthMap.Count; i++)
		{
			nextLength = arcTimeLengthMap[i].ArcLength;
			if (lengthAtTime >= prevLength && lengthAtTime <= nextLength)
			{
				upIndex = i;
				lerpIndex = i - 1;
				break;
			}
			prevLength = nextLength;
		}
		lerpIndex = Mathf.Clamp(lerpIndex, 0, arcTimeLengthMap.Count - 1);
		upIndex = Mathf.Clamp(upIndex, 0, arcTimeLengthMap.Count - 1);
		float lerpAmount = (lengthAtTime - prevLength) / (nextLength - prevLength);
		float startTime = arcTimeLengthMap[lerpIndex].ArcTime;
		float endTime = arcTimeLengthMap[upIndex].ArcTime;
		float timeLength = endTime - startTime;
		float finalTime = arcTimeLengthMap[lerpIndex].ArcTime + (timeLength * lerpAmount);
		return finalTime;
	}

	public static bool IsKey(int index)
	{
		// True for 0, 3, 6 and so on.
		return index % 3 == 0;
	}
}
