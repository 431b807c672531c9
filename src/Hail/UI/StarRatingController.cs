/*
 * Shows a star rating with one legacy Animation per star, either instantly or by playing a glow
 * clip star by star with a sound and a fixed delay. _startCount holds how many stars are already
 * shown. SetStarRating and SetStarRatingImmediate store it before anything plays, while AddStars
 * animates onward from it and stores the new count only when done. AddStars therefore expects a
 * rating to have been set first, since the field starts at -1.
 */
using UnityEngine;
using System.Collections;

namespace Hail.UI
{
	public class StarRatingController : MonoBehaviour 
	{
		[SerializeField]
		private Animation[] StarAnimators;
		
		private const string ANIM_STAR_OFF = "StarRating_Off";
		private const string ANIM_STAR_ON = "StarRating_On";
		private const string ANIM_STAR_GLOW = "StarRating_Glow";

		private int _startCount = -1;
		private float _starDelay = 0.4f;

		public void SetStarRatingImmediate(int count)
		{
			// Counts up to the array length pass; zero or a negative count plays nothing but is
			// still stored.
			if(count > StarAnimators.Length)
			{
				Debug.LogError("Trying to set more stars than is available!");
				return;
			}

			_startCount = count;
			
			for(int i=0; i<count; ++i)
			{
				if(!StarAnimators[i].gameObject.activeSelf)
				{
					StarAnimators[i].gameObject.SetActive(true);
				}
				
				StarAnimators[i].Play(ANIM_STAR_ON);
			}
		}

		public void ToggleStars(bool on)
		{
			for(int i=0; i<StarAnimators.Length; ++i)
			{
				StarAnimators[i].gameObject.SetActive(on);
			}
		}

		public void AddStars(int finalCount, System.Action onComplete = null)
		{
			StartCoroutine(AddStarsRoutine(finalCount, onComplete));
		}

		private IEnumerator AddStarsRoutine(int count, System.Action onComplete)
		{
			// Example: with 1 star shown and finalCount 3, the stars at indices 1 and 2 glow 0.4 s
			// apart, and the callback fires after the last delay.
			int aux = _startCount;
			while(aux < count)
			{
				StarAnimators[aux].Play(ANIM_STAR_GLOW);
				AudioManager.Instance.PlayFromAudioBank("battle_stars");

				yield return new WaitForSeconds(_starDelay);

				++aux;
			}

			_startCount = count;

			if(onComplete != null)
			{
				onComplete();
			}
		}

		public void SetStarRating(int count, System.Action onComplete = null)
		{
			if(count > StarAnimators.Length)
			{
				Debug.LogError("Trying to set more stars than is available!");
				return;
			}

			// The count is stored before the animation runs, so an AddStars call during it starts
			// from this count.
			_startCount = count;
			StartCoroutine(SetStarsRoutine(count, onComplete));
		}

		private IEnumerator SetStarsRoutine(int count, System.Action onComplete)
		{
			int aux = 0;
			while(aux < count)
			{
				StarAnimators[aux].Play(ANIM_STAR_GLOW);
				AudioManager.Instance.PlayFromAudioBank("battle_stars");

				yield return new WaitForSeconds(_starDelay);
				
				++aux;
			}
			
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}
}
