/*
 * Shared base for on-screen health bars that follow a world actor and show shield or health. Init
 * records ownership and finds the follow point, sets the starting values, colours and level, and
 * runs the subclass InternalInit hook. Only then does it place the bar, so a subclass's _yOffset
 * is in effect for the first placement. Every frame while Container is active, the bar is moved to
 * the follow point projected into UI space. OnHpUpdate drains the shield first and then health,
 * fires the subclass OnFirstHit hook once per damaged phase, and removes the bar from the canvas
 * when health reaches zero or the target is lost. Subclasses supply the intro and first-hit
 * animations through OnStart and OnFirstHit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using UI;

using BELNEZA;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;

namespace Hail.UI {
    public abstract class HealthBarBaseController : MonoBehaviour {

        public enum BarType {
            Unit,
            Tower,
            King_Tower
        }

        public enum BarState {
            Undamaged,
            Damaged
        }

        [SerializeField]
        protected GameObject Container;

        [SerializeField]
        protected Animation StateAnimation;

        [SerializeField]
        protected Transform Bar;

        [SerializeField]
        protected Animation BarAnimation;

        [SerializeField]
        protected Image BarImage;

        [SerializeField]
        protected TextMeshProUGUI LevelText;

        [SerializeField]
        protected TextMeshProUGUI HealthAmountText;

        [SerializeField]
        protected TextMeshProUGUI LevelTextUndamaged;

        [SerializeField]
        protected GameObject ShieldGroup;

        [SerializeField]
        protected GameObject LevelGroup;

        protected HailActor _actor;

        /// <summary>
        /// Tracks whether OnFirstHit has already fired for the current shield or health phase; it
        /// is reset to Undamaged when a new shield appears or the shield breaks.
        /// </summary>
        protected BarState _currentState;
        
        /// <summary>
        /// True when the owner tag is PLAYER; it drives the colours, offsets and visibility rules
        /// in this class and its subclasses.
        /// </summary>
        protected bool _playerOwner;

        /// <summary>
        /// The world position the bar tracks: the target's position raised by _yOffset on the y
        /// axis.
        /// </summary>
        protected Vector3 OffsetPosition {
            get {
                return new Vector3(_targetTransform.position.x, _targetTransform.position.y + _yOffset, _targetTransform.position.z);
            }
        }

        /// <summary>
        /// Default height above the target; subclasses overwrite it in InternalInit.
        /// </summary>
        protected float _yOffset = 4f;

        private Vector3 _prevTargetPosition;
        private Transform _targetTransform;

        private float _maxHp;
        public float CurrentHP { get; private set; }
        private float _maxShield;
        public float CurrentShield { get; private set; }

        private System.Action _onDestroy;

        private RectTransform _rectTransform;
        /// <summary>
        /// Looks up the RectTransform lazily on first use and caches it.
        /// </summary>
        private RectTransform RectTransform {
            get {
                if (_rectTransform == null) {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        private const string _barLocationObjectName = "HealthBarLocation";

        /// <summary>
        /// _playerOwner must be set before AssignTargetTransform, because the follow point's local
        /// offset depends on whether the owner is the player.
        /// </summary>
        public void Init(HailActor actor, float maxHp, float maxShield, HailGame.PlayerTags owner, System.Action onDestroy = null) {
            _actor = actor;
            _playerOwner = owner == HailGame.PlayerTags.PLAYER;

            AssignTargetTransform();

            _maxHp = maxHp;
            CurrentHP = _maxHp;

            _maxShield = maxShield;
            CurrentShield = _maxShield;

            // A bar that starts with a shield shows the shield group in place of the level group.
            if (_maxShield > 0) {
                if(ShieldGroup != null) {
                    ShieldGroup.SetActive(true);
                }
                if (LevelGroup != null) {
                    LevelGroup.SetActive(false);
                }
            }
            
            _onDestroy = onDestroy;
            // The starting values equal the current ones, so this call only draws the full bar and
            // text; no hit or first-hit animation fires. With a shield it shows the shield values.
            OnHpUpdate(CurrentShield, CurrentHP);
            int level = 1;

            if (actor.Agent != null) {
                level = actor.Agent.Registers.Data.Level;
            }
            SetTeam(level);
            // The hook runs after the colours are set and before the first placement below, so an
            // overridden _yOffset already applies.
            InternalInit();

            Vector3 adjustedPos = WindowsManager.SuperCamToUIRect(OffsetPosition);
            RectTransform.anchoredPosition = adjustedPos;
        }

        /// <summary>
        /// GetComponentsInChildren with true includes inactive children and the actor's own
        /// transform. The first one whose name contains "HealthBarLocation" becomes the follow
        /// point. If that object has a HealthBarOverridePosition, it is first moved to (0,
        /// PlayerOffset or EnemyOffset, 0) in local space. When no name matches, the actor's own
        /// transform is followed.
        /// </summary>
        private void AssignTargetTransform() {
            
            Transform[] children = _actor.GetComponentsInChildren<Transform>(true);

            for(int i = 0; i < children.Length; i++) {
                if(children[i].name.Contains(_barLocationObjectName)) {
                    
                    HealthBarOverridePosition barOverride = children[i].GetComponent<HealthBarOverridePosition>();

                    if (barOverride != null) {
                        if (_playerOwner) {
                            children[i].transform.localPosition = new Vector3(0f, barOverride.PlayerOffset, 0f);
                        }
                        else {
                            children[i].transform.localPosition = new Vector3(0f, barOverride.EnemyOffset, 0f);
                        }
                    }

                    _targetTransform = children[i];
                    break;
                }
            }

            if(_targetTransform == null) {
                _targetTransform = _actor.transform;
            }
            
            if(_targetTransform == null) {
                WindowsManager.RemoveFromCanvas(gameObject);
            }
        }

        public void SetTeam(int level) {
            if (BarImage != null) {
                BarImage.color = _playerOwner ? UIColorsHelper.PlayerColors.ImageColor : UIColorsHelper.OpponentColors.ImageColor;
            }

            if(HealthAmountText != null) {
                HealthAmountText.color = _playerOwner ? UIColorsHelper.PlayerColors.TextColor : UIColorsHelper.OpponentColors.TextColor;
            }

            if(LevelText != null) {
                LevelText.text = level.ToString();
            }

            if (LevelTextUndamaged != null) {
                LevelTextUndamaged.text = level.ToString();
            }
        }

        public virtual void InternalInit() { }

        private void Start() {
            OnStart();
        }

        public virtual void Reset() { }

        /// <summary>
        /// Positions are refreshed only while the container is visible. A lost target is reported
        /// as zero shield and health, which ends in removal from the canvas.
        /// </summary>
        private void Update() {
            if (Container.activeSelf) {
                if (_targetTransform != null) {
                    SetPosition(OffsetPosition);
                }
                else {
                    OnHpUpdate(0f, 0f);
                }
            }
        }

        protected abstract void OnStart();

        protected abstract void OnFirstHit();

        /// <summary>
        /// Moves the bar first, then applies visibility; subclasses may ignore the hide request
        /// through UpdadeVisibility.
        /// </summary>
        public void RefreshPosition(bool hide = false) {
            SetPosition(OffsetPosition);
            UpdadeVisibility(hide);
        }

        protected virtual void UpdadeVisibility(bool hide = false) {
            Container.SetActive(!hide);
        }

        protected void SetPosition(Vector3 targerWorldPos) {
            if (Container.activeSelf) {
                Vector3 adjustedPos = WindowsManager.SuperCamToUIRect(targerWorldPos);
                RectTransform.anchoredPosition = adjustedPos;
            }
        }

        /// <summary>
        /// Values are absolute, not deltas. While a shield is up, only the shield is drawn and
        /// health is not checked. Once the shield is zero, health is drawn, and a value of zero or
        /// less removes the bar.
        /// </summary>
        public void OnHpUpdate(float newShield, float newHealth) {

            // A shield arriving when none was active restarts the bar in the shield phase: it
            // shows the shield group, clears the damaged state and calls the Reset hook.
            if (CurrentShield == 0 && newShield > 0) {
                if (ShieldGroup != null) {
                    ShieldGroup.SetActive(true);
                }
                if (LevelGroup != null) {
                    LevelGroup.SetActive(false);
                }
                CurrentShield = newShield;
                _currentState = BarState.Undamaged;
                Reset();
            }
            
            if (CurrentShield == 0) {
                // Removes the bar and returns without storing the new health.
                if (newHealth <= 0 || _targetTransform == null) {
                    if (gameObject != null) {
                        WindowsManager.RemoveFromCanvas(gameObject);
                    }
                    return;
                }
                else if (newHealth < _maxHp && _currentState != BarState.Damaged) {
                    OnFirstHit();
                    _currentState = BarState.Damaged;
                }

                if(CurrentHP != newHealth) {
                    OnHit();
                }

                if(HealthAmountText != null) {
                    HealthAmountText.text = ((int)newHealth).ToString();
                }

                if (Bar != null) {
                    // The bar's x scale is the remaining fraction: for example 50 of a 200 max
                    // gives 0.25.
                    Bar.localScale = new Vector3(newHealth / _maxHp, 1f, 1f);
                }

                CurrentHP = newHealth;
            }
            else {
                if (newShield < _maxShield && _currentState != BarState.Damaged) {
                    OnFirstHit();
                    _currentState = BarState.Damaged;
                }

                if (CurrentShield != newShield) {
                    OnHit();
                }

                if (HealthAmountText != null) {
                    HealthAmountText.text = ((int)newShield).ToString();
                }

                if (Bar != null) {
                    // The same fraction is used for the shield: 40 of a 100 max shield gives a 0.4
                    // scale.
                    Bar.localScale = new Vector3(newShield / _maxShield, 1f, 1f);
                }

                CurrentShield = newShield;

                // When the shield is used up, it is clamped to zero and the state goes back to
                // Undamaged. The call then recurses into the health branch with the same health
                // value, so the bar at once shows health and can fire OnFirstHit for it.
                // Afterwards the level group replaces the shield group.
                if (CurrentShield <= 0) {
                    CurrentShield = 0;
                    _currentState = BarState.Undamaged;
                    OnHpUpdate(0f, newHealth);

                    Reset();

                    if (ShieldGroup != null) {
                        ShieldGroup.SetActive(false);
                    }
                    if (LevelGroup != null) {
                        LevelGroup.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts the bar animation from the beginning, only when its object is active in the
        /// hierarchy.
        /// </summary>
        public void FinishAnimation() {
            if (BarAnimation != null && BarAnimation.gameObject.activeInHierarchy) {
                BarAnimation.Stop();
                BarAnimation.Play();
            }
        }

        protected void OnHit() {
            if (BarAnimation != null && BarAnimation.gameObject.activeInHierarchy) {
                BarAnimation.Stop();
                BarAnimation.Play();
            }
        }

        private void OnDestroy() {
            if (_onDestroy != null)
                _onDestroy();
        }

        /// <summary>
        /// Maps a bar type to its prefab path; any value not listed falls back to the unit bar.
        /// </summary>
        public static string GetHealthBarPrefabForType(BarType barType) {
            switch (barType) {
                case BarType.Unit:
                    return "Hail/1.0_Battle/HealthBars/HealthBarUnit";
                case BarType.Tower:
                    return "Hail/1.0_Battle/HealthBars/HealthBarTower";
                case BarType.King_Tower:
                    return "Hail/1.0_Battle/HealthBars/HealthBarKingTower";
                default:
                    return "Hail/1.0_Battle/HealthBars/HealthBarUnit";
            }
        }
    }
}
