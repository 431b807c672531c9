/*
 * Animates a horizontal ScrollRect between normalized positions and reports a hero when a user
 * drag moves it. Scroll eases from the last set position to target/total. OnScroll turns a drag
 * into a full move to one end: right for Orc, left for Human. Scrolling stays set and the
 * ScrollRect disabled for the whole move, and CharacterSelectController reads that flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace UI
{
    public class CharacterSelectScrollController : MonoBehaviour
    {
        public ScrollRect SelectorScrollRect;
        public float ScrollDuration = 0.2f;
        public bool ScrollEnabled = true;
        
        internal bool Scrolling = false;

        private int _currentIndex;
        private float _currentScroll;
        private Action<CharacterSelectController.Heroes> _onSelect;

        void Start()
        {
            SelectorScrollRect.onValueChanged.AddListener(OnScroll);
        }

        public void Init(Action<CharacterSelectController.Heroes> onSelect)
        {
            _onSelect = onSelect;
        }

        void SelectCharacter(CharacterSelectController.Heroes character)
        {
            if(_onSelect != null)
            {
                _onSelect(character);
            }
        }

        public void Scroll(int target, int total, Action callback = null)
        {
            // Example: target 2 with total 4 moves to 0.5.
            InternalScroll(_currentScroll, (float)target / total, callback);
        }

        void InternalScroll(float start, float end, Action callback = null)
        {
            StartCoroutine(ScrollRoutine(start, end, callback));
        }

        public void OnScroll(Vector2 pos)
        {
            if(!ScrollEnabled)
            {
                return;
            }

			// The vertical position is pinned to 0 on every change, even while a move runs.
			SelectorScrollRect.verticalNormalizedPosition = 0;
			
            if(Scrolling)
            {
                return;
            }

            // A drag past the stored position moves fully right and selects Orc unless it is
            // already at 1; a drag back moves fully left to Human unless it is already at 0.
            if(SelectorScrollRect.horizontalNormalizedPosition > _currentScroll && _currentScroll != 1)
            {
                InternalScroll(0, 1, ()=>SelectCharacter(CharacterSelectController.Heroes.Orc));
            }
            else if(SelectorScrollRect.horizontalNormalizedPosition < _currentScroll && _currentScroll != 0)
            {
                InternalScroll(1, 0, ()=>SelectCharacter(CharacterSelectController.Heroes.Human));
            }
        }

        IEnumerator ScrollRoutine(float start, float final, Action callback = null)
        {
            Scrolling = true;
            SelectorScrollRect.enabled = false;

            if(ScrollDuration > 0)
            {
                float currTime = 0;
                float currentPos = start;
                while(currTime < ScrollDuration)
                {
                    currTime += Time.deltaTime;
                    // Lerp clamps t to 1, and final is set again after the loop, so the move ends
                    // exactly on it; a duration of 0 jumps straight there.
                    _currentScroll = Mathf.Lerp(start, final, currTime / ScrollDuration);
                    SelectorScrollRect.horizontalNormalizedPosition = _currentScroll;

                    yield return null;
                }
            }

            _currentScroll = final;
            SelectorScrollRect.horizontalNormalizedPosition = _currentScroll;

            Scrolling = false;
            SelectorScrollRect.enabled = true;

            if(callback != null)
            {
                callback();
            }
        }
    }
}
