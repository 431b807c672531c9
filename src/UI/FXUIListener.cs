/*
 * Registers under its ID with FXUIManager at Awake and leaves at destroy; each event it receives
 * plays particle 0 of the FXUIController on the same object.
 */
using UnityEngine;

namespace UI
{
	public class FXUIListener : MonoBehaviour 
	{
		public string ID;
		
		protected FXUIController _fxController;
		
		void Awake()
		{
			FXUIManager.Instance.RegisterListener(this);
			_fxController = GetComponent<FXUIController>();
			
			if(_fxController == null)
			{
				Debug.LogError ("FXUIController needs to be on the same object as the FXUIListener.");
			}
		}
		
		
		public virtual void OnFXEvent(FXEventType type)
		{
			_fxController.PlayParticle(0);
		}
		
		void OnDestroy()
		{
			FXUIManager.Instance.UnregisterListener(this);
		}
	}
}
