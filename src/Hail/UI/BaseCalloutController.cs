/*
 * Shows a text callout with an animation and removes it once it is done. Both the animation's end
 * and ForceComplete go through one completion path. That path stops coroutines, removes the object
 * from the canvas, clears the global current callout if it still points here, and then runs the
 * caller's callback.
 */
using System;
using BELNEZA.Keystone;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class BaseCalloutController : MonoBehaviour
	{
		[SerializeField] private Animation _Animation;
		[SerializeField] private TextMeshProUGUI _Text;

		public bool _AllowMultiple = false;

		private RectTransform _rectTransform;
		private Action _onComplete;

		public string Text
		{
			get
			{
				return _Text != null ? _Text.text : string.Empty;
			}
			set
			{
				if (_Text != null)
					_Text.text = value;
			}
		}

		public Color TextColor
		{
			get
			{
				return _Text != null ? _Text.color : Color.white;
			}
			set
			{
				if (_Text != null)
					_Text.color = value;
			}
		}

		public RectTransform RectTransform
		{
			get
			{
				if (_rectTransform == null)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		public void PlayAndClose(Action onComplete)
		{
			_onComplete = onComplete;
			StartCoroutine(_Animation.PlayWithCallback(() =>
				{
					CompleteCallout();
				}));
		}

		public void ForceComplete()
		{
			CompleteCallout();
		}

		private void CompleteCallout()
		{
			// Stopping the animation coroutine first keeps its pending callback from running this
			// path again after a forced completion.
			StopAllCoroutines();

			WindowsManager.RemoveFromCanvas(gameObject);

			if (GlobalCalloutsController.CurrentCallout == this)
			{
				GlobalCalloutsController.CurrentCallout = null;
			}

			if (_onComplete != null)
			{
				_onComplete();
			}
		}
	}
}
