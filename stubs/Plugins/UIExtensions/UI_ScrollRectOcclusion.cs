// Plug-in stand-in for UI Extensions' scroll occlusion: it would hide cells scrolled out of view; nothing is drawn here, so it hides none.
namespace UnityEngine.UI.Extensions
{
    public class UI_ScrollRectOcclusion : MonoBehaviour
    {
        public void Init()
        {
        }
    }
}
