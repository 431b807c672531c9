/*
 * Animates TextMeshPro text through one TextAnimController per text object, added on first use by
 * the extension methods. A text animation tweens plain integers or "a/b" pairs toward a target
 * string, while a number animation counts between two ints and then runs a callback. Both start
 * coroutines on the controller after stopping any already running, so a new request of either kind
 * cancels the previous one. TMProLink separately opens the clicked link's ID as a URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public static class TMProExtension
    {
        public static void Animate( this TextMeshProUGUI tmpText, string targetText, float time = 1.0f, bool delay = false )
        {
            TextAnimController controller = tmpText.GetComponent<TextAnimController>();
            if( controller == null ) {
                // Added on demand, so these methods give each text object at most one controller,
                // shared by all its animations.
                controller = tmpText.gameObject.AddComponent<TextAnimController>();
            }
            if( controller != null ) {
                controller.Animate( tmpText, targetText, time, delay );
            }
        }
        
        public static void Animate( this TextMeshProUGUI tmpText, int startAmount, int targetAmount, System.Action onComplete = null, float duration = 1.0f, float delayStart = 0.0f )
        {
            TextAnimController controller = tmpText.GetComponent<TextAnimController>();
            if( controller == null ) {
                controller = tmpText.gameObject.AddComponent<TextAnimController>();
            }
            if( controller != null ) {
                controller.AnimateNumbers( tmpText, startAmount, targetAmount, onComplete, duration, delayStart );
            }
        }

        /// <summary>
        /// Stops without passing a target, so the controller applies the last stored target text.
        /// </summary>
        public static void SkipAnimation( this TextMeshProUGUI tmpText )
        {
            TextAnimController controller = tmpText.GetComponent<TextAnimController>();
            if( controller != null ) {
                controller.StopAnimation();
            }
        }

        /// <summary>
        /// Unlike SkipAnimation this only halts the coroutines, leaving the last intermediate value
        /// on screen and skipping any pending onComplete callback.
        /// </summary>
        public static void StopAnimation( this TextMeshProUGUI tmpText )
        {
            TextAnimController controller = tmpText.GetComponent<TextAnimController>();
            if( controller != null ) {
                controller.StopAllCoroutines();
            }
        }

        public static void Text( this TextMeshProUGUI tmpText, string txt)
        {
            if( tmpText != null ) {
                tmpText.text = txt;
            }
        }
    }
    [RequireComponent( typeof( TextMeshProUGUI ) )]
    public class TMProLink : MonoBehaviour, IPointerClickHandler
    {
        private TextMeshProUGUI _text;

        void Awake()
        {
            _text = GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// Hit-tests with Input.mousePosition and the UI camera from WindowsManager rather than the
        /// event's own position.
        /// </summary>
        public void OnPointerClick( PointerEventData eventData ) {
            Camera uiCamera = WindowsManager.Instance.GetUICamera();
            int linkIndex = TMP_TextUtilities.FindIntersectingLink( _text, Input.mousePosition, uiCamera );
            // FindIntersectingLink returns -1 when no link is under the pointer; the length check
            // also keeps the index inside the link array.
            if( linkIndex != -1 && linkIndex < _text.textInfo.linkInfo.Length ) { // was a link clicked?
                TMP_LinkInfo linkInfo = _text.textInfo.linkInfo[linkIndex];
                // The link's ID text, not its visible text, is passed to Application.OpenURL.
                Application.OpenURL( linkInfo.GetLinkID() );
            }
        }
    }

    public class TextAnimController : MonoBehaviour {
        private TextMeshProUGUI _tmpText;
        /// <summary>
        /// Cached so the optional one-second delay reuses a single wait object.
        /// </summary>
        private WaitForSeconds _waitOneSec  = new WaitForSeconds( 1.0f );
        /// <summary>
        /// Remembered target that StopAnimation applies when called without an explicit one.
        /// </summary>
        private string _targetText          = string.Empty;

        public void Animate( TextMeshProUGUI tmpText, string targetText, float time, bool delay ) {
            if( tmpText.Equals( targetText ) ) {
                return;
            }
            _tmpText = tmpText;
            _targetText = targetText;
            // Coroutines cannot start on an inactive object, so in that case the target is shown
            // at once.
            if( gameObject.activeInHierarchy ) {
                StopAllCoroutines();
                StartCoroutine( AnimateRoutine( targetText, time, delay ) );
            } else {
                _tmpText.text = targetText;
            }
        }

        public void StopAnimation( string targetText = "" ) {
            StopAllCoroutines();
            if( string.IsNullOrEmpty( targetText ) ) {
                targetText = _targetText;
            }
            // If no target was given and none was stored, the text is left as it is.
            if( _tmpText  != null && !string.IsNullOrEmpty( targetText ) ) {
                _tmpText.text = targetText;
            }
        }
        IEnumerator AnimateRoutine( string targetText, float time, bool delay ) {
            int origIntValue = 0;
            // StartCoroutine runs the routine synchronously up to its first yield, so the current
            // text is parsed as it stands at the Animate call.
            if( int.TryParse( _tmpText.text, out origIntValue ) ) {
                int intValue = 0;
                // If the target is not an integer the tween is skipped and the target string is
                // set directly below.
                if( int.TryParse( targetText, out intValue ) ) {
                    if( delay ) {
                        yield return _waitOneSec;
                    }
                    float currTime = 0;
                    float currValue = 0;
                    while( currTime < time ) {
                        currTime += Time.deltaTime;
                        // Clamping currTime makes the final frame land exactly on the target
                        // value.
                        if( currTime > time ) {
                            currTime = time;
                        }
                        // The lerped value is truncated to int, so going from 0 to 10 over 1
                        // second, a frame at 0.55 seconds shows 5.
                        currValue = Mathf.Lerp( origIntValue, intValue, currTime / time );
                        string val = ((int)currValue ).ToString();
                        // The progress sound plays only on frames where the displayed number
                        // actually changes.
                        if( _tmpText.text !=  val ) {
                            AudioManager.Instance.PlayFromAudioBank( "ui_progress" );
                        }
                        _tmpText.text = val;
                        yield return null;
                    }
                }
                _tmpText.text = targetText;
                yield break;
            }

            // Otherwise both strings must be exactly two slash-separated parts, as in "3/10".
            string[] valueTexts = _tmpText.text.Split( '/' );
            string[] targetValueTexts = targetText.Split( '/' );
            if( valueTexts.Length != 2 || targetValueTexts.Length != 2 ) {
                Debug.LogError( "Unhandled text formats for TextAnimController: " +  _tmpText + ", " + targetText);
                _tmpText.text = targetText;
                yield break;
            }
            int firstOrigValue = 0;
            // Any part that fails to parse skips the tween and falls through to setting the target
            // directly.
            if( int.TryParse( valueTexts[0], out firstOrigValue ) ) {
                int secondOrigValue = 0;
                if( int.TryParse( valueTexts[1], out secondOrigValue ) ) {
                    int firstTargetValue = 0;
                    if( int.TryParse( targetValueTexts[0], out firstTargetValue ) ) {
                        int secondTargetValue = 0;
                        if( int.TryParse( targetValueTexts[1], out secondTargetValue ) ) {
                            if( delay ) {
                                yield return _waitOneSec;
                            }
                            float currTime = 0;
                            float currFirstValue = 0;
                            float currSecondValue = 0;
                            while( currTime < time ) {
                                currTime += Time.deltaTime;
                                if( currTime > time ) {
                                    currTime = time;
                                }
                                currFirstValue = Mathf.Lerp( firstOrigValue, firstTargetValue, currTime / time );
                                currSecondValue = Mathf.Lerp( secondOrigValue, secondTargetValue, currTime / time );
                                // Both halves move together; animating "3/10" to "5/20" over 1
                                // second shows "4/15" at the halfway frame.
                                string text = (( int )currFirstValue).ToString() + "/" + (( int )currSecondValue).ToString();
                                if( _tmpText.text != text ) {
                                    AudioManager.Instance.PlayFromAudioBank( "ui_progress" );
                                }
                                _tmpText.text = text;
                                yield return null;
                            }
                        }
                    }
                }
            }
            _tmpText.text = targetText;
            yield break;
        }
        public void AnimateNumbers(TextMeshProUGUI tmpText, int startAmount, int targetAmount, System.Action onComplete = null, float duration = 1.0f, float delayStart = 0.0f ) {
            // Equal amounts finish immediately, still invoking onComplete so callers can rely on
            // it.
            if( startAmount == targetAmount ) {
                tmpText.text = targetAmount.ToString();
                if( onComplete != null ) {
                    onComplete();
                }
                return;
            }
            // Inactive objects jump to the final value and call onComplete synchronously.
            if( gameObject.activeInHierarchy ) {
                StopAllCoroutines();
                StartCoroutine( AnimateNumbersRoutine( tmpText, startAmount, targetAmount, onComplete, duration, delayStart ) );
            } else {
                tmpText.text = targetAmount.ToString();
                if( onComplete != null ) {
                    onComplete();
                }
            }
        }
        public IEnumerator AnimateNumbersRoutine( TextMeshProUGUI tmpText, int startAmount, int targetAmount, System.Action onComplete = null, float duration = 1.0f, float delayStart = 0.0f )
        {
            if(delayStart > 0.0f ) {
                yield return new WaitForSeconds( delayStart );
            }

            var time    = 0.0f;
            var lastAmount  = startAmount;
            // Time is advanced before the lerp, so the first shown value is already past
            // startAmount; the loop ends on the first frame with time beyond duration, where
            // Mathf.Lerp clamps to 1 and shows targetAmount exactly.
            while( time <= duration ) {
                time += Time.deltaTime;
                var currAmount = (int) Mathf.Lerp( startAmount, targetAmount, time / duration );
                tmpText.text = currAmount.ToString();
                lastAmount = currAmount;
                yield return null;
            }

            // onComplete runs only if the routine finishes; a later StopAllCoroutines on this
            // controller prevents it.
            if( onComplete != null ) {
                onComplete();
            }
        }
    }
}
