using System;
using BELNEZA.Keystone;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
	/// <summary>
	/// Banner shown on the overlay layer when a side scores: it shows the side's name and its stars
	/// before the score, lights the new ones, then plays its outro and leaves the canvas.
	/// </summary>
	public class BattleHudPlayerScoreController : MonoBehaviour
	{
		private const string ANIM_OUTRO = "ScoreOutro";

		[SerializeField] private TextMeshProUGUI _NicknameText;
		[SerializeField] private StarRatingController _StarRating;
		[SerializeField] private Animation _Animation;

		public void Init(int previousScore, string nickname)
		{
			if (_NicknameText != null)
			{
				_NicknameText.text = nickname;
			}
			if (_StarRating != null)
			{
				_StarRating.SetStarRatingImmediate(previousScore);
			}
		}

		public void Play(int score, Action onComplete)
		{
			if (_StarRating != null)
			{
				_StarRating.AddStars(score, onComplete);
			}
			else if (onComplete != null)
			{
				onComplete();
			}
		}

		public void PlayOutro()
		{
			if (_Animation == null)
			{
				WindowsManager.RemoveFromCanvas(gameObject);
				return;
			}
			StartCoroutine(_Animation.PlayWithCallback(ANIM_OUTRO, () => WindowsManager.RemoveFromCanvas(gameObject)));
		}
	}
}
