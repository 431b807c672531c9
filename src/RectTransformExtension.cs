/*
 * Converts a RectTransform's screen area into a Rect whose y is measured down from the top of the
 * screen.
 */
using UnityEngine;

public static class RectTransformExtension  
{
	public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)  
	{
		Vector3[] corners = new Vector3[4];
		Vector3[] screenCorners = new Vector3[2];

		rectTransform.GetWorldCorners(corners);

		if (
			canvas.renderMode == RenderMode.ScreenSpaceCamera ||
			canvas.renderMode == RenderMode.WorldSpace)
		{
			// Corners 1 and 3 are top-left and bottom-right; overlay canvases project with a null
			// camera instead.
			screenCorners[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
			screenCorners[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
		}
		else
		{
			screenCorners[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
			screenCorners[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
		}

		// Flipping y makes the top-left corner the origin: at height 1080, y 900 becomes 180 and y
		// 700 becomes 380, a height of 200.
		screenCorners[0].y = Screen.height - screenCorners[0].y;
		screenCorners[1].y = Screen.height - screenCorners[1].y;

		return new Rect(screenCorners[0], screenCorners[1] - screenCorners[0]);
	}
}
