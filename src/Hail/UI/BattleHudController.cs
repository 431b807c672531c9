/*
 * Drives the battle heads-up display. Init stores the Setup and loads the battle mode's gamedata.
 * The battle then feeds it score events, elapsed seconds, mana configs, emotes and spectator
 * counts. SetTimer turns elapsed seconds into a regular or overtime countdown, plays timed audio
 * and callouts, and asks HailGame to start overtime. Health bars made by AddHealthBar go into one
 * list that their removal callback, RefreshHealthBars and CleanUp all work on. Init must run
 * before SetTimer, because the timer methods read the mode data that Init loads.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using Newtonsoft.Json;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone;
using BELNEZA.Client.Gamedata;
using System;

namespace Hail.UI
{
    public class BattleHudController : WindowController
    {
		/// <summary>
		/// Remaining-seconds threshold at and below which ShowTimeCallouts fires. At the default of
		/// 60, the half-way callout comes at 30.
		/// </summary>
		[SerializeField] private int _CountdownSeconds = 60;
		/// <summary>
		/// Countdown color at 10 seconds left. It is blended toward the end color as the final
		/// count approaches 1.
		/// </summary>
		[SerializeField] private Color _CountdownStartColor = Color.yellow;
		[SerializeField] private Color _CountdownEndColor = Color.red;

		[SerializeField] private GameObject _RegularTimer;
		[SerializeField] private TextMeshProUGUI _TimerText;
		[SerializeField] private GameObject _OvertimeTimer;
		[SerializeField] private TextMeshProUGUI _OvertimeText;
		[SerializeField] private PulseTextController _PlayerScoreText;
		[SerializeField] private PulseTextController _OpponentScoreText;
        [SerializeField] private GameObject _quitButton;
		[SerializeField] private List<GameObject> _DisableForFte;
		[SerializeField] private GameObject _SpectateGroup;
		[SerializeField] private TextMeshProUGUI _SpectateCount;
		[SerializeField] private GameObject _WaitForOpponentWarning;

		/// <summary>
		/// Holds every bar made by AddHealthBar. Each bar removes itself through the callback given
		/// to it there, and CleanUp destroys the ones still listed.
		/// </summary>
		private List<HealthBarBaseController> _healthBars = new List<HealthBarBaseController>();
		public float WaitWarningThreshold = 2f;

		/// <summary>
		/// Kept as passed to Init and handed back unchanged by GetHudSetup.
		/// </summary>
		protected Setup _setupConfig = null;
		/// <summary>
		/// Last non-null mana config. Refresh replays it so the HUD can redraw current mana.
		/// </summary>
		BattleHudManaBarController.UpdateConfig _lastManaUpdate;

		public enum HUDAnimation
		{
			Idle,			
			Hidden,			
			IntroSequence,			
			OutroSequence
		}

		public bool AutoPlayAnim
		{
			get{return _WindowAnimator.AutoPlay;}
			set{_WindowAnimator.AutoPlay = value;}
		}

		public UserInfoController.Config OpponentConfig
		{
			get;
			protected set;
		}

		/// <summary>
		/// Animator state that is jumped to directly to hide the HUD. Subclasses may return a
		/// different state name.
		/// </summary>
		protected virtual string ANIM_HUD_HIDDEN
		{
			get{return "ScreenBattleHudHidden";}
		}

		
		public class Setup
		{
			public int                        		StartMana;
			public int                        		MaxMana;
			public float							ManaFillTime;
			public int								LoadoutTraySize;
			public UserInfoController.Config  		PlayerInfo;
			public UserInfoController.Config  		OpponentInfo;
			public CardData							PlayerAbilityCard;
			public CardData							OpponentAbilityCard;
		}

		/// <summary>
		/// Battle mode row loaded in Init. The timer methods read RegularTimer, OvertimeLength and
		/// the two mana intervals from it.
		/// </summary>
		BELNEZA.Client.Gamedata.BattleModesData _modeData;

		#region Init
		public virtual void Init(Setup setup)
		{
			_setupConfig = setup;
			
			// Looked up by the current battle mode type. The timer text below and every later
			// SetTimer call depend on this row.
			_modeData = BELNEZA.Client.GamedataManager.Instance.Gamedata.BattleModes.FindByPK (HailGame.Instance.BattleModeType);

            if (_quitButton != null)
            {
                // Quit is offered only in replays, when there is no client manager, or in
                // training. Other battles hide it.
                if (HailGame.Instance.GameType == HailGame.GameTypes.REPLAY || ClientManager.Instance == null || ClientManager.Instance.HailPVPService.IsTraining)
                {
                    _quitButton.SetActive(true);
                }
                else
                {
                    _quitButton.SetActive(false);
                }
            }

			SetScore(HailGame.PlayerTags.PLAYER, 0, false);
			SetScore(HailGame.PlayerTags.OPPONENT, 0, false);
			
			// A negative RegularTimer hides both timers here, and SetTimer then returns before
			// touching them.
			SetTimerText(_modeData.RegularTimer, false);

			if(BELNEZA.FTE.FtueManager.InFteBattles())
			{
				for(int i = 0; i < _DisableForFte.Count; i++)
				{
					_DisableForFte[i].SetActive(false);
				}
			}

			OpponentConfig = setup.OpponentInfo;

            // Starts the spectator badge from the PvP service's current count. Later counts arrive
            // through UpdateSpectators.
            UpdateSpectators(ClientManager.Instance.HailPVPService.Spectators);
		}

		public void ToggleWaitingForOpponent(bool show)
		{
			if(_WaitForOpponentWarning != null)
			{
				_WaitForOpponentWarning.SetActive(show);
			}
		}

		public Setup GetHudSetup()
		{
			return _setupConfig;
		}
		#endregion

		#region HUD Window Animations
		public void PlayHudAnimation(HUDAnimation anim)
		{
			// Hidden and OutroSequence clear the global HUD-up flag before animating.
			// IntroSequence sets it only after the intro finishes, just before the
			// OnIntroSequenceComplete hook. Idle or any other value plays the idle animation.
			switch(anim)
			{
				case HUDAnimation.Hidden:
					RenderGlobals.HudIsUp(false);
					_WindowAnimator.anim.Play(ANIM_HUD_HIDDEN);
					break;
			
				case HUDAnimation.IntroSequence:
					_WindowAnimator.StartIntroSequence(()=>
					{
						RenderGlobals.HudIsUp(true);
						OnIntroSequenceComplete();
					});
					break;
			
				case HUDAnimation.OutroSequence:
					RenderGlobals.HudIsUp(false);
					_WindowAnimator.Play(WindowAnimationController.WindowAnims.OUTRO, ()=>
					{
						// After the outro, the animator is parked on the hidden state so the HUD
						// stays hidden.
						_WindowAnimator.anim.Play(ANIM_HUD_HIDDEN);
					});
					break;
		
				default:
					_WindowAnimator.Play(WindowAnimationController.WindowAnims.IDLE, null);
					break;
			}
		}

		protected virtual void OnIntroSequenceComplete()
		{
		}
		#endregion

		public override void Refresh()
		{
			// Replays the stored mana config, which the base class ignores while none has arrived
			// yet, then runs the loadout hook.
			UpdateMana (_lastManaUpdate);
			UpdateLoadout ();	
		}

		#region Mana Updates
		public virtual void UpdateMana(BattleHudManaBarController.UpdateConfig config)
		{
			// A null config is ignored, which leaves the previous one in place for Refresh.
			if (config == null) {
				return;
			}

			_lastManaUpdate = config;
		}	
		#endregion

		#region Score Callout
		public virtual void UpdateLoadout()
		{
		}

		/// <summary>
		/// Opponent and player use different overlay prefabs. The score label pulses, then the
		/// overlay starts at score - 1 and plays up to score, so a third point animates from 2 to 3
		/// and closes through PlayOutro.
		/// </summary>
		public void OnPlayerScored(HailGame.PlayerTags tag, int score, string nickname)
		{
			GameObject go;

			if (tag == HailGame.PlayerTags.OPPONENT) 
			{
				go = UIPrefabsManager.Load("Hail/1.0_Battle/Score_Enemy", false);
			}
			else
			{
				go = UIPrefabsManager.Load("Hail/1.0_Battle/Score_Player", false);
			}

			SetScore(tag, score, true);

			WindowsManager.AddToCanvas(go, UILayer.OVERLAY);

			BattleHudPlayerScoreController controller = go.GetComponent<BattleHudPlayerScoreController>();
			controller.Init(score-1, nickname);
			controller.Play(score, controller.PlayOutro);
		}

		/// <summary>
		/// Any tag other than PLAYER goes to the opponent label. A missing label is skipped.
		/// </summary>
		void SetScore(HailGame.PlayerTags tag, int score, bool pulse)
		{
			if (tag == HailGame.PlayerTags.PLAYER) 
			{
				if (_PlayerScoreText != null) 
				{
					_PlayerScoreText.SetText (score.ToString (), pulse);
				}
			} 
			else 
			{
				if (_OpponentScoreText != null) 
				{
					_OpponentScoreText.SetText (score.ToString (), pulse);
				}
			}
		}
		#endregion
		
		#region Quit
		public void OnClickQuit()
		{
			// Replay and spectate can always quit. Other game types go on only when there is no
			// client manager or training is on, which matches the button rule in Init.
			if (HailGame.Instance.GameType != HailGame.GameTypes.REPLAY && HailGame.Instance.GameType != HailGame.GameTypes.SPECTATE)
			{
                if (ClientManager.Instance != null && !ClientManager.Instance.HailPVPService.IsTraining)
                {
                    return;
                }
			}

			float prevTimescale = Time.timeScale;

			// Game speed is forced to normal while the confirm alert is up. OnClose restores the
			// captured scale.
			Time.timeScale = 1f;

			Action onConfirmed = () =>
			{
				// Confirming overwrites the captured value, so OnClose then leaves timescale at 1
				// instead of restoring the earlier scale.
				prevTimescale = 1f;

				if (BattleHudManager.Instance != null)
				{
					BattleHudManager.Instance.OnClickContinue();
				}
			};

			BELNEZA.Keystone.UI.Alert.Config config = new BELNEZA.Keystone.UI.Alert.Config
			{
				Title = LocalizationManager.Instance.Localize("ID_QUITBATTLE_TITLE"),
				Message = LocalizationManager.Instance.Localize("ID_QUITGAME_ARE_YOU_SURE"),
				UILayer = UILayer.POPUP,
				WindowActions = new List<Action>()
				{
					onConfirmed
				},
				ButtonInfo = new List<string>()
				{
					LocalizationManager.Instance.Localize("ID_QUITGAME_QUIT"),
				},
				OnClose = () =>
				{
					Time.timeScale = prevTimescale;
				} 	
			};

			BELNEZA.Keystone.UI.Alert.Show(config);
		}
		#endregion


		#region Clean Up
		public void CleanUp()
		{
			for (int i = 0; i < _healthBars.Count; i++) 
			{
				// Entries are skipped when they compare equal to null, which includes Unity
				// objects that are already destroyed.
				if(_healthBars[i] == null)
				{
					continue;
				}
				Destroy (_healthBars [i].gameObject);
			}
		}
		#endregion

		#region Emotes

		protected EmoteDisplayController _emoteController;

		public virtual void OnClickEmote()
		{
			// The emote layer is created on first use, by either this method or OnEmote, and is
			// reused afterwards.
			if (_emoteController == null) 
			{
				_emoteController = UIPrefabsManager.Load<EmoteDisplayController>("Hail/1.0_Battle/Emotes/EmotesLayer", false, false);
				WindowsManager.AddToCanvas(_emoteController.gameObject, UILayer.DIALOGUE);
			}

			_emoteController.ShowPanel();
		}

		public void OnEmote(object emoteObject)
		{
			if (_emoteController == null) 
			{
				_emoteController = UIPrefabsManager.Load<EmoteDisplayController>("Hail/1.0_Battle/Emotes/EmotesLayer", false, false);
				WindowsManager.AddToCanvas(_emoteController.gameObject, UILayer.DIALOGUE);
			}

			_emoteController.OnEmote(emoteObject);
		}

        public void UpdateSpectators(int count)
		{
			if (_SpectateGroup == null || _SpectateCount == null)
				return;
			
			// The badge is visible only for a positive count, but the number is written in every
			// case.
			_SpectateGroup.SetActive (count > 0);
			_SpectateCount.text = count.ToString ();
		}
		#endregion



		#region Timer
		/// <summary>
		/// Does nothing unless the game is running and the mode has a timer. With RegularTimer 180
		/// and OvertimeLength 60: elapsed 150 shows 0:30 on the regular timer, elapsed 180 shows
		/// 0:00 and calls StartOvertime, and elapsed 200 shows 0:40 on the overtime timer.
		/// </summary>
		public void SetTimer(int elapsedSeconds)
		{
			if (HailGame.Instance.GameState != HailGame.GameStates.RUNNING)
				return;
			
			if (_modeData.RegularTimer < 0)
				return;

			int timeSeconds;
			// The comparison is strict, so the second equal to RegularTimer still counts as
			// regular time.
			bool isOvertime = elapsedSeconds > _modeData.RegularTimer;

			if (isOvertime) 
			{
				// count down the overtime length during overtime
				timeSeconds = _modeData.OvertimeLength - (elapsedSeconds - _modeData.RegularTimer);
			} 
			else 
			{
				// count down normally while below regular time
				timeSeconds = _modeData.RegularTimer - elapsedSeconds;
			}

			SetTimerText (timeSeconds, isOvertime);
			ShowTimeCallouts (timeSeconds, isOvertime);

			// Only that exact second triggers overtime. HailGame.StartOvertime decides whether it
			// actually begins.
			if (elapsedSeconds == _modeData.RegularTimer) 
			{
				StartOvertime ();
			}

		}

		void SetTimerText(int totalSeconds, bool isOvertime = false)
		{
			// Negative values hide both timers, for example once the overtime countdown passes
			// zero.
			if (totalSeconds < 0) 
			{
				_RegularTimer.SetActive (false);
				_OvertimeTimer.SetActive (false);
				return;
			}

			// 125 seconds becomes 2 minutes and 5 seconds, shown as 2:05.
			int minutes = totalSeconds / 60;
			int seconds = totalSeconds - 60*minutes;

			_RegularTimer.SetActive (!isOvertime);
			_OvertimeTimer.SetActive (isOvertime);

			if (isOvertime) 
			{
				_OvertimeText.text = string.Format ("{0}:{1:00}", minutes, seconds);
			} 
			else 
			{
				_TimerText.text = string.Format ("{0}:{1:00}", minutes, seconds);
			}
		}

		void ShowTimeCallouts (int currentSeconds, bool isOvertime = false)
		{
			// Each call handles one whole second, so each branch fires on one exact value. Only
			// the first matching branch below runs.
			if (currentSeconds <= _CountdownSeconds) 
			{
				// The threshold music, callout and follow-up mana multiplier callout happen only
				// in regular time.
				if (currentSeconds == _CountdownSeconds && !isOvertime) 
				{
					// 60 seconds
					AudioManager.Instance.PlayMusic ("AudioEvent_60_seconds.prefab", AudioManager.Instance.GetLevelMusicVolume ());

					GlobalCalloutsController.ShowCallout (currentSeconds.ToString (), "Hail/1.0_Battle/Callouts/Time_60secs", ()=>
					{
						// Ratio of the two mode intervals, printed with one decimal place. For
						// example, 2 and 1 give "x2.0" before the localized word.
						float mana_count = (float)_modeData.ManaInterval / (float)_modeData.EscalationInterval;
							string energy = " " + LocalizationProvider.Localize("ID_BATTLE_HUD_ENERGY") + "!";

						GlobalCalloutsController.ShowCallout ("x" + mana_count.ToString ("0.0") + energy, "Hail/1.0_Battle/Callouts/Time_DoubleEnergy", null);
					});
				} 
				else if (currentSeconds == _CountdownSeconds * 0.5f) 
				{
					// 30 seconds
					if (!isOvertime) 
					{
						// Half the threshold has been reached. The music plays only in regular
						// time, but the callout below shows in both.
						AudioManager.Instance.PlayMusic ("AudioEvent_30_seconds.prefab", AudioManager.Instance.GetLevelMusicVolume ());
					}
					GlobalCalloutsController.ShowCallout (currentSeconds.ToString (), "Hail/1.0_Battle/Callouts/Time_30secs", null);
				} 
				else if (currentSeconds == 11) 
				{
					// Battle ends in
					GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_BATTLE_HUD_BATTLEENDSIN"), "Hail/1.0_Battle/Callouts/Time_FinalCountdown", null);
				}
				else if(currentSeconds <= 10)
				{
					// Last ten seconds: plays the countdown sound for this second and shows the
					// number in a color set by the time left.
					AudioManager.Instance.PlayFromAudioBank("battle_countdown_" + currentSeconds);

					// Lerps from the end color to the start color by seconds/10. At 10 this gives
					// the start color, at 5 halfway, and at 1 mostly the end color.
					Color countdownColor = Color.Lerp(_CountdownEndColor, _CountdownStartColor, Mathf.Clamp(currentSeconds / 10f, 0f, 1f));
					GlobalCalloutsController.ShowCallout(currentSeconds.ToString(), countdownColor, "Hail/1.0_Battle/Callouts/Time_FinalCountdown", null);
				}
			}
		}

		private void StartOvertime () 
		{
			// Audio and callouts play only when HailGame accepts the overtime start. The follow-up
			// callout shows the added seconds, for example "+60s".
			if (HailGame.Instance.StartOvertime ()) 
			{
				AudioManager.Instance.PlayMusic ("AudioEvent_sudden_death.prefab", AudioManager.Instance.GetLevelMusicVolume ());
				GlobalCalloutsController.ShowCallout (LocalizationProvider.Localize("ID_BATTLE_HUD_SUDDENDEATH"), "Hail/1.0_Battle/Callouts/Time_SuddenDeath", ()=>
				{
					GlobalCalloutsController.ShowCallout ("+" + (_modeData.OvertimeLength).ToString () + "s", "Hail/1.0_Battle/Callouts/Time_ExtraTime", null);
				});
			}
		}
		#endregion


		#region Ability Card
		public virtual void AddNextCardToLoadoutQueue(HailGame.PlayerTags owner, CardData card, float cooldownSeconds)
		{
		}

		public virtual void DecreaseAbilityTimer(HailGame.PlayerTags player, int ticks)
		{
		}
		#endregion


		#region Drop Zone
		public virtual void IncreaseDropZone(bool left)
		{
			
		}
		#endregion


		#region Lane Objectives
		public virtual void CleanUpSpawn(string unitId)
		{
		}
		#endregion 

		
		#region HealthBars
		public HealthBarBaseController AddHealthBar(HailActor actor, int maxHp, int maxShield, HailGame.PlayerTags owner)
		{
			HealthBarBaseController.BarType type = HealthBarBaseController.BarType.Unit;

			// Registers.Objective picks the bar style. The value 4 gives the king tower bar, any
			// other positive value a tower bar, and zero or below a unit bar.
			if (actor.Agent.Registers.Objective == 4) 
			{
				type = HealthBarBaseController.BarType.King_Tower;
			} 
			else if (actor.Agent.Registers.Objective > 0) 
			{
				type = HealthBarBaseController.BarType.Tower;
			}

			GameObject goPrefab = UIPrefabsManager.Load(HealthBarBaseController.GetHealthBarPrefabForType(type), false);
			
			WindowsManager.AddToCanvas(goPrefab, UILayer.BATTLE);
			
			HealthBarBaseController controller = goPrefab.GetComponent<HealthBarBaseController>();

			// The controller calls this to drop itself from the tracked list. It joins that list
			// right after Init.
			controller.Init(actor, maxHp, maxShield, owner, () =>
				{
					RemoveHpBar(controller);
				});

			_healthBars.Add (controller);

			return controller;
		}
		
		public void RemoveHpBar(HealthBarBaseController bar)
		{
			_healthBars.Remove (bar);
		}
		
		public void RefreshHealthBars(bool hide = false)
		{
			for(int i = 0; i < _healthBars.Count; i++)
			{
				_healthBars[i].RefreshPosition(hide);
			}
		}
		#endregion 

		#region Debug Setters
		public void DebugSetCardSlot(int index, CardData data)
		{
		}

		public void DebugSetNextCard(CardData data)
		{
		}
		#endregion
    }
}
