/*
 * Base for a number display that can set a value at once or count it up with a pulsing text
 * animation. Animating and _currentValue expose its state to callers.
 */
using UnityEngine;
using Melreno.UI;

namespace Hail.UI
{
    public class UserStatBaseController : MonoBehaviour 
	{
		[SerializeField]
		protected PulseTextController _Text;

        public UIFXController FxTarget;

		internal bool Animating;
		
		protected int _currentValue;

		public int Value
		{
			get { return _currentValue;}
		}
	
		public virtual void Set(int newValue, bool pulse = false, bool fromAnim = false)
		{
			// The progress sound plays only for changed values that come from an animation path.
			if(newValue != _currentValue && fromAnim)
			{
				AudioManager.Instance.PlayFromAudioBank("ui_progress");
			}

			_Text.SetText(newValue.ToString(), pulse);
			
			_currentValue = newValue;
		}
		
		public virtual void SetAnimated(int newValue, float duration = 1.0f, float delay = 0f, System.Action onComplete = null)
		{
			// Only increases animate. Equal or lower values are set at once through Set, with the
			// sound if the value changed, and onComplete runs immediately.
			if(newValue > _currentValue)
			{
				Animating = true;
				_Text.PulseLoop();
				_Text.Animate(_currentValue, newValue, () =>
				              {
					_Text.Stop();
					Animating = false;
					
					if(onComplete != null)
					{
						onComplete();
					}
				},
				duration, delay);
			}
			else
			{
				Set(newValue, false, true);
				
				if(onComplete != null)
				{
					onComplete();
				}
			}
			// The target is stored right away, so Value reports it even while the count-up is
			// still running.
			_currentValue = newValue;
		}
	}
}
