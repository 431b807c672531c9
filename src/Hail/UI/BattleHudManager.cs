using System.Collections;
using System.Linq;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Simulation;

namespace Hail.UI
{
	/// <summary>
	/// One of HailGame's managers, living as long as the battle. It opens the battle HUD hidden when
	/// the battle loads, so units get their health bars from the start; it sets the HUD up and plays
	/// the intro screens when the intro starts (when the match runs for a spectator, who has no
	/// intro), hands the battle's HUD events, scores, seconds and emotes on to the HUD, and at the end
	/// of the match hides the HUD and shows the post-battle screen, whose continue leaves the battle.
	/// </summary>
	public class BattleHudManager : HailManager, IAIEventListener
	{
		public static BattleHudManager Instance { get; private set; }

		public BattleHudController BattleHudController { get; private set; }

		/// <summary>
		/// Set once the intro screens have played; HailGame waits for it before the match runs.
		/// </summary>
		public bool IntroFinished { get; private set; }

		private bool _hudSetUp;
		private PostBattleScreenController _postBattleScreen;

		private void Awake()
		{
			Instance = this;
		}

		public override IEnumerator Init()
		{
			EventManager.Instance.RegisterListener<HailGameEvent>(OnHailGameEvent);
			EventManager.Instance.RegisterListener<BattleHudEvent>(OnBattleHudEvent);
			AIEventManager.Instance.RegisterForAllEvents(this);
			GameEventsManager.Instance.RegisterListener("EMOTE_MESSAGE", OnEmote);

			// A spectator watches on the spectate HUD, which reveals both sides' cards as they are played.
			string hud = HailGame.Instance.GameType == HailGame.GameTypes.SPECTATE ? Constants.BATTLE_HUD_SCREEN_PREFAB + "Spectate" : Constants.BATTLE_HUD_SCREEN_PREFAB;
			BattleHudController = WindowsManager.Open<BattleHudController>(hud, UILayer.BATTLE);
			if (BattleHudController != null)
			{
				// The HUD's own intro waits for the intro screens instead of playing when it opens.
				BattleHudController.AutoPlayAnim = false;
				BattleHudController.PlayHudAnimation(BattleHudController.HUDAnimation.Hidden);
			}
			yield break;
		}

