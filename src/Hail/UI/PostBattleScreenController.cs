/*
 * Fills the post-battle results window from a BattleResults record passed to Init, and plays a
 * chain of animations once the window intro ends. The chain runs opponent stars, then player
 * stars, then the results clip, then the rewards intro clip; any step whose widget is missing is
 * skipped. Init sets _results and the game type, and the later steps read both, so Init has to run
 * before the intro completes. Revenge options, the emote button and the trophy line depend on the
 * match flags and the game type. Continue runs the callback given to Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TMPro;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone;

namespace Hail.UI
{
	public class PostBattleScreenController : WindowController
	{
#pragma warning disable 0649
		#region serialized fields
		[SerializeField] private Animation ResultsAnimation 			= null;
		[SerializeField] private RewardGroupController RewardsGroup 	= null;
		[SerializeField] private TextMeshProUGUI Trophies 				= null;
		[SerializeField] private GameObject TrophiesGroup 				= null;
		[SerializeField] private PlayerScore Player 					= null;
		[SerializeField] private PlayerScore Opponent 					= null;
		[SerializeField] private GameObject[] ShowOnDrawObjects			= null;
		[SerializeField] private GameObject[] HideOnDrawObjects			= null;
		[SerializeField] private GameObject EmoteButton					= null;
		[SerializeField] private GameObject RevengeButton				= null;
		[SerializeField] private GameObject ContinueButton				= null;
		[SerializeField] private global::UI.TimerWidgetController timer	= null;
		#endregion
#pragma warning restore 0649
		#region const
		private const string ANIM_RESULTS 				= "PostBattle_Results";
		private const string ANIM_REWARDS_INTRO 		= "PostBattle_RewardsIntroNew";
		#endregion

		/// <summary>
		/// Plain data filled by the caller. Drops starts as an empty list, and asyncMatch starts
		/// true, which on its own keeps the revenge options off.
		/// </summary>
		[System.Serializable]
		public class BattleResults
		{
			public string PlayerName 				= System.String.Empty;
			public string PlayerGuildName 			= System.String.Empty;
			public string PlayerGuildIcon 			= System.String.Empty;
			public string OpponentName 				= System.String.Empty;
			public string OpponentGuildName 		= System.String.Empty;
			public string OpponentGuildIcon 		= System.String.Empty;
			public int PlayerScore;
			public int OpponentScore;
			public int TrophyDelta;
			public HailGame.GameResults GameResult;
			public List<IConsumable> Drops 			= new List<IConsumable>();
			public bool asyncMatch 					= true;
			public bool oneTimeMatch 				= false;
		}

		[System.Serializable]
		public class PlayerScore
		{
			public UserInfoController UserInfo 		= null;
			public TextMeshProUGUI OutcomeText 		= null;
			public StarRatingController ScoreController = null;
		}

		/// <summary>
		/// Stored by Init and read later by the score animation and SetRewardsGroup.
		/// </summary>
		private BattleResults _results;
		private Action _onContinue;

		private global::UI.RevengeOptionsController revengeOptionsController;
		
		private HailGame.GameTypes _gameType;

		public void Init(BattleResults results, HailGame.GameTypes gameType, Action onContinue)
		{
			_results = results;
			_onContinue = onContinue;
			_gameType = gameType;

			// The revenge button and timer are hidden on every call. Only the check below decides
			// whether the revenge options controller is initialised.
			DisableRevengeUI();

			bool showRevengeOptions = DisplayRevengeUI(results, gameType);
			if (showRevengeOptions) {
				// Looked up on this same GameObject, and only when revenge is allowed. Its Init is
				// told whether the player won.
				revengeOptionsController = base.gameObject.GetComponent<global::UI.RevengeOptionsController>();
				revengeOptionsController.Init(results.GameResult == HailGame.GameResults.PLAYER_WIN);
			}

			// A draw shows the draw-only objects. Otherwise the outcome text under the winner is
			// shown, and the one under the loser is hidden.
			if (_results.GameResult == HailGame.GameResults.DRAW)
			{
				ToggleElements(true);
			}
			else
			{
				ToggleElements(false);
				// Show appropriate text
				Player.OutcomeText.gameObject.SetActive(_results.GameResult == HailGame.GameResults.PLAYER_WIN);
				Opponent.OutcomeText.gameObject.SetActive(_results.GameResult == HailGame.GameResults.OPPONENT_WIN);
			}

			AudioManager.Instance.StopMusic();
			
			// A draw plays the win sound, not the lose sound.
			if(_results.GameResult == HailGame.GameResults.PLAYER_WIN || _results.GameResult == HailGame.GameResults.DRAW)
			{
				AudioManager.Instance.PlayFromAudioBank("battle_win");
			}
			else
			{
				AudioManager.Instance.PlayFromAudioBank("battle_lose");
			}

			if (Player != null && Player.UserInfo != null)
			{
				Player.UserInfo.Init(new UserInfoController.Config { Nickname = results.PlayerName, GuildName = results.PlayerGuildName, GuildIcon = results.PlayerGuildIcon });
			}

			if (Opponent != null && Opponent.UserInfo != null)
			{
				Opponent.UserInfo.Init(new UserInfoController.Config { Nickname = results.OpponentName, GuildName = results.OpponentGuildName, GuildIcon = results.OpponentGuildIcon });
			}

			if (TrophiesGroup != null)
			{
				// A delta of zero hides the whole trophy line. A positive delta gets an explicit
				// plus, so 12 shows "+12", while -8 shows "-8" because ToString keeps the minus
				// sign.
				if (results.TrophyDelta == 0)
				{
					TrophiesGroup.SetActive(false);
				}
				else if (Trophies != null)
				{
					if (results.TrophyDelta >= 0)
					{
						Trophies.text = "+"+ results.TrophyDelta;
					}
					else
					{
						Trophies.text = results.TrophyDelta.ToString();
					}
				}
			}
			
			SetRewardsGroup();

			if (EmoteButton != null)
			{
				// Emotes are only offered for matches the player took part in, not for replays or
				// spectating.
				EmoteButton.SetActive(gameType != HailGame.GameTypes.REPLAY && gameType != HailGame.GameTypes.SPECTATE);
			}
		}

		protected override void OnWindowIntroComplete()
		{
			base.OnWindowIntroComplete();

			PlayScoreAnimation();
		}

		private void SetRewardsGroup()
		{
			if (RewardsGroup != null)
			{
				// Any drop whose ID starts with "pvp_chest_" counts as a PVP chest.
				bool hasPVPChest = false;
				if (_results.Drops != null)
				{
					for (int i = 0; i < _results.Drops.Count; i++)
					{
						if (_results.Drops[i].GetID().StartsWith("pvp_chest_"))
						{
							hasPVPChest = true;
							break;
						}
					}
				}

				
				// True only when no PVP chest dropped, at least 4 chests are active and the
				// service is not in training. For example, 4 active chests, no chest in the drops
				// and no training gives true.
				bool _canAddChest = !hasPVPChest && InventoryManager.Instance.GetPVPChestsConfig().ActiveChests.Count >= 4 && !ClientManager.Instance.HailPVPService.IsTraining;
				RewardsGroup.Init(_gameType, _results.Drops, _canAddChest);
			}
		}

		/// <summary>
		/// With draw true, the show list is activated and the hide list deactivated; false reverses
		/// both. Null entries are skipped, but both arrays must be assigned.
		/// </summary>
		private void ToggleElements(bool draw = false)
		{
			for (int i = 0; i < ShowOnDrawObjects.Length; i++)
			{
				if (ShowOnDrawObjects[i] != null)
				{
					ShowOnDrawObjects[i].SetActive(draw);
				}
			}
			
			for(int i = 0; i < HideOnDrawObjects.Length; i++)
			{
				if (HideOnDrawObjects[i] != null)
				{
					HideOnDrawObjects[i].SetActive(!draw);
				}
			}
		}

		private void DisableRevengeUI(){
			if (RevengeButton != null){
				RevengeButton.SetActive(false);
			}
			if (timer != null){
				timer.gameObject.SetActive(false);
			}
		}

		public void PlayScoreAnimation()
		{
			// If either side's star widget is missing, the star step is skipped and the sequence
			// goes straight to the outcome animation.
			if(Opponent == null || Player == null || Opponent.ScoreController == null || Player.ScoreController == null)
			{
				PlayMatchOutcomeAnimation();
				return;
			}

			// The opponent's stars animate first, the player's start in that callback, and the
			// outcome animation starts after the player's.
			Opponent.ScoreController.SetStarRating(_results.OpponentScore, 
			() =>
			{
				Player.ScoreController.SetStarRating(_results.PlayerScore, 
				() =>
				{
					PlayMatchOutcomeAnimation();
				});
			});
		}

		public void PlayMatchOutcomeAnimation()
		{
			if (ResultsAnimation != null)
			{
				// PlayRewardsAnimation is passed as the coroutine's callback, which chains the
				// rewards intro after the results clip.
				StartCoroutine(ResultsAnimation.PlayWithCallback(ANIM_RESULTS, PlayRewardsAnimation));
			}
		}

		public void PlayRewardsAnimation()
		{
			if (ResultsAnimation != null)
			{
				ResultsAnimation.Play(ANIM_REWARDS_INTRO);
			}
		}

		public void OnClickContinue()
		{
			// Does nothing if Init received no continue callback.
			if (_onContinue != null)
			{
				_onContinue.Invoke();
			}
		}

		public void OnClickEmote()
		{
			if(BattleHudManager.Instance != null)
			{
				BattleHudManager.Instance.ShowEmotePanel();
			}
		}

		/// <summary>
		/// All five conditions must hold: not async, not one-time, not a draw, and neither replay
		/// nor spectate. A live, repeatable win or loss in a normal game gives true; any draw gives
		/// false.
		/// </summary>
		private bool DisplayRevengeUI(BattleResults results, HailGame.GameTypes gameType){
			return !results.asyncMatch && !results.oneTimeMatch && results.GameResult != HailGame.GameResults.DRAW && gameType != HailGame.GameTypes.REPLAY && gameType != HailGame.GameTypes.SPECTATE;
		}
	}
}
