// Engine stand-in: the UI system's types in namespace UnityEngine (Canvas, CanvasGroup, CanvasRenderer, RenderMode, RectTransformUtility, TextGenerator). They keep the values set on them and draw nothing.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        // A screen-space canvas covers the whole screen.
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        // A root canvas sits with its lower left corner at the screen's origin, so that a UI object's world position is its point on the screen.
        void OnEnable()
        {
            if (transform.parent == null && transform is RectTransform) transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Material m_material;
        Texture m_texture;

        public void SetMaterial(Material material, Texture texture)
        {
            m_material = material;
            m_texture = texture;
        }
    }

    public static class RectTransformUtility
    {
        // With no camera (an overlay canvas) world space and screen space are the same.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
    }

    public sealed class TextGenerator
    {
        int m_lineCount;

        // Lays nothing out: counts the lines the text's own line breaks make.
        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_lineCount = string.IsNullOrEmpty(str) ? 0 : str.Split('\n').Length;
            return true;
        }

        public int lineCount { get { return m_lineCount; } }
    }
}