		private void OnDestroy()
		{
			EventManager.Instance.UnRegisterListener<HailGameEvent>(OnHailGameEvent);
			EventManager.Instance.UnRegisterListener<BattleHudEvent>(OnBattleHudEvent);
			if (AIEventManager.Instance != null)
			{
				AIEventManager.Instance.UnRegisterForAllEvents(this);
			}
			GameEventsManager.Instance.UnregisterListener("EMOTE_MESSAGE", OnEmote);
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void OnHailGameEvent(HailGameEvent e)
		{
			switch (e.EventType)
			{
				case HailGameEvent.EventTypes.GAME_STATE_CHANGE:
					HailGame.GameStates state = HailGame.Instance.GameState;
					if (!_hudSetUp && (state == HailGame.GameStates.INTRO || state == HailGame.GameStates.RUNNING))
					{
						SetUpBattleHud(state == HailGame.GameStates.INTRO);
					}
					break;

				case HailGameEvent.EventTypes.SCORE:
					HailPlayer scorer = e.Source as HailPlayer;
					if (scorer != null && BattleHudController != null)
					{
						BattleHudController.OnPlayerScored(scorer.Owner, (int)scorer.Score, GetInfo(scorer.Owner).Nickname);
					}
					break;
			}
		}

		private void OnBattleHudEvent(BattleHudEvent e)
		{
			if (e.EventType == BattleHudEvent.EventTypes.BATTLE_END)
			{
				ShowPostBattleScreen(e.Config as PVPMatchCompleteResponse);
				return;
			}

			// Mana reaches the HUD from its opening (its Refresh re-applies the last update, also while the battle
			// loads a replay's or a watched match's cards); other updates posted while the battle loads are covered
			// by the setup's start values.
			if (e.EventType == BattleHudEvent.EventTypes.MANA_UPDATE && BattleHudController != null)
			{
				BattleHudController.UpdateMana(e.Config as BattleHudManaBarController.UpdateConfig);
				return;
			}
			if (!_hudSetUp || BattleHudController == null)
			{
				return;
			}

			switch (e.EventType)
			{
				case BattleHudEvent.EventTypes.QUEUE_NEXT_CARD:
					HailGame.CardCooldownConfig cooldown = (HailGame.CardCooldownConfig)e.Config;
					CardData card = HailGame.Instance.GetPlayerByTag(cooldown.Owner).Loadout.GetCardById(cooldown.CardId);
					BattleHudController.AddNextCardToLoadoutQueue(cooldown.Owner, card, cooldown.Cooldown);
					break;

				case BattleHudEvent.EventTypes.UPDATE_SPECIAL:
					HailGame.AbilityCooldownDecreaseConfig decrease = (HailGame.AbilityCooldownDecreaseConfig)e.Config;
					BattleHudController.DecreaseAbilityTimer(decrease.Player, decrease.TicksDecreased);
					break;
			}
		}

		public void OnAIEvent(AIEvent e)
		{
			// The simulation reports each whole second of match time; the HUD counts down from it.
			if (e.EventType == AIEvent.AIEventTypes.ON_TICK_HIT_SECOND && BattleHudController != null)
			{
				BattleHudController.SetTimer((int)e.Arg);
			}
			// A card of the player's that comes into play ends its placement, so it can be placed again when it is back in the hand.
			AIConfig_UseCard used = e.EventType == AIEvent.AIEventTypes.CARD_USED ? e.Arg as AIConfig_UseCard : null;
			if (used != null && used.Team == 0 && BattleHudController != null)
			{
				BattleHudController.CleanUpSpawn(used.CardId);
			}
		}

		private void OnEmote(object emoteObject)
		{
			if (BattleHudController != null)
			{
				BattleHudController.OnEmote(emoteObject);
			}
		}

		private void SetUpBattleHud(bool playIntro)
		{
			HailGame game = HailGame.Instance;
			_hudSetUp = true;
			if (BattleHudController == null)
			{
				IntroFinished = true;
				return;
			}

			BattleHudController.Setup setup = new BattleHudController.Setup();
			setup.StartMana = game.BattleModeData != null ? game.BattleModeData.InitialMana : game.Player.ManaControl.Mana;
			setup.MaxMana = ManaController.MAX_MANA;
			setup.ManaFillTime = ManaController.ManaThreshold;
			setup.LoadoutTraySize = HailGame.MAX_TRAY_COUNT;
			setup.PlayerInfo = GetInfo(HailGame.PlayerTags.PLAYER);
			setup.OpponentInfo = GetInfo(HailGame.PlayerTags.OPPONENT);
			setup.PlayerAbilityCard = game.Player.Loadout.SpecialCard;
			setup.OpponentAbilityCard = game.Opponent.Loadout.SpecialCard;
			BattleHudController.Init(setup);

			// The cards of a watched match played before the spectator came were loaded with the battle: the spectate
			// HUD reveals them at once, each on its side.
			BattleSpectateHudController spectateHud = BattleHudController as BattleSpectateHudController;
			if (spectateHud != null && game.GameData.SerializedCommands != null)
			{
				foreach (HailGame.PlayerTags tag in new[] { HailGame.PlayerTags.PLAYER, HailGame.PlayerTags.OPPONENT })
				{
					spectateHud.UpdateCardsRevealed(tag, game.GameData.SerializedCommands.OfType<UseCardAISystemCommand>()
						.Where(c => AISystem.SlotToTeam(c.Slot) == (int)tag).Select(c => c.CardId).ToList());
				}
			}

			if (!playIntro)
			{
				IntroFinished = true;
				return;
			}

			// The HUD slides in once the battle type and versus screens have played.
			BattleHudIntroSequenceController introSequence = gameObject.AddComponent<BattleHudIntroSequenceController>();
			introSequence.StartSequence(() =>
			{
				IntroFinished = true;
				if (BattleHudController != null)
				{
					BattleHudController.PlayHudAnimation(BattleHudController.HUDAnimation.IntroSequence);
				}
			});
		}

		private UserInfoController.Config GetInfo(HailGame.PlayerTags tag)
		{
			HailPlayerInfo info = tag == HailGame.PlayerTags.PLAYER ? HailGame.Instance.GameData.Player : HailGame.Instance.GameData.Opponent;
			UserInfoController.Config config = new UserInfoController.Config();
			if (info != null)
			{
				config.Nickname = User.GetDisplayName(info.Nickname);
				config.GuildName = info.GuildName;
				config.GuildIcon = info.GuildIcon;
				config.Trophies = info.Trophies;
			}
			return config;
		}

		/// <summary>
		/// Called when the match ends: the HUD plays its outro and drops the health bars, but stays
		/// open so the post-battle screen can still show the emote panel.
		/// </summary>
		public void CloseBattleHud()
		{
			if (BattleHudController == null)
			{
				return;
			}
			BattleHudController.PlayHudAnimation(BattleHudController.HUDAnimation.OutroSequence);
			BattleHudController.CleanUp();
		}

		/// <summary>
		/// response is null for replays and spectated matches, which have no rewards.
		/// </summary>
		private void ShowPostBattleScreen(PVPMatchCompleteResponse response)
		{
			HailGame game = HailGame.Instance;
			UserInfoController.Config player = GetInfo(HailGame.PlayerTags.PLAYER);
			UserInfoController.Config opponent = GetInfo(HailGame.PlayerTags.OPPONENT);

			PostBattleScreenController.BattleResults results = new PostBattleScreenController.BattleResults();
			results.PlayerName = player.Nickname;
			results.PlayerGuildName = player.GuildName;
			results.PlayerGuildIcon = player.GuildIcon;
			results.OpponentName = opponent.Nickname;
			results.OpponentGuildName = opponent.GuildName;
			results.OpponentGuildIcon = opponent.GuildIcon;
			results.PlayerScore = (int)game.Player.Score;
			results.OpponentScore = (int)game.Opponent.Score;
			results.GameResult = game.GameResult;
			results.asyncMatch = game.GameData.IsAsync;
			results.oneTimeMatch = game.GameData.OneTimeMatch;
			if (response != null)
			{
				results.TrophyDelta = response.TrophyDelta;
				results.Drops = response.Drops;
			}

			_postBattleScreen = WindowsManager.Open<PostBattleScreenController>(Constants.POST_BATTLE_SCREEN_PREFAB, UILayer.SCREEN);
			if (_postBattleScreen != null)
			{
				_postBattleScreen.Init(results, game.GameType, OnClickContinue);
			}
		}

		public void ShowEmotePanel()
		{
			if (BattleHudController != null)
			{
				BattleHudController.OnClickEmote();
			}
		}

		public void UpdateSpectators(int count)
		{
			if (BattleHudController != null)
			{
				BattleHudController.UpdateSpectators(count);
			}
		}

		public void IncreaseDropZone(bool left)
		{
			if (BattleHudController != null)
			{
				BattleHudController.IncreaseDropZone(left);
			}
		}

		public HealthBarBaseController AddHealthBar(HailActor actor, int maxHp, int maxShield, HailGame.PlayerTags owner)
		{
			if (BattleHudController == null)
			{
				return null;
			}
			return BattleHudController.AddHealthBar(actor, maxHp, maxShield, owner);
		}

		/// <summary>
		/// Leaves the battle, from the post-battle screen or when quitting a replay, spectated or
		/// training match: the battle windows close and HailGame cleans up and returns to the menus.
		/// </summary>
		public void OnClickContinue()
		{
			if (_postBattleScreen != null)
			{
				_postBattleScreen.Close();
				_postBattleScreen = null;
			}
			if (BattleHudController != null)
			{
				BattleHudController.CleanUp();
				BattleHudController.Close();
				BattleHudController = null;
			}
			if (HailGame.Instance != null)
			{
				HailGame.Instance.CleanUp();
			}
		}
	}
}
