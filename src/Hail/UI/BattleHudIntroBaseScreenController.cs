/*
 * A battle intro screen that plays its window intro, holds on idle for _Duration, then plays its
 * outro, with sound hooks that subclasses fill in. PlayIntro and PlayOutro poll a flag set by the
 * animator's completion callback, so each coroutine ends only when its animation does.
 */
using UnityEngine;
using System.Collections;
using Hail.UI;
using BELNEZA.Keystone.UI;
using System.Collections.Generic;

namespace Hail.UI
{
	public class BattleHudIntroBaseScreenController : WindowController
	{
		/// <summary>
		/// Wait that the intro sequence applies before it activates this screen.
		/// </summary>
		public float Delay = 0.5f;
		[SerializeField] private float _Duration = 1f;
		
		public IEnumerator PlayRoutine()
		{
			yield return StartCoroutine (PlayIntro ());
			yield return StartCoroutine (PlayIdle ());
			yield return StartCoroutine (PlayOutro ());
		}
		
		public IEnumerator PlayIntro()
		{
			bool complete = false;
			
			_WindowAnimator.Play(WindowAnimationController.WindowAnims.INTRO, () => { complete = true; });
			
			while(!complete)
			{
				yield return null;
			}

			// The intro sound plays after the intro animation, while the outro sound plays before
			// the outro starts.
			PlayIntroSound();
		}

		protected virtual void PlayIntroSound()
		{

		}

		protected virtual void PlayOutroSound()
		{

		}

		public IEnumerator PlayIdle()
		{
			_WindowAnimator.Play(WindowAnimationController.WindowAnims.IDLE, null);
		
			yield return new WaitForSeconds (_Duration);
		}
		
		public IEnumerator PlayOutro()
		{
			PlayOutroSound();

			bool complete = false;
			
			_WindowAnimator.Play(WindowAnimationController.WindowAnims.OUTRO, () => { complete = true; });
			
			while(!complete)
			{
				yield return null;
			}
		}
	}
}
