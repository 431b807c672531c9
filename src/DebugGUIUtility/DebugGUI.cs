/*
 * Wraps Unity's GUILayout calls so that sizes and positions are given as fractions of the screen
 * instead of pixels. Begin and end calls must be paired within one GUI pass: Area with XArea,
 * Center with XCenter, H with XH, V with XV, and ScrollArea with XScroll. Several methods change
 * the shared GUI.skin styles, so margins and scrollbar sizes they set carry over to every later
 * control drawn with that skin. Box and SmallBox paint their backgrounds with one-pixel textures
 * that MakeTex caches by colour.
 */
namespace DebugGUIUtility
{
using System.Collections.Generic;
using UnityEngine;

public static class DebugGUI
{
    /// <summary>
    /// Holds one texture per distinct colour, filled by MakeTex and never cleared.
    /// </summary>
    static Dictionary<string,Texture2D> texList = new Dictionary<string, Texture2D>();

    static Texture2D MakeTex(Color col) {
        // Joins the r, g, b and a values, so opaque red gives "1_0_0_1" and equal colours share
        // one texture.
        string key = col.r + "_" + col.g + "_" + col.b + "_" + col.a;
        if (!texList.ContainsKey(key)) {
            Color[] pix = new Color[] { col };
            Texture2D result = new Texture2D(1, 1);
            result.SetPixels(pix);
            result.Apply();
            texList.Add(key, result);
        }
        return texList[key];
    }

	public static void Area() {
		Area(1f, 1f, 0f, 0f);
	}
	
	public static void Area(float width, float height) {
		Area(width, height, 0f, 0f);
	}
	
	/// <summary>
	/// Fractions scale by screen size: on a 1000-pixel-wide screen, width 0.5 and x 0.25 give a
	/// 500-pixel area starting at pixel 250.
	/// </summary>
	public static void Area(float width, float height, float x, float y) {
		GUI.skin.button.margin = new RectOffset(0, 4, 0, 4);
		GUI.skin.label.margin = new RectOffset(0, 4, 0, 4);
		GUI.skin.textField.margin = new RectOffset(0, 4, 0, 4);
		GUILayout.BeginArea(new Rect(x * Screen.width, y * Screen.height, width * Screen.width, height * Screen.height));
	}
		
	public static void XArea() {
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Flexible space on every side pushes whatever is drawn before XCenter into the middle of the
	/// enclosing area.
	/// </summary>
	public static void Center() {
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
	}
	
	public static void XCenter() {
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
	}
	
	public static void H() {
		GUILayout.BeginHorizontal();
	}
	
	public static void XH() {
		GUILayout.EndHorizontal();
	}
	
	public static void V() {
		GUILayout.BeginVertical();
	}
	
	public static void XV() {
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Opens and closes its own area, so it does not join the current layout, and it changes the
	/// shared box style for later boxes as well.
	/// </summary>
	public static void Box(float width, float height, float x, float y, Color color = default(Color)) {
		GUI.color = Color.white;
		GUILayout.BeginArea(new Rect(x * Screen.width, y * Screen.height, width * Screen.width, height * Screen.height));
		GUIStyle boxes = GUI.skin.box;
		boxes.margin = new RectOffset(0, 0, 0, 0);
        boxes.normal.background = MakeTex(color);
		GUILayout.Box(string.Empty, boxes, GUILayout.Width(width * Screen.width), GUILayout.Height(height * Screen.height));
		GUILayout.EndArea();
	}
	
    /// <summary>
    /// Like Box, but placed in the current layout flow instead of in its own area.
    /// </summary>
    public static void SmallBox(float width, float height, Color color = default(Color))
    {
        GUI.color = Color.white;
        GUIStyle boxes = GUI.skin.box;
        boxes.margin = new RectOffset(0, 0, 0, 0);
        boxes.normal.background = MakeTex(color);
        GUILayout.Box(string.Empty, boxes, GUILayout.Width(width * Screen.width), GUILayout.Height(height * Screen.height)); 
    }

	/// <summary>
	/// Returns the new scroll position, which the caller must keep and pass back on the next pass.
	/// The slider thumb is always 4% of screen width, whatever scrollBarWidth is.
	/// </summary>
	public static Vector2 ScrollArea(float width, float height, Vector2 scroll, float scrollBarWidth = 0f) {
		GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * scrollBarWidth;
		GUI.skin.verticalScrollbar.fixedWidth = Screen.width * scrollBarWidth;
		GUI.skin.verticalSlider.fixedWidth = Screen.width * scrollBarWidth;
		GUI.skin.verticalSliderThumb.fixedWidth = Screen.width * 0.04f;
		GUI.skin.horizontalScrollbarThumb.fixedHeight = 0.1f;
		GUI.skin.horizontalScrollbar.fixedHeight = 0.1f;
		GUI.skin.horizontalSlider.fixedHeight = 0.1f;
		GUI.skin.horizontalSliderThumb.fixedHeight = 0.1f;
		return GUILayout.BeginScrollView(scroll, false, true, GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
	}
	
	public static void XScroll() {
		GUILayout.EndScrollView();
	}
	
	/// <summary>
	/// With a positive indent, an empty label of indent times screen width, less 5 pixels, sits
	/// left of the drawn content; otherwise only a vertical group wraps draw.
	/// </summary>
	public static void Indent(System.Action draw, float indent = 0f) {
		if(indent > 0f) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Empty, GUILayout.Width((indent * Screen.width) - 5));
		}
		GUILayout.BeginVertical();
		draw();
		GUILayout.EndVertical();
		if(indent > 0f) {
			GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Returns true on every frame while the button is held, not just once per click.
    /// </summary>
    public static bool RepeatButton(string text, float width = 0.25f, float height = 0.25f)
    {
        return GUILayout.RepeatButton(text, GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
    }

	/// <summary>
	/// Each size is 4 pixels less than the screen fraction, the same as the right and bottom
	/// margins Area sets.
	/// </summary>
	public static bool Button(string text, float width = 0.25f, float height = 0.25f) {
		return GUILayout.Button(text, GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
	}
	
	/// <summary>
	/// Centre alignment applies only to this field; the shared style is then set back to left
	/// alignment.
	/// </summary>
	public static string TextBox(string text, float width = 0.25f, float height = 0.25f) {
		GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
		string s = GUILayout.TextField(text, GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
		GUI.skin.textField.alignment = TextAnchor.MiddleLeft;
		return s;
	}

	/// <summary>
	/// Text that fails TryParse, such as "12a", returns the old value, and the field shows that
	/// value again on the next pass.
	/// </summary>
	public static int IntBox(int value, float width = 0.25f, float height = 0.25f) {
		GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
		string s = GUILayout.TextField(value.ToString(), GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
		GUI.skin.textField.alignment = TextAnchor.MiddleLeft;
		int parsed;
		return int.TryParse(s, out parsed) ? parsed : value;
	}

	
	public static void Label(string text, float width = 0.25f, float height = 0.25f) {
		GUILayout.Label(text, GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
	}
	
	public static void Label(int value, float width = 0.25f, float height = 0.25f) {
		GUILayout.Label(value.ToString(), GUILayout.Width((width * Screen.width) - 4), GUILayout.Height((height * Screen.height) - 4));
	}

}



}
