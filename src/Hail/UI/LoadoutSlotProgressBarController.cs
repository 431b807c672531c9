/*
 * Displays a card's level progress as a filled bar, a text and a state-dependent animation and
 * sprite. The slot controller calls Set with the accumulated and required duplicates and a
 * BarState. Set turns them into a fill fraction, writes the text and changes the state only when
 * it differs. Animate and AnimateWithText pass tweened fills on to the underlying
 * ProgressBarController, and SetState maps each state to an animation and a bar sprite. OnEnable
 * replays the stored state.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Hail.UI
{
    public class LoadoutSlotProgressBarController :
        MonoBehaviour
    {
        [SerializeField]
        private Animation _StateAnimation;

        [SerializeField]
        private ProgressBarController _ProgressBar;

        [SerializeField]
        private Image _BarImage;
        
        [SerializeField]
        public string AudioBankId = "ui_progress";

        private const string ANIM_STATE_IDLE = "LevelBarIdle";

        private const string ANIM_STATE_UPGRADABLE = "LevelBarGreen";

        private const string ANIM_STATE_UPGRADABLE_LOOP = "LevelBarReadyLevelUp";

        private const string ANIM_STATE_MAX = "LevelBarMax";

        private const string SPRITE_BAR_BLUE = "bar_blue";

        private const string SPRITE_BAR_GREEN = "bar_green";

        private const string SPRITE_BAR_ORANGE = "bar_orange";

        /// <summary>
        /// Holds the last "current/required" text built by Set.
        /// </summary>
        private string _progressText = string.Empty;

        private bool audioBankAvailable;

        private int lastcurrent;

        public enum BarState
        {
            None = -1,
            Idle,
            Upgradable,
            UpgradableLoop,
            Max
        }

        /// <summary>
        /// Starts as None until SetState assigns a state.
        /// </summary>
        private BarState _currentState = BarState.None;

        public BarState State
        {
            get
            {
                return _currentState;
            }
        }

        public void Start()
        {
            lastcurrent = 0;

            // The flag turns on only when an audio bank ID is set.
            if (!string.IsNullOrEmpty(AudioBankId))
                audioBankAvailable = true;
        }

        /// <summary>
        /// Does nothing at all when no ProgressBarController is assigned.
        /// </summary>
        public void Set(int current, int required, BarState state)
        {
            if (_ProgressBar != null)
            {
                float percent;

                // Zero or negative values give an empty bar, so required 0 never causes a
                // division. Example: 5 of 20 fills 0.25.
                if (current <= 0 || required <= 0)
                    percent = 0;
                else
                    percent = (float)current / required;

                lastcurrent = current;

                _progressText = $"{current}/{required}";
                _ProgressBar.Set(percent, string.Empty);

                // Skipping an unchanged state keeps the running state animation from restarting on
                // every update.
                if (_currentState != state)
                    SetState(state);

                // At max level the localized max text replaces the count, although the count is
                // still stored in _progressText.
                if (state == BarState.Max)
                    SetText(LocalizationManager.Instance.Localize("ID_CARD_SLOT_MAX"));
                else
                    SetText(_progressText);
            }
        }


        public void Animate(int target, int required, BarState state, System.Action onComplete, float timeOverride)
        {
            // Passing None leaves the current state and animation as they are.
            if (state != BarState.None)
                SetState(state);

            float percent;

            if (target <= 0 || required <= 0)
                percent = 0;
            else
                percent = (float)target / required;

            _ProgressBar.Animate(percent, onComplete, timeOverride);
        }


        public void AnimateWithText(int current, int target, int required, BarState state, System.Action onComplete, float timeOverride)
        {
            if (state != BarState.None)
                SetState(state);

            _ProgressBar.AnimateWithText(current, target, required, onComplete, timeOverride);
        }


        /// <summary>
        /// Stops coroutines on the inner bar as well as on this component, which halts running fill
        /// tweens.
        /// </summary>
        public void Stop()
        {
            if (_ProgressBar != null)
                _ProgressBar.StopAllCoroutines();
            
            StopAllCoroutines();
        }

        /// <summary>
        /// Clears the stored state and then sets it again, so the animation and sprite for it play
        /// again each time the bar is enabled.
        /// </summary>
        private void OnEnable()
        {
            BarState currentstate = _currentState;

            _currentState = BarState.None;

            SetState(currentstate);
        }

        private void SetState(BarState state)
        {
            // Without an Animation, neither the stored state nor the sprite changes.
            if (_StateAnimation == null)
                return;

            _currentState = state;
            // Blue is the fallback. Green marks both upgradable states, and orange marks Max.
            string spriteName = SPRITE_BAR_BLUE;

            switch (state)
            {
                case BarState.Idle:
                    _StateAnimation.Play(ANIM_STATE_IDLE);
                    spriteName = SPRITE_BAR_BLUE;
                    break;

                case BarState.Upgradable:
                    _StateAnimation.Play(ANIM_STATE_UPGRADABLE);
                    spriteName = SPRITE_BAR_GREEN;
                    break;

                case BarState.UpgradableLoop:
                    _StateAnimation.Play(ANIM_STATE_UPGRADABLE_LOOP);
                    spriteName = SPRITE_BAR_GREEN;
                    break;

                case BarState.Max:
                    _StateAnimation.Play(ANIM_STATE_MAX);
                    spriteName = SPRITE_BAR_ORANGE;
                    break;

                default:
                    _StateAnimation.Play(ANIM_STATE_IDLE);
                    spriteName = SPRITE_BAR_BLUE;
                    break;
            }

            if (_BarImage != null)
                _BarImage.sprite =
                    HailSpriteManager.Instance.GetSprite("HailAtlas_CardArt", spriteName);
        }

        public void SetText(string text)
        {
            if (_ProgressBar != null)
                _ProgressBar.Text = text;
        }
    }
}
