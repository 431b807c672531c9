/*
 * Runs the battle intro. StartSequence opens the battle-type and versus screens up front and hides
 * them. A coroutine then shows each in turn after its own Delay, waits for its full PlayRoutine,
 * closes it, and finally calls onComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Hail.UI;


namespace Hail.UI
{
	public class BattleHudIntroSequenceController : MonoBehaviour
	{
		public void StartSequence(Action onComplete)
		{
			List<BattleHudIntroBaseScreenController> screenList = new List<BattleHudIntroBaseScreenController>();
			
			BattleHudIntroBaseScreenController controller = WindowsManager.Open<BattleHudIntroBaseScreenController>("Hail/1.0_Battle/BattleIntroScreen_BattleType", UILayer.SCREEN);
			// Opened now but kept inactive, so both screens exist before playback and neither
			// shows early.
			controller.gameObject.SetActive (false);
			screenList.Add (controller);

			controller = WindowsManager.Open<BattleHudIntroBaseScreenController>("Hail/1.0_Battle/BattleIntroScreen_Vs", UILayer.SCREEN);
			controller.gameObject.SetActive (false);
			screenList.Add (controller);

			StartCoroutine (PlaySequence (screenList, onComplete));
		}

		private IEnumerator PlaySequence(List<BattleHudIntroBaseScreenController> screenSequence, Action onComplete)
		{
			for (int i = 0; i < screenSequence.Count; ++ i) 
			{
				yield return new WaitForSeconds(screenSequence[i].Delay);

				screenSequence[i].gameObject.SetActive (true);
				yield return StartCoroutine(screenSequence[i].PlayRoutine());
				screenSequence[i].Close ();
			}

			// A null callback is allowed; the screens still play and close.
			if (onComplete != null) 
			{
				onComplete();
			}
		}
	}
}
