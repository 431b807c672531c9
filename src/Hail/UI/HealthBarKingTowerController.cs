/*
 * King tower bar that sets its height from serialized per-side offsets and plays an intro when
 * first enabled. A first hit that arrives before the intro has completed is remembered and played
 * as the damaged animation from the intro's completion callback.
 */
using UnityEngine;

using BELNEZA.Keystone;

using UI;

namespace Hail.UI {
    public class HealthBarKingTowerController : HealthBarBaseController {

        protected const string ANIM_STATE_INTRO = "TowerKingIntro";
        protected const string ANIM_STATE_DAMAGED = "TowerKingDamaged";

        [SerializeField]
        private float PlayerOffset = 4f;

        [SerializeField]
        private float EnemyOffset = 4f;

        /// <summary>
        /// Set only in the intro completion callback; until then, OnFirstHit defers through
        /// _playFirstHit.
        /// </summary>
        private bool _playedIntro;
        private bool _playFirstHit;

        public override void InternalInit() {
            if (_playerOwner) {
                _yOffset = PlayerOffset;
            }
            else {
                _yOffset = EnemyOffset;
            }
        }

        /// <summary>
        /// OnEnable can run before Start, so the intro may begin here before the base Start calls
        /// OnStart.
        /// </summary>
        private void OnEnable() {
            if(!_playedIntro) {
                OnStart();
            }
        }

        protected override void OnStart() {
            if(StateAnimation != null) {
                StateAnimation.Play(ANIM_STATE_INTRO);
                StartCoroutine(StateAnimation.PlayWithCallback(ANIM_STATE_INTRO, () => {
                    _playedIntro = true;
                    if(_playFirstHit) {
                        OnFirstHit();
                    }
                }));
            }
        }

        protected override void OnFirstHit() {
            if (_playedIntro) {
                if (StateAnimation != null) {
                    StateAnimation.Play(ANIM_STATE_DAMAGED);
                }
            }
            else {
                _playFirstHit = true;
            }
        }
    }
}
