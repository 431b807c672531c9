/*
 * Each frame, when skipping is enabled, a new touch or a left mouse press calls Skip on every
 * ISkippable in this object and its children that reports it is playing.
 */
using UnityEngine;


namespace BELNEZA.Keystone.UI
{
    public class SkipAnimationController : MonoBehaviour
    {

        internal bool SkipEnabled = true;

        void Update()
        {
            if (!SkipEnabled) return;

            if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
            {
                Skip();
            }
        }

        void Skip()
        {
            // Looked up on every tap, so children added later are included; by default inactive
            // children are not returned.
            ISkippable[] SkippableList = GetComponentsInChildren<ISkippable>();

            for (int i = 0; i < SkippableList.Length; i++)
            {
                if (SkippableList[i].IsPlaying())
                {
                    SkippableList[i].Skip();
                }
            }
        }
    }
}
