/*
 * Versus intro screen. On Start it writes both players' display names from the game data, skipping
 * any missing label or player. It plugs the intro and fight sounds into the base class's hooks.
 */
using UnityEngine;
using Hail.UI;
using BELNEZA.Keystone.UI;
using TMPro;
using BELNEZA.Client.Model;


namespace Hail.UI
{
	public class BattleHudIntroVsScreenController : BattleHudIntroBaseScreenController
	{
		[SerializeField] private TextMeshProUGUI OpponentName;
		[SerializeField] private TextMeshProUGUI PlayerName;
		
		protected override void Start ()
		{
			base.Start ();

			if(HailGame.Instance != null)
			{
				if(OpponentName != null && HailGame.Instance.GameData.Opponent != null)
				{
					OpponentName.text = User.GetDisplayName(HailGame.Instance.GameData.Opponent.Nickname);
				}

				if(PlayerName != null && HailGame.Instance.GameData.Player != null)
				{
					PlayerName.text = User.GetDisplayName(HailGame.Instance.GameData.Player.Nickname);
				}
			}
		}

		/// <summary>
		/// Runs once the intro animation ends. The fight sound in the next hook plays as the outro
		/// begins.
		/// </summary>
		protected override void PlayIntroSound()
		{
			AudioManager.Instance.PlayFromAudioBank("battle_intro");
		}

		protected override void PlayOutroSound()
		{
			AudioManager.Instance.PlayFromAudioBank("battle_fight");
		}
	}
}
