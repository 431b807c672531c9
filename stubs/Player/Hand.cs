// The start's part of the device: the user's typed commands (tap, touch, drag, type, wait, waitfor, pause, list), each played on the loop thread over the frames it takes, as the engine's input would deliver it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Hand
{
    static readonly Queue<string> s_commands = new Queue<string>();
    // The command being played: one step a frame; a step that answers false runs again on the next frame.
    static readonly Queue<Func<bool>> s_steps = new Queue<Func<bool>>();

    public static void Enqueue(string line) { lock (s_commands) s_commands.Enqueue(line); }

    public static bool Idle { get { lock (s_commands) return s_commands.Count == 0 && s_steps.Count == 0; } }

    /// <summary>Before each frame: plays the next step of the current command, or starts the next command.</summary>
    public static void Step()
    {
        while (s_steps.Count == 0)
        {
            string line;
            lock (s_commands) { if (s_commands.Count == 0) return; line = s_commands.Dequeue().Trim(); }
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Print("> " + line);
            try { Start(line); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Print("cannot read: " + line); }
        }
        if (s_steps.Peek()()) s_steps.Dequeue();
    }

    static void Start(string line)
    {
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (verb)
        {
            case "tap": Tap(rest); break;
            case "touch": { string[] p = rest.Split(' '); Touch(new Vector2(Number(p[0]), Number(p[1]))); break; }
            case "drag": Drag(rest); break;
            case "type": Type(rest); break;
            case "wait": { float until = -1f, seconds = Number(rest); s_steps.Enqueue(() => { if (until < 0f) until = Time.time + seconds; return Time.time >= until; }); break; }
            case "waitfor": s_steps.Enqueue(() => Find(rest, false) != null); break;
            case "pause": Pause(Number(rest)); break;
            case "list": Then(List); break;
            default: Print("unknown command: " + verb + " (tap, touch, drag, type, wait, waitfor, pause, list)"); break;
        }
    }

    static void Then(Action step) { s_steps.Enqueue(() => { step(); return true; }); }

    // The device's home button: the game goes to the background for that many seconds of real time (no frames run), then comes back.
    static void Pause(float seconds)
    {
        float until = -1f;
        Then(() => { EngineLoop.Pause(true); until = Time.realtimeSinceStartup + seconds; });
        s_steps.Enqueue(() => { if (Time.realtimeSinceStartup < until) return false; EngineLoop.Pause(false); return true; });
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Print(string line) { Console.WriteLine("[Player] t=" + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " " + line); }

    // ---- taps and drags through the event system ----
    static PointerEventData Pointer(Vector2 at) { return new PointerEventData(EventSystem.current) { position = at }; }

    static Vector2 ScreenPoint(GameObject go) { return ToScreen(go.transform.position, go.transform); }

    // A UI object's point on the screen: its root canvas covers the screen.
    static Vector2 ToScreen(Vector3 world, Transform t)
    {
        RectTransform root = t.root as RectTransform;
        if (root == null) return RectTransformUtility.WorldToScreenPoint(null, world);
        Vector3[] c = new Vector3[4];
        root.GetWorldCorners(c);
        float w = c[2].x - c[0].x, h = c[2].y - c[0].y;
        if (w <= 0f || h <= 0f) return new Vector2(world.x, world.y);
        return new Vector2((world.x - c[0].x) / w * Screen.width, (world.y - c[0].y) / h * Screen.height);
    }

    // The pointer down, up and click that the event system delivers to the object (or the nearest ancestor that takes each); an IMGUI button or text field by its label.
    static void Tap(string what)
    {
        GameObject go = Find(what, true);
        if (go == null)
        {
            // On its own frame, so that the next command's tap is not taken for the same OnGUI pass.
            int field = GUI.s_fields.IndexOf(what);
            if (GUI.s_buttons.Contains(what)) Then(() => GUI.s_tapped = what);
            else if (field >= 0) Then(() => GUI.s_focusedField = field);
            else Print("tap: nothing active named " + what);
            return;
        }
        PointerEventData data = Pointer(ScreenPoint(go));
        Then(() =>
        {
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        });
        Then(() =>
        {
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler) == null) Print("tap: " + Path(go) + " takes no tap");
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerExitHandler);
        });
    }

    // The finger down and up at a screen point: Input reports it, and the event system delivers the pointer down, up and click
    // to the topmost shown UI object under the point that takes them (a later sibling, or a later layer, draws over an earlier one).
    static void Touch(Vector2 at)
    {
        PointerEventData data = Pointer(at);
        GameObject hit = null;
        Then(() =>
        {
            Input.Press(at);
            foreach (Transform root in Roots()) if (Drawn(root)) Under(root, at, ref hit);
            ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerDownHandler);
        });
        Then(() =>
        {
            Input.Release();
            ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerClickHandler);
            ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerExitHandler);
        });
    }

    static void Under(Transform t, Vector2 at, ref GameObject hit)
    {
        CanvasGroup g = t.GetComponent<CanvasGroup>();
        if (g != null && (g.alpha <= 0f || !g.blocksRaycasts)) return;
        RectTransform rt = t as RectTransform;
        if (rt != null && TakesPointer(t.gameObject))
        {
            Vector3[] c = new Vector3[4];
            rt.GetWorldCorners(c);
            Vector2 min = ToScreen(c[0], t), max = ToScreen(c[2], t);
            if (at.x >= min.x && at.x <= max.x && at.y >= min.y && at.y <= max.y) hit = t.gameObject;
        }
        foreach (Transform child in Children(t)) Under(child, at, ref hit);
    }

    static bool TakesPointer(GameObject go)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            Behaviour b = c as Behaviour;
            if ((c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler) && b != null && b.isActiveAndEnabled) return true;
        }
        return false;
    }

    // Press on the object, move to the screen point over a few frames, release there; the finger (Input) follows the same path.
    static void Drag(string rest)
    {
        string[] p = rest.Split(' ');
        string what = string.Join(" ", p, 0, p.Length - 2);
        Vector2 to = new Vector2(Number(p[p.Length - 2]), Number(p[p.Length - 1]));
        GameObject go = Find(what, true);
        if (go == null) { Print("drag: nothing active named " + what); return; }
        Vector2 from = ScreenPoint(go);
        PointerEventData data = Pointer(from);
        GameObject dragged = null;
        Then(() =>
        {
            Input.Press(from);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        });
        Then(() =>
        {
            dragged = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            data.pointerDrag = dragged;
            if (dragged == null) Print("drag: " + Path(go) + " takes no drag");
            else ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
        });
        const int Moves = 4;
        for (int i = 1; i <= Moves; i++)
        {
            Vector2 at = Vector3.Lerp(from, to, i / (float)Moves);
            Then(() =>
            {
                data.position = at;
                Input.MoveTo(at);
                if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            });
        }
        Then(() =>
        {
            Input.Release();
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerExitHandler);
        });
    }

    // The open on-screen keyboard gets the text, then reports done; with none open, the focused IMGUI text field takes it.
    static void Type(string text)
    {
        TouchScreenKeyboard keyboard = TouchScreenKeyboard.s_open;
        if (keyboard == null || keyboard.done)
        {
            if (GUI.s_fields.Count > 0) Then(() => GUI.s_typed = text);
            else Print("type: no keyboard is open");
            return;
        }
        Then(() => keyboard.text = text);
        Then(() => keyboard.done = true);
    }

    // ---- what the screen shows ----
    static IEnumerable<Transform> Roots()
    {
        foreach (GameObject go in EngineLoop.AllGameObjects())
            if (go.transform.parent == null && go.activeInHierarchy) yield return go.transform;
    }

    // Its name among its active siblings, with [i] where several share it.
    static string Segment(Transform t)
    {
        int index = 0, count = 0;
        IEnumerable<Transform> siblings = t.parent != null ? (IEnumerable<Transform>)Children(t.parent) : Roots();
        foreach (Transform s in siblings)
        {
            if (s.name != t.name) continue;
            if (s == t) index = count;
            count++;
        }
        return count > 1 ? t.name + "[" + index + "]" : t.name;
    }

    static IEnumerable<Transform> Children(Transform t)
    {
        foreach (Transform c in t) if (c.gameObject.activeInHierarchy) yield return c;
    }

    static string Path(GameObject go)
    {
        string path = Segment(go.transform);
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = Segment(t) + "/" + path;
        return path;
    }

    // A UI object is drawn only under a canvas.
    static bool Drawn(Transform root) { return !(root is RectTransform) || root.GetComponent<Canvas>() != null; }

    // Shown: active, drawn, and under no canvas group faded out (a tab page that is not the current one).
    static bool Shown(GameObject go)
    {
        if (!Drawn(go.transform.root)) return false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.alpha <= 0f) return false;
        }
        return true;
    }

    // The active object whose path ends with the given one (names, with [i] where siblings share a name); a shown one first.
    static GameObject Find(string path, bool report)
    {
        List<GameObject> found = new List<GameObject>();
        string want = "/" + path.Trim('/');
        foreach (Transform root in Roots()) Collect(root, "", "", found, want);
        GameObject best = found.Find(Shown) ?? (found.Count > 0 ? found[0] : null);
        if (report && found.Count > 1) Print("note: " + found.Count + " objects match " + path + "; using " + Path(best));
        return best;
    }

    static void Collect(Transform t, string parentPath, string parentPlainPath, List<GameObject> found, string want)
    {
        string path = parentPath + "/" + Segment(t), plain = parentPlainPath + "/" + t.name;
        if (path.EndsWith(want, StringComparison.Ordinal) || plain.EndsWith(want, StringComparison.Ordinal)) found.Add(t.gameObject);
        foreach (Transform c in Children(t)) Collect(c, path, plain, found, want);
    }

    static bool TakesTap(GameObject go)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            Behaviour b = c as Behaviour;
            if ((c is IPointerClickHandler || c is IPointerDownHandler) && b != null && b.isActiveAndEnabled) return true;
        }
        return false;
    }

    static string Says(GameObject go)
    {
        TMP_Text tmp = go.GetComponent<TMP_Text>();
        if (tmp != null && tmp.enabled) return tmp.text;
        Text text = go.GetComponent<Text>();
        return text != null && text.enabled ? text.text : null;
    }

    // Each shown object that takes a tap, each shown slider's value, and each shown text with what it says; then the IMGUI controls and labels of the last pass.
    static void List()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Transform root in Roots()) if (Drawn(root)) ListUnder(root, sb);
        for (int i = 0; i < GUI.s_buttons.Count; i++)
            sb.Append("  gui button: ").Append(GUI.s_buttons[i].Replace("\n", " ")).Append(GUI.s_buttonColors[i] == Color.white ? "" : GUI.s_buttonColors[i] == Color.green ? " (green)" : " (" + GUI.s_buttonColors[i] + ")").Append('\n');
        foreach (string f in GUI.s_fields) sb.Append("  gui field: ").Append(f).Append('\n');
        foreach (string l in GUI.s_labels) if (l.Trim().Length > 0) sb.Append("  gui label: ").Append(l.Replace("\n", " ")).Append('\n');
        Print("list:\n" + sb.ToString().TrimEnd('\n'));
    }

    static void ListUnder(Transform t, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        CanvasGroup g = go.GetComponent<CanvasGroup>();
        if (g != null && g.alpha <= 0f) return;
        if (TakesTap(go)) sb.Append("  tap:  ").Append(Path(go)).Append('\n');
        Slider slider = go.GetComponent<Slider>();
        if (slider != null && slider.isActiveAndEnabled) sb.Append("  slider: ").Append(Path(go)).Append(": ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append('\n');
        string says = Says(go);
        if (!string.IsNullOrEmpty(says)) sb.Append("  text: ").Append(Path(go)).Append(": ").Append(says.Replace("\n", " ")).Append('\n');
        foreach (Transform c in Children(t)) ListUnder(c, sb);
    }
}
