/*
 * A button component that handles its own pointer events, state animations, click audio and text
 * material presets, and exposes a Button.ButtonClickedEvent as onClick. A click fires only when
 * the pointer went down on the button while it was Interactable and was not cancelled by leaving
 * the button. SetState maps ACTIVE, DISABLED and SELECTED to interactability and to clips of the
 * attached Animation, picked by position. It also forwards the state's style to every
 * MaterialPresetAnimation. A state is ignored when it equals the current one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace BELNEZA.Keystone.UI
{
    public class ButtonBaseController : UIMonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerExitHandler
    {
        /// <summary>
        /// The values are positions in _animClips, which holds the Animation component's clips in
        /// enumeration order. The clips therefore have to be ordered idle, down, up, disabled,
        /// glow.
        /// </summary>
        enum AnimIndex
        {
            IDLE = 0,
            DOWN = 1,
            UP = 2,
            DISABLED = 3,
            GLOW = 4
        }

        [SerializeField]
        private MaterialPresetAnimation[] _presetAnimators;
        [SerializeField]
        private bool Transitions = false;
        [SerializeField]
        public bool Interactable = true;
        [SerializeField]
        private TextMeshProUGUI ButtonText;
        [SerializeField]
        public string AudioBank_Event = "ui_click";

        [SerializeField]
        private Button.ButtonClickedEvent OnClickEvents;

        private ButtonState _state;
        public ButtonState state { get { return _state; } }

        private Animation _anim;
        private List<string> _animClips;

        private UIAudioController _audioController;

        private bool _pointerIn;

        #region INITIALIZATION
        private void Awake()
        {
            _anim = GetComponent<Animation>();
            _audioController = GetComponent<UIAudioController>();

            if (_anim != null)
            {
                _animClips = new List<string>();
                // Clip names are collected once so that PlayAnim can look them up by AnimIndex.
                foreach (AnimationState clip in _anim)
                {
                    _animClips.Add(clip.name);
                }
            }
        }

        /// <summary>
        /// The reset matters because SetState ignores a state equal to the current one. After the
        /// button is re-enabled, setting its old state again replays that state's animation and
        /// material.
        /// </summary>
        private void OnDisable()
        {
            //reset buttons own state on disable
            _state = ButtonState.NONE;
        }

        #endregion

        public Button.ButtonClickedEvent onClick
        {
            get { return OnClickEvents; }
        }

        #region BUTTON_METHODS
        public void SetText(string text)
        {
            if (ButtonText == null) return;

            ButtonText.text = text;
        }

        public void SetColor(Color color)
        {
            if (ButtonText == null) return;

            ButtonText.color = color;
        }

        public void SetState(ButtonState state, bool setMaterial = true)
        {
            // Don't update if same state
            if (state == _state)
                return;

            _state = state;

            // When setMaterial is false, the state and animation change but the text material
            // stays as it is.
            if (setMaterial)
            {
                SetTextMaterial(MaterialPresetAnimation.StateToStyle(state));
            }

            //Play Button State Anims
            switch (_state)
            {
                case ButtonState.ACTIVE:

                    Interactable = true;
                    PlayAnim(AnimIndex.IDLE);

                    break;
                case ButtonState.DISABLED:

                    Interactable = false;
                    PlayAnim(AnimIndex.DISABLED);

                    break;
                case ButtonState.SELECTED:

                    Interactable = true;
                    PlayAnim(AnimIndex.GLOW);

                    break;
                // Any other state, such as NONE, is stored without changing Interactable or
                // playing a clip.
                default:
                    break;
            }
        }


        public void SetTextMaterial(MaterialPresetAnimation.MaterialStyles style)
        {
            for (int i = 0; i < _presetAnimators.Length; ++i)
            {
                _presetAnimators[i].SetTextMaterial(style);
            }
        }
        #endregion


        #region BUTTON_AUDIO_METHODS
        private void PlayAudio()
        {
            // No sound plays when the event name is empty or no AudioManager exists.
            if (!string.IsNullOrEmpty(AudioBank_Event) && AudioManager.Instance != null)
                AudioManager.Instance.PlayFromAudioBank(AudioBank_Event);
        }
        #endregion


        #region BUTTON_ANIM_METHODS
        private void PlayAnim(AnimIndex animIndex)
        {
            if (_anim == null || _animClips == null)
                return;

            // Cast to index
            int index = animIndex.GetHashCode();

            // A button with fewer clips skips the missing states. For example, with three clips,
            // DISABLED (3) and GLOW (4) play nothing.
            if(index >= _animClips.Count)
            {
                return;
            }

            // Without Transitions, any playing clip is stopped and the new one starts at once.
            // With Transitions, DOWN, UP and DISABLED are queued behind a clip that is still
            // playing. IDLE and GLOW, or any clip when nothing is playing, start immediately.
            if (!Transitions)
            {
                _anim.Stop();
                _anim.Play(_animClips[index]);
            }
            else if (_anim.isPlaying && animIndex != AnimIndex.GLOW && animIndex != AnimIndex.IDLE)
            {
                _anim.PlayQueued(_animClips[index]);
            }
            else
            {
                _anim.Play(_animClips[index]);
            }
        }
        #endregion

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Interactable)
            {
                _pointerIn = true;
                PlayAnim(AnimIndex.DOWN);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts only if a pointer-down was seen while Interactable and no
            // OnPointerExit cleared it since.
            if (_pointerIn && Interactable)
            {
                PlayAnim(AnimIndex.UP);
                PlayAudio();
                OnClickEvents.Invoke();
            }
            // Cleared after every click event, whether or not it was handled, so the next click
            // needs a fresh pointer-down.
            _pointerIn = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_pointerIn)
            {
                PlayAnim(AnimIndex.UP);
            }
            _pointerIn = false;
        }
    }
}
