/*
 * Unit bar that tints its frame images by team and scales its width from the unit model's
 * HealthBarSize. The player's own unit bars stay hidden until the first hit. State animations run
 * from intro to undamaged, and on the first hit from transition to damaged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UI;
using BELNEZA.Client.Gamedata;

namespace Hail.UI {
    public class HealthBarUnitController : HealthBarBaseController {

        [Serializable]
        public class HealthBarSizes {
            /// <summary>
            /// Width multipliers applied to the container's original width.
            /// </summary>
            public float SmallWidth = 0.7f;
            public float MediumWidth = 0.85f;
            public float LargeWidth = 1f;
        }

        public enum SizeType {
            Small,
            Medium,
            Large
        }

        protected const string ANIM_STATE_INTRO = "HealthBarUnit_Intro";
        protected const string ANIM_STATE_UNDAMAGED = "HealthBarUnit_Undamaged";
        protected const string ANIM_STATE_TRANSITION = "HealthBarUnit_Transition";
        protected const string ANIM_STATE_DAMAGED = "HealthBarUnit_Damaged";

        [SerializeField]
        private Image[] _FrameImages;
        
        [SerializeField]
        private HealthBarSizes _BarSizes;

        [SerializeField]
        private float YOffset = 1f;

        /// <summary>
        /// Width example: a container 100 wide with HealthBarSize 1 and SmallWidth 0.7 becomes 70
        /// wide. The multiplier is applied once per call to the current sizeDelta.
        /// </summary>
        public override void InternalInit() {
            base.InternalInit();

            if (_FrameImages != null) {
                for (int i = 0; i < _FrameImages.Length; ++i) {
                    if (_FrameImages[i] != null) {
                        _FrameImages[i].color = _playerOwner ? UIColorsHelper.PlayerColors.SecondaryColor : UIColorsHelper.OpponentColors.SecondaryColor;
                    }
                }
            }

            if (Container != null) {
                float widthMult = GetBarWidthMultiplyer(GetWidthType());
                _yOffset = YOffset;
                RectTransform rt = Container.GetComponent<RectTransform>();
                Vector2 newSize = rt.sizeDelta;
                newSize.x = newSize.x * widthMult;
                rt.sizeDelta = newSize;
                if (_playerOwner) {
                    Container.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Queues the undamaged state after whatever is playing, and only while the container is
        /// active in the hierarchy; otherwise neither the animation nor the state changes.
        /// </summary>
        public override void Reset() {
            if (StateAnimation != null && Container != null && Container.activeInHierarchy) {
                StateAnimation.PlayQueued(ANIM_STATE_UNDAMAGED);
                _currentState = BarState.Undamaged;
            }
        }
        
        /// <summary>
        /// A player's bar was hidden in InternalInit, so its container is inactive and no intro
        /// plays here.
        /// </summary>
        protected override void OnStart() {
            if (StateAnimation != null && Container != null && Container.activeInHierarchy) {
                StateAnimation.Play(ANIM_STATE_INTRO);
                Reset();
            }
        }

        /// <summary>
        /// Reveals a player's hidden bar, then plays the transition followed by the damaged state.
        /// </summary>
        protected override void OnFirstHit() {
            if (Container != null && _playerOwner) {
                Container.SetActive(true);
            }

            if (StateAnimation != null) {
                StateAnimation.Play(ANIM_STATE_TRANSITION);
                StateAnimation.PlayQueued(ANIM_STATE_DAMAGED);
            }
        }

        private float GetBarWidthMultiplyer(SizeType sizeType) {
            float barWidth = 1f;
            if (_BarSizes == null) {
                return barWidth;
            }
            switch (sizeType) {
                case SizeType.Small:
                    barWidth = _BarSizes.SmallWidth;
                    break;
                case SizeType.Medium:
                    barWidth = _BarSizes.MediumWidth;
                    break;
                case SizeType.Large:
                    barWidth = _BarSizes.LargeWidth;
                    break;
            }
            return barWidth;
        }

        /// <summary>
        /// Looks the unit model up by the actor agent's data id. Sizes 1, 2 and 3 map to Small,
        /// Medium and Large; any other value falls back to Medium.
        /// </summary>
        public SizeType GetWidthType() {
            UnitModel agent =
                    BELNEZA.Client.GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(_actor.Agent.DataID);
            switch (agent.HealthBarSize) {
                case 1:
                    return SizeType.Small;
                case 2:
                    return SizeType.Medium;
                case 3:
                    return SizeType.Large;
            }
            return SizeType.Medium;
        }
    }
}
