using Hail.UI;
using System;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Controls a text callout with the given component assets and plays the corresponding animation.
    /// </summary>
    [Obsolete("Use Hail.UI.GlobalCalloutsController instead")]
    public class TextCalloutWidgetController : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI _CalloutText;
        [SerializeField]
        Animation _CalloutAnimator;

        Action _onComplete;

        /// <summary>
        /// Only one callout exists at a time; opening another forces the earlier one to finish.
        /// </summary>
        static TextCalloutWidgetController _currentCallout = null;

        /// <summary>
        /// Generate a callout by loading the shared prefab, setting the text, and then playing the animation. Closes automatically when the animation is complete.
        /// </summary>
        /// <param name="text">The text that The callout will be set to.</param>
        /// <param name="onComplete">The delegate that should be called when the animation is complete.</param>
        [Obsolete("Use Hail.UI.GlobalCalloutsController.ShowCallout instead")]
        public static void ShowTextCallout(string text, Action onComplete = null, string prefabPath = "Hail/1.0_Battle/BattleTextCallout")
        {
            // If the prefab fails to load the callback still runs, so callers are never left
            // waiting.
            TextCalloutWidgetController callout = OpenCallout(prefabPath);
            if (callout != null)
            {
                callout.PlayAndClose(text, onComplete);
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Generate a callout by loading the shared prefab, setting the text and world position, and then playing the animation. Closes automatically when the animation is complete.
        /// </summary>
        /// <param name="text">The text that The callout will be set to.</param>
        /// <param name="position">The world position of the callout.</param>
        /// <param name="onComplete">The delegate that should be called when the animation is complete.</param>
        [Obsolete("Use Hail.UI.GlobalCalloutsController.ShowCallout instead")]
        public static void ShowTextCallout(string text, Vector3 position, Action onComplete = null, string prefabPath = "Hail/1.0_Battle/BattleTextCallout")
        {
            TextCalloutWidgetController callout = OpenCallout(prefabPath);
            if (callout != null)
            {
                // Placed by world position, not anchored position.
                callout.GetComponent<RectTransform>().transform.position = position;
                callout.PlayAndClose(text, onComplete);
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Generate a callout by loading the shared prefab, setting the text and text color, and then playing the animation. Closes automatically when the animation is complete.
        /// </summary>
        /// <param name="text">The text that the callout will be set to.</param>
        /// <param name="color">The color of the callout.</param>
        /// <param name="onComplete">The delegate that should be called when the animation is complete.</param>
        [Obsolete("Use Hail.UI.GlobalCalloutsController.ShowCallout instead")]
        public static void ShowTextCallout(string text, Color color, Action onComplete = null, string prefabPath = "Hail/1.0_Battle/BattleTextCallout")
        {
            TextCalloutWidgetController callout = OpenCallout(prefabPath);
            if (callout != null)
            {
                if (callout._CalloutText != null)
                {
                    callout._CalloutText.color = color;
                }
                callout.PlayAndClose(text, onComplete);
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        static TextCalloutWidgetController OpenCallout(string prefabPath)
        {
            // The prefab is loaded and placed on the overlay layer before the previous callout is
            // ended.
            GameObject callout = UIPrefabsManager.Load(prefabPath, false, true, false);
            if (callout != null)
            {
                // always add the callout to the OVERLAY LAYER
                Hail.UI.WindowsManager.AddToCanvas(callout, Hail.UI.UILayer.OVERLAY);

                // Null when the prefab lacks this component, so later calls would fail.
                TextCalloutWidgetController controller = callout.GetComponent<TextCalloutWidgetController>();

                if (_currentCallout != null)
                {
                    // force completion of the callout since we're stomping it.
                    _currentCallout.CompleteCallout();
                }

                _currentCallout = controller;

                return controller;
            }

            return null;
        }

        void PlayAndClose(string calloutText, Action onComplete)
        {
            if (_CalloutText != null)
            {
                _CalloutText.text = calloutText;
            }

            _onComplete = onComplete;
            // Finishing the animation ends the callout; forcing completion stops this coroutine
            // first.
            StartCoroutine(_CalloutAnimator.PlayWithCallback(() => {
                CompleteCallout();
            }));
        }

        void CompleteCallout()
        {
            // Stops the animation wait so the callback cannot fire a second time from it.
            StopAllCoroutines();

            // Cleared before the callback, so a callout that the callback opens does not stomp
            // this one again.
            _currentCallout = null;

            if (_onComplete != null)
            {
                _onComplete();
            }

            Hail.UI.WindowsManager.RemoveFromCanvas(gameObject);
        }
    }
}
