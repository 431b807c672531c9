/*
 * Shows a player's mana as a row of pips plus a bar that grows toward the next point. Init sets
 * the shared MAX_MANA, builds one pip per point and measures pip width; UpdateManaBar then stores
 * the whole mana and tick rate, refreshes pips and text, and enables the per-frame fill. Update
 * asks AISystem how many ticks remain until the next point and scales the bar from that.
 * ShowManaPreview sizes a separate bar to a card cost.
 */
using System;
using System.Collections.Generic;
using Hail;
using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI {
  public class BattleHudManaBarController : MonoBehaviour {
    /// <summary>
    /// Shared by every instance and read by BattleHudLoadoutSlot.UpdateWiggle; each Init overwrites
    /// it with its maxMana.
    /// </summary>
    internal static int MAX_MANA = 10;

    #region [ Member Variables ]
    [SerializeField] private PulseTextController _ManaCountText;
    [SerializeField] private Transform _ManaContainer;
    [SerializeField] private Transform _ManaBar;
    [SerializeField] private RectTransform _ManaCostPreview;

    [SerializeField] private Animation _Animation;

    private float _manaFillTime = 2f;
    private int _currentMana;
    private bool _fill;

    private float _manaBarTimer;
    private float _manaFillTimeScale = 1f;

    private float _ticksPerMana = 60f;
    private float _lastTime;

    private const float MAX_DELTA = 0.1f;

    private const string ANIM_MANA_BAR_IDLE = "ManaBar_Idle";
    private const string ANIM_MANA_BAR_FULL = "ManaBar_Full";

    private System.Action _timeTick;
 
    private HailGame.PlayerTags _owner;

    private List<BattleHudManaPip> _manaPips = new List<BattleHudManaPip>();
    
    private float _pipWidth = -1;
    private float _width = -1;

    #endregion

    #region [ Properties ]
    public int manaCount {
      get { return Mathf.Clamp(_currentMana, -1, BattleHudManaBarController.MAX_MANA); }
    }

    /// <summary>
    /// The whole mana plus the fraction earned toward the next point. With 60 ticks per mana and 15
    /// ticks remaining, mana 4 gives 4.75. The next target is capped at MAX_MANA.
    /// </summary>
    public float currentMana {
      get {
        var ticksUntilEnoughEnergy = AISystem.Instance.GetTicksUntilEnoughEnergy(AISystem.TeamToSlot((int)_owner), 
            _currentMana < BattleHudManaBarController.MAX_MANA ? _currentMana + 1 : BattleHudManaBarController.MAX_MANA);
        if(ticksUntilEnoughEnergy == _ticksPerMana){
          return _currentMana + 1f;
        }else{
          return _currentMana + Mathf.Clamp((_ticksPerMana - ticksUntilEnoughEnergy) / _ticksPerMana, 0.0f, 1.0f);
        }
      }
    }

    #endregion

    #region [ Initialization ]

    /// <summary>
    /// Old pips are destroyed and MAX_MANA empty ones built, then the width is measured and the
    /// preview reset. Setting _currentMana to -1 afterwards makes the first UpdateManaBar with mana
    /// 0 or more count as a change. If the prefab lacks a BattleHudManaPip, no pips are built and
    /// _currentMana keeps startMana.
    /// </summary>
    public void Init(HailGame.PlayerTags owner, int startMana, int maxMana, float manaFillTime, Action timeTick) {
      MAX_MANA = maxMana;
      _owner = owner;
      this._currentMana = startMana;
      this._manaFillTime = manaFillTime;
      this._timeTick = timeTick;

      // Cleanup old pips
      for (int i = _ManaContainer.childCount - 1; i >= 0; i--) {
        Destroy(_ManaContainer.GetChild(i).gameObject);
      }
      _manaPips.Clear();

      var pipPrefab = UIPrefabsManager.Load("Hail/1.0_Battle/ManaBarPip");
      var pip = pipPrefab.GetComponent<BattleHudManaPip>();
      if (pip != null) {
        BattleHudManaPip newPip = null;

        for (int i = 0; i < BattleHudManaBarController.MAX_MANA; i++) {
          newPip = Instantiate(pip);
          newPip.transform.SetParent(_ManaContainer.transform, false);
          newPip.gameObject.SetActive(true);
          newPip.ToggleFilled(false);
          _manaPips.Add(newPip);
        }

        GetDimensions();
        Refresh(); 
        UpdateText(false);
        ShowManaPreview(0);
        _currentMana = -1;
      }
    }

    private void GetDimensions() {
      _width = _ManaContainer.GetComponent<RectTransform>().sizeDelta.x;
      _pipWidth = (_width / BattleHudManaBarController.MAX_MANA);
    }

    #endregion 

    #region [ Updates ]

    /// <summary>
    /// Runs only while the game is running, AISystem exists and UpdateManaBar has set _fill. t is
    /// the share of the next point earned, with rises above MAX_DELTA eased as in the loadout slot.
    /// The scale equals (manaCount + t) / MAX_MANA: MAX_MANA 10, mana 4 and t 0.5 give 0.45.
    /// _timeTick is then called once per frame.
    /// </summary>
    void Update() {
      if (HailGame.Instance.GameState != HailGame.GameStates.RUNNING) {
        return;
      }

      if(AISystem.Instance == null){
        return;
      }

      if (_fill) { 
        if (_manaBarTimer >= _manaFillTime) {
          _manaBarTimer = 0;
        }

        var ticksUntilEnoughEnergy = AISystem.Instance.GetTicksUntilEnoughEnergy(AISystem.TeamToSlot((int)_owner), 
            manaCount < BattleHudManaBarController.MAX_MANA ? manaCount + 1 : BattleHudManaBarController.MAX_MANA);

        var t = Mathf.Clamp((_ticksPerMana - ticksUntilEnoughEnergy) / _ticksPerMana, 0.0f, 1.0f);

        if (t - _lastTime > MAX_DELTA) {
          // Animate towards correct values
          t = (t - _lastTime) * 0.25f + _lastTime;
        }
        _lastTime = t;

        var scale = _ManaBar.localScale;
        scale.x = (_pipWidth * manaCount + (_pipWidth * t)) / _width;
        scale.x = Mathf.Clamp(scale.x, 0.0f, 1.0f);
        _ManaBar.localScale = scale;

        if (_timeTick != null) {
            _timeTick();
        }
      }
    }

    #endregion 

    #region [ UI Actions ]

    /// <summary>
    /// The count of -1 set after Init is shown as 0.
    /// </summary>
    private void UpdateText(bool animate = false) {
      int text = Mathf.Max(manaCount, 0);
      _ManaCountText.SetText(text.ToString(), animate);
      GameEventsManager.Instance.BroadcastMessage("ON_MANA_CHANGED");
    }

    private void ToggleManaFull(bool on) {
      if (_Animation == null) return;

      _Animation.Stop();
      if (on) {
        _Animation.Play(ANIM_MANA_BAR_FULL);
      } else {
        _Animation.Play(ANIM_MANA_BAR_IDLE);
      }
    }

    #endregion 

    #region [ Public ]

    public class UpdateConfig {
      public HailGame.PlayerTags owner;
      public int currentMana;
      public float time;
      public float ticksPerMana = 60f;
    }

    /// <summary>
    /// Pips, text animation and the full or idle clip react only when the mana differs from the
    /// stored value; ticksPerMana feeds the fill fraction used by Update and currentMana.
    /// </summary>
    public void UpdateManaBar(UpdateConfig config) {
      var changed = _currentMana != config.currentMana;

      if (changed && _currentMana < config.currentMana) {
        _manaBarTimer = 0;
      }

      _currentMana = config.currentMana;
      Refresh();

      UpdateText(changed);

      if (changed) {
        ToggleManaFull(_currentMana >= BattleHudManaBarController.MAX_MANA);
      }

      _manaFillTimeScale = config.time;
      _ticksPerMana = config.ticksPerMana;

      _fill = true;
    }

    /// <summary>
    /// The preview is cost times one pip width: cost 3 with pips 20 wide gives 60.
    /// </summary>
    public void ShowManaPreview(int manaCost) {
      manaCost = Mathf.Clamp(manaCost, 0, BattleHudManaBarController.MAX_MANA);
      var shouldShow = (manaCost >= 0);

      if (_ManaCostPreview != null) {
        if (shouldShow) {
          float preview = manaCost * _pipWidth;
          var size = _ManaCostPreview.sizeDelta;
          size.x = preview;
          _ManaCostPreview.sizeDelta = size;
        }

        _ManaCostPreview.gameObject.SetActive(shouldShow);
      }
    }

    #endregion 

    #region [ Private ]

    /// <summary>
    /// Pips below the mana count are filled: mana 3 fills pips 0 to 2, and -1 leaves all empty.
    /// </summary>
    private void Refresh() {
      BattleHudManaPip pip;

      for (int i = 0; i < _manaPips.Count; i++) {
        pip = _manaPips[i];
        if (i < _currentMana) {
          pip.ToggleFilled(true); 
        } else {
          pip.ToggleFilled(false);
        }
      }
    }
    #endregion

  }
}
