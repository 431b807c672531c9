/*
 * Wraps a text label with a pulse animation. Text can be set at once or after a single pulse, the
 * pulse can loop or stop, and numbers can be counted through an extension on the text.
 */
using System;
using BELNEZA.Keystone;
using TMPro;
using UI;
using UnityEngine;

namespace Hail.UI
{
	public class PulseTextController : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _Text;

		[SerializeField]
		private Animation _Animation;

		public Color Color
		{
			get
			{
				if (_Text == null)
				{
					return Color.white;
				}
				
				return _Text.color;
			}
			set
			{
				if (_Text == null)
				{
					return;
				}
				_Text.color = value;
			}
		}

		public string Text
		{
			get
			{
				if (_Text == null)
				{
					return null;
				}

				return _Text.text;
			}
			set
			{
				if (_Text == null)
				{
					return;
				}
				_Text.text = value;
			}
		}

		private string _textToSet;

		public void SetText(string text, bool pulse = false)
		{
			// The wanted text is stored so that the value applied after the pulse is the latest
			// one passed in.
			_textToSet = text;
			if (pulse)
				PulseOnce(() =>
				{
					ChangeText();
				});
			else
				Text = text;
		}

		private void ChangeText()
		{
			if (!Text.Equals(_textToSet))
				Text = _textToSet;
		}

		public void PulseOnce(Action onComplete)
		{
			// An inactive object cannot run coroutines, so the callback runs at once without the
			// animation.
			if (!gameObject.activeInHierarchy)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}

			_Animation.wrapMode = WrapMode.Once;
			StartCoroutine(_Animation.PlayWithCallback(onComplete));
		}

		public void PulseLoop()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			// Looping is set on the clip itself, so it stays until Stop sets the clip back to
			// once.
			_Animation.clip.wrapMode = WrapMode.Loop;
			_Animation.Play();
		}

		public void Stop()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			_Animation.clip.wrapMode = WrapMode.Once;
			_Animation.Stop();
		}

		public void Animate(int startAmount, int targetAmount, Action onComplete = null, float duration = 1f, float delayStart = 0f)
		{
			_Text.Animate(startAmount, targetAmount, onComplete, duration, delayStart);
		}
	}
}
