/*
 * Lets a tap open the mobile on-screen keyboard and polls it every frame. While typing, it mirrors
 * the keyboard text into a UI Text within a length limit. When the keyboard reports done without a
 * cancel, it flattens line breaks, passes the text to the registered submit callback and clears
 * both stored texts. OpenKeyboard must run before Update does anything, since polling depends on
 * isKeyboardOpen and a non-null keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace BELNEZA.Keystone.UI
{
    [Serializable]
    public class MobileKeyboardInputController : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Upper bound on text length. The text accepted while typing is always strictly shorter
        /// than this value.
        /// </summary>
        private int maxLength = 255;

        public Text myText;
        private Action<string> _onSubmit;

        private TouchScreenKeyboard Keyboard;
        private string KeyboardText = string.Empty;
        private bool isKeyboardOpen;

        public void SetMaxText(int l)
        {
            maxLength = l;
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            OpenKeyboard();
        }

        public void OpenKeyboard()
        {
            //Dev Note: Using Single line until we decide how to enable/disable multi-line.
			Keyboard = TouchScreenKeyboard.Open(KeyboardText, TouchScreenKeyboardType.Default, false, false);
            // This flag is what makes Update poll the keyboard. It is cleared only when a
            // non-canceled entry is done.
            isKeyboardOpen = true;
        }

        public void RegisterOnSubmit(Action<string> onSubmit)
        {
            _onSubmit = onSubmit;
        }

        /// <summary>
        /// Sends the displayed text as it is, without replacing line breaks and without clearing
        /// it, unlike the done path in Update.
        /// </summary>
        public void SubmitText()
        {
            if (_onSubmit != null)
            {
                _onSubmit(myText.text);
            }
        }

        void Update()
        {
            if (isKeyboardOpen && Keyboard != null)
            {
                if (Keyboard.done && !Keyboard.wasCanceled)
                {
                    //// Finished Keyboard
                    isKeyboardOpen = false;

                    // Line breaks become spaces before the callback sees the text, so "a\nb" is
                    // submitted as "a b".
                    if (_onSubmit != null) {
                        //SDK does not seem to allow turning off multi-line...
                        myText.text = myText.text.Replace('\n', ' ');
                        myText.text = myText.text.Replace('\r', ' ');

                        _onSubmit(myText.text);
                    }

                    // Cleared whether or not a callback is registered, so the next OpenKeyboard
                    // starts empty.
                    myText.text = string.Empty;
                    KeyboardText = string.Empty;
                }
                else
                {
                    //// Updating Keyboard
                    if (Keyboard != null)
                    {
                        // Text is still within limits
                        if (Keyboard.text.Length < maxLength)
                        {
                            // With the default 255, a 254-character entry is mirrored. Reaching
                            // 255 sends the else branch, which writes the last accepted text back
                            // into the keyboard.
                            KeyboardText = Keyboard.text;
                            myText.text = KeyboardText;
                        }
                        else
                        {
                            // Text exceeded the limit, restore keyboard text
                            Keyboard.text = KeyboardText;
                        }
                    }
                }
            }
        }
    }
}
