/*
 * Moves this object along a straight line between two points, scaling the offset by an
 * AnimationCurve over Duration seconds, optionally for several passes, then restores the local
 * position saved at the start. Animate stops any running animation, records the start state and
 * starts AnimateRoutine with a wrapper that clears IsAnimating and invokes the caller's callback
 * once. StopAnimation cancels the coroutines and does the same cleanup directly.
 */
using System.Collections;
using UnityEngine;
using System;

namespace BELNEZA.Keystone
{
    public class AnimCurveTool : MonoBehaviour
    {
        public AnimationCurve Curve;
        public Vector3 TargetPos;
        public float Duration = 1f;

        /// <summary>
        /// Passes completed so far; shared by the nested AnimateRoutine calls and reset by Animate.
        /// </summary>
        int _count;
        System.Action _onComplete;
        Vector3 _origPos;

        public bool IsAnimating { get; private set; }

        public void Animate(Vector3 startPos, Vector3 targetPos, Action onComplete = null, int count = 1)
        {
            if (IsAnimating)
                StopAnimation();
            _count = 0;
            IsAnimating = true;
            _origPos = transform.localPosition;
            _onComplete = onComplete;

            StartCoroutine(AnimateRoutine(startPos, targetPos, count, () =>
                {
                    IsAnimating = false;
                    transform.localPosition = _origPos;
                    if(_onComplete != null)
                    	_onComplete();
                    _onComplete = null;
                }));
        }

        public void StopAnimation()
        {
            StopAllCoroutines();
            IsAnimating = false;
            transform.localPosition = _origPos;
            if (_onComplete != null)
            {
                _onComplete();
                _onComplete = null;
            }
        }

        public IEnumerator AnimateRoutine(Vector3 startPos, Vector3 targetPos, int count = 1, Action onComplete = null)
        {
            float elapsed = 0.0f;
            float time = 0;

            while (time < 1f)
            {
                elapsed += Time.deltaTime;
                // With Duration 2 and 0.5 s elapsed the curve is sampled at 0.25; the loop ends on
                // the first frame that reaches 1.
                time = elapsed / Duration;
                Vector3 dist = targetPos - startPos;
                transform.position = startPos + (dist * Curve.Evaluate(time));
                yield return null;
            }

            _count++;

            // With count 3 the routine nests twice more; only the outermost call holds onComplete,
            // so it fires once after the last pass.
            if (_count < count)
            {
                yield return StartCoroutine(AnimateRoutine(startPos, targetPos, count));
            }
            if (onComplete != null)
            	onComplete();
        }
    }
}
