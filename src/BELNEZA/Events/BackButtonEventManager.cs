/*
 * Routes the global back-button press to the most recently registered on-screen controller, or
 * offers to quit the game when none is listed. The static Register and Unregister helpers forward
 * to the scene instance set in Awake and do nothing while no instance exists, so a controller
 * enabled before then is not recorded. While this component is enabled it listens for
 * BACK_BUTTON_PRESSED on GameEventsManager. Each press walks the list from newest to oldest and
 * hands the press to the first non-null entry only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BELNEZA.FTE;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace BELNEZA.Events
{
    public class BackButtonEventManager : MonoBehaviour 
    {
        /// <summary>
        /// The last manager to run Awake replaces any earlier one.
        /// </summary>
        private static BackButtonEventManager		_instance		= null;
		
		/// <summary>
		/// Kept in registration order; entries near the end count as top-most.
		/// </summary>
		private List<BackButtonEventController> 	_backButtons	= new List<BackButtonEventController>();
		
		public static BackButtonEventManager Instance
		{
			get { return _instance; }
		}
        // handle instance
        private void Awake()
		{
			_instance = this;
		}

        private void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener( GameEventsConstants.BACK_BUTTON_PRESSED, OnBackButtonPressed);
        }
        
        private void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener( GameEventsConstants.BACK_BUTTON_PRESSED, OnBackButtonPressed);
        }
        
        public static void RegisterBackButton( BackButtonEventController controller)
        {
            if( null == _instance)
                return;

            _instance.RegisterBackButtonInternal( controller);
        }
        
        public static void UnregisterBackButton( BackButtonEventController controller)
        {
            if( null == _instance)
                return;
        
            _instance.UnregisterBackButtonInternal( controller);
        }
        
        public void RegisterBackButtonInternal( BackButtonEventController controller)
        {
            // A controller that is enabled again while still listed keeps its original position
            // and does not move to the top.
            if( !_backButtons.Contains( controller))
            {
                _backButtons.Add( controller);
            }
        }
        
        public void UnregisterBackButtonInternal( BackButtonEventController controller)
        {
            if( _backButtons.Contains( controller))
            {
                _backButtons.Remove( controller);
            }
        }
        
        private void OnBackButtonPressed()
        {
            // block back during tutorial
            if( FtueManager.InTutorial)
                return;

            // Go backwards through the controller list, since things added to it later should appear on top, etc
            for( int i=_backButtons.Count-1; i>=0; --i)
            {
                // Unity's overloaded null comparison treats destroyed components as null, so stale
                // entries are skipped here but stay in the list.
                if( null != _backButtons[i])
                {
                    _backButtons[i].OnBackButtonEvent();
                    // Only one controller reacts per press. The quit prompt below appears only
                    // when the list is empty or every entry is null.
                    return;
                }
            }
            
            // default behavior when there are no registered controllers
            Alert.Config config = new Alert.Config()
            {
                Title = LocalizationManager.Instance.Localize("ID_QUITGAME_TITLE"),
                Message = LocalizationManager.Instance.Localize("ID_QUITGAME_MESSAGE"),
                // The right button first, please.
                WindowActions = new List<Action>()
                {
                    OnConfirmQuit,
                },
                // The right button goes first please.
                ButtonInfo = new List<string>()
                {
                    LocalizationManager.Instance.Localize("ID_QUITGAME_QUIT"),
                },
            };
            // Each action is paired with the label at the same list position, so this alert has
            // one button that runs OnConfirmQuit.
            Alert.Show(config);
        }

        void OnConfirmQuit()
        {
            // Ends the process at once, without going through Unity's normal application quit
            // sequence.
            Process.GetCurrentProcess().Kill();
        }
    }
}
