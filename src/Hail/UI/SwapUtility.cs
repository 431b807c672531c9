/*
 * Swaps two UI objects with a tween. Both are lifted into a shared swap area, each moves to the
 * other's start position, and each ends up parented to the other's original container. A shared
 * countdown fires onComplete once, after both tweens have finished.
 */
using System;
using UnityEngine;

namespace Hail.UI
{
	public class SwapUtility : MonoBehaviour
	{
		public interface ISwapable
		{
			Transform SwapTransform
			{
				get;
			}

			Transform SwapContainer
			{
				get;
			}
		}

		public class Swapable : MonoBehaviour, ISwapable
		{
			public Transform SwapTransform
			{
				get { return this.transform; }
			}

			public Transform SwapContainer
			{
				get { return this.transform.parent; }
			}
		}

		public static void SwapAnimated(Transform swapAreaTransform, ISwapable obj1, ISwapable obj2, float duration, Action onComplete = null, LeanTweenType tweenType = LeanTweenType.easeInBack)
		{
			// The containers are read before reparenting because Swapable reports its current
			// parent, which changes on the next lines.
			Transform obj1Container = obj1.SwapContainer;
			Transform obj2Container = obj2.SwapContainer;

			obj1.SwapTransform.SetParent(swapAreaTransform, true);
			obj2.SwapTransform.SetParent(swapAreaTransform, true);

			// Each tween's completion decrements this counter, and only the one that brings it to
			// zero calls onComplete.
			int count = 2;
			Vector3 obj1Start = obj1.SwapTransform.position;
			Vector3 obj2Start = obj2.SwapTransform.position;

			SwapAnimation(obj1.SwapTransform.gameObject, obj2Start, duration, () => 
					{
						obj1.SwapTransform.SetParent(obj2Container, true);
						--count;
						if (count <= 0 && onComplete != null)
						{
							onComplete();
						}
					});
			
			SwapAnimation(obj2.SwapTransform.gameObject, obj1Start, duration, () => 
					{
						obj2.SwapTransform.SetParent(obj1Container, true);
						--count;
						if (count <= 0 && onComplete != null)
						{
							onComplete();
						}
					});
		}

		private static void SwapAnimation(GameObject go, Vector3 end, float duration, Action onComplete, LeanTweenType tweenType = LeanTweenType.easeInBack)
		{
			LeanTween.move(go, end, duration).setEase(tweenType).setOnComplete(onComplete);	
		}
	}
}
