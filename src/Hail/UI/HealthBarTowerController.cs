using UnityEngine;

using UI;
namespace Hail.UI {
    /// <summary>
    /// Tower bar whose visibility depends on ownership: enemy towers show the bar and play the
    /// intro from the start, while player towers keep it hidden until their first hit. The health
    /// text is moved into a per-side container and centred there.
    /// </summary>
    public class HealthBarTowerController : HealthBarBaseController {
        
        [SerializeField]
        private Transform PlayerHealthTextContainer;

        [SerializeField]
        private Transform EnemyHealthTextContainer;

        protected const string ANIM_STATE_INTRO = "HealthBarTower_Intro";

        [SerializeField]
        private float PlayerOffset = 4f;

        [SerializeField]
        private float EnemyOffset = 4f;

        public override void InternalInit() {
            base.InternalInit();
            
            if (_playerOwner) {
                _yOffset = PlayerOffset;
                if (Container != null) {
                    Container.SetActive(false);
                }
                // SetParent without a worldPositionStays argument keeps the world position, so the
                // local position is zeroed afterwards to centre the text in its new parent.
                if (PlayerHealthTextContainer != null && HealthAmountText != null) {
                    HealthAmountText.transform.SetParent(PlayerHealthTextContainer);
                    HealthAmountText.transform.localPosition = Vector3.zero;
                }
            }             
            else {
                _yOffset = EnemyOffset;
                if (Container != null) {
                    Container.SetActive(true);
                }
                if (EnemyHealthTextContainer != null && HealthAmountText != null) {
                    HealthAmountText.transform.SetParent(EnemyHealthTextContainer);
                    HealthAmountText.transform.localPosition = Vector3.zero;
                }
            } 
        }

        protected override void OnStart() {
            if (_playerOwner) {
                if (Container != null) {
                    Container.SetActive(false);
                }
            }
            else {
                if (Container != null) {
                    Container.SetActive(true);
                }
                // Only enemy towers play the intro at start; player towers play it in OnFirstHit.
                StateAnimation.Play(ANIM_STATE_INTRO);
            }

            _currentState = BarState.Undamaged;
        }

        /// <summary>
        /// A player tower ignores show and hide requests until it has been damaged, so refreshes
        /// cannot reveal its bar early.
        /// </summary>
        protected override void UpdadeVisibility(bool hide = false) {
            if (Container != null) {
                if (!_playerOwner || (_playerOwner && _currentState == BarState.Damaged)) {
                    Container.SetActive(!hide);
                }
            }
        }

        protected override void OnFirstHit() {
            if (_playerOwner) {
                if (Container != null) {
                    Container.SetActive(true);
                }

                StateAnimation.Play(ANIM_STATE_INTRO);
            }
        }
    }
}
