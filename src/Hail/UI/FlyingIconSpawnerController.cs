/*
 * Animates a burst of icons flying from an origin to a target, under a "+amount" label.
 * SpawnObjects maps the requested amount to an icon count through the Ranges table, caps it at
 * DefaultMaxAmount, moves this object to the origin and starts SpawnObjectsRoutine. The routine
 * loads one prefab as a hidden template and clones it once per icon with a small random offset. It
 * tweens each clone to the target with EaseCurve and waits Interval, or one frame, between spawns.
 * Each clone calls the per-object callback and removes itself when it arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Hail.UI
{
	public class FlyingIconSpawnerController : MonoBehaviour
	{
		#region vars
		public Transform Container;
		public Animation AmountAnimation;
		public TextMeshProUGUI Text;
		public Range[] Ranges;
		public AnimationCurve EaseCurve;
		/// <summary>
		/// Interval has no initialiser here and AnimTime starts at 1; positive overrides passed to
		/// SpawnObjects are stored and stay in effect for later calls.
		/// </summary>
		public float Interval, AnimTime = 1f;
		public int DefaultMaxAmount = 20;
		private int _textAmount = 1;
		private int _amountToSpawn = 1;
		private Vector3 _targetPos;
		#endregion // vars

		#region internal methods		
		/// <summary>
		/// Returns the Spawn of the first range whose inclusive Min..Max holds amount, or else
		/// amount unchanged. E.g. with ranges {1..10 → 5} and {11..100 → 10}, 50 gives 10, while
		/// 500 stays 500 until SpawnObjects clamps it.
		/// </summary>
		private int GetAmountToSpawn(int amount)
		{
			for (int i = 0; i < Ranges.Length; i++)
			{
				Range ran = Ranges[i];
				if (amount >= ran.Min && amount <= ran.Max)
				{
					amount = ran.Spawn;
					break;
				}
			}

			return amount;
		}

		private IEnumerator SpawnObjectsRoutine(string spriteAssetPath, Action onObjectAnimationComplete, Action onComplete, string objectType)
		{
			Text.text = "+" + _textAmount;
			AmountAnimation.Play();

			FlyingIcon prefab = UIPrefabsManager.Load<FlyingIcon>(Constants.GlobalPath + "FlyingObjects/FlyingObject" + objectType);
			if (prefab.Icon != null)
			{
				prefab.Icon.sprite = UIPrefabsManager.LoadSprite(spriteAssetPath);
			}

			//Set Prefab Parent to prevent Layout Rebuilds
			prefab.transform.SetParent(Container, false);
			// The loaded template stays inactive under Container, and only its clones are shown.
			prefab.gameObject.SetActive(false);

			for (int i = 0; i < _amountToSpawn; ++i)
			{
				FlyingIcon iconClone = Instantiate(prefab, Container, false);

				Vector3 pos = iconClone.transform.position;
				// Each clone is offset by up to half a world unit on x and y so the icons do not
				// stack exactly.
				pos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
				pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);

				iconClone.transform.position = pos;
				iconClone.gameObject.SetActive(true);

				LeanTween.move(iconClone.gameObject, _targetPos, AnimTime).setEase(EaseCurve).setOnComplete(() => 
					{
						if (onObjectAnimationComplete != null)
						{
							onObjectAnimationComplete();
						}

						iconClone.Remove();
					});

                if (Interval > 0f)
                {
                    yield return new WaitForSeconds(Interval);
                }
                else
                {
                    yield return null;
                }
                
            }

            // Waiting AnimTime plus Interval after the last spawn gives the last tween time to
            // finish before onComplete fires.
            yield return new WaitForSeconds(AnimTime + Interval);

            if (onComplete != null)
            {
                onComplete();
            }
        }
		#endregion // internal methods
		
		#region public methods
		/// <summary>
		/// pass in values for all, then set _amountToSpawn to a different value based off on _textAmount
		/// </summary>
		public void SpawnObjects(int amount, Vector3 origin, Vector3 target, string spriteAssetPath, Action onObjectAnimationComplete = null, Action onComplete = null, float timeOverride = -1f, float interval = -1f, string objectType ="")
		{
			_textAmount = amount;
            _amountToSpawn = GetAmountToSpawn(amount);
	        // E.g. amount 500 with no matching range and DefaultMaxAmount 20 spawns 20 icons,
	        // while the label still reads "+500".
	        _amountToSpawn = Mathf.Clamp(_amountToSpawn, 0, DefaultMaxAmount);
            transform.position = origin;
			_targetPos = target;
			if (timeOverride > 0f)
			{
				AnimTime = timeOverride;
			}

          	if(interval > 0f)
			{
				Interval = interval;
			}

			StartCoroutine(SpawnObjectsRoutine(spriteAssetPath, onObjectAnimationComplete, onComplete, objectType));
		}
		#endregion // public methods

		#region sub classes
		[Serializable]
		public class Range
		{
			public int Spawn;
			public int Min = -1;
			public int Max = -1;
		}
		#endregion // subclasses
	}
}
