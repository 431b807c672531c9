using UnityEngine;
using UnityEngine.Events;
using BELNEZA.Keystone.UI;

namespace BELNEZA.Events
{
    /// <summary>
    /// Presses this object's ButtonBaseController when the manager picks it as the topmost
    /// registered back-button target.
    /// </summary>
    public class BackButtonEventController : MonoBehaviour 
    {
        private ButtonBaseController 		_buttonController 		= null;
        private bool						_unregisterOnDisable	= true;

		private void Awake()
		{
			// Cached once; OnBackButtonEvent does nothing if no ButtonBaseController sits on the
			// same object.
			_buttonController = GetComponent<ButtonBaseController>();

            if( null == _buttonController)
            {
            }
        }

        // handle registering back button
        private void OnEnable()
        {
            BackButtonEventManager.RegisterBackButton( this);
        }

        // handle unregister back button
        private void OnDisable()
        {
            // When false, the controller stays registered while inactive, so it can still receive
            // back presses from the manager.
            if( _unregisterOnDisable)
            {
                BackButtonEventManager.UnregisterBackButton( this);
            }
        }

        // this is a callback when the manager determines the back press has happened on this controller
        public void OnBackButtonEvent()
        {
            // A disabled button component is skipped. The press is still consumed, because the
            // manager stops at the first non-null entry.
            if( null != _buttonController && _buttonController.enabled)
			{
				_buttonController.onClick.Invoke();
			}
        }

        // this is a function that removes this from hooking into the back button
        // ESPECIALLY IMPORTANT FOR WHEN DESTROYING THIS CONTROLLER PERMANENTLY
        public void SetUnregisterOnDisable( bool unregister)
        {
            _unregisterOnDisable = unregister;

            // Registration normally ends in OnDisable. If the object is already inactive, that
            // call has passed, so it is removed here instead.
            if( unregister && !gameObject.activeInHierarchy)
                BackButtonEventManager.UnregisterBackButton( this);
        }

        /// <summary>
        /// Always unregisters on destroy, whatever _unregisterOnDisable says.
        /// </summary>
        private void OnDestroy()
        {
            BackButtonEventManager.UnregisterBackButton( this);
        }
    }
}
