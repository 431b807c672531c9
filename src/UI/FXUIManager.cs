/*
 * Lazily created plain singleton that routes UI effect events. It keeps listeners matched by ID
 * and flying-effect destinations matched by FXFlyingType; broadcasts and flying plays go to every
 * registered entry that matches.
 */
using System;
using System.Collections.Generic;

namespace UI
{
	public class FXUIManager 
	{
		public class ListenerConfig
		{
			public string ID;
			public FXUIListener FxListener;
			public ListenerConfig(FXUIListener listener)
			{
				// The ID is copied now, so changing the listener's ID later does not change which
				// broadcasts reach it.
				ID = listener.ID;
				FxListener = listener;
			}
		}
		
		private static FXUIManager _instance;
		public static FXUIManager Instance
		{
			get 
			{
				if(_instance == null)
				{
					_instance = new FXUIManager();
				}
				return _instance;
			}
		}
		
		private List<ListenerConfig> _listenerConfigs = new List<ListenerConfig>();
		private List<FXUIDestinationController> _destControllers = new List<FXUIDestinationController>();
		
		public void RegisterListener(FXUIListener listener) 
		{
			// A listener that is already registered is skipped, so it receives each broadcast only
			// once.
			for(int i = 0; i < _listenerConfigs.Count; ++i)
			{
				ListenerConfig config = _listenerConfigs[i];
				if(config.FxListener == listener)
				{
					return;
				}
			}
			
			_listenerConfigs.Add(new ListenerConfig(listener));
		}
		
		public void UnregisterListener(FXUIListener listener)
		{
			// Walks backwards so that RemoveAt does not skip the entry after a removed one.
			for(int i = _listenerConfigs.Count -1; i >=0; --i)
			{
				ListenerConfig config = _listenerConfigs[i];
				if(config.FxListener == listener)
				{
					_listenerConfigs.RemoveAt(i);
				}
			}
		}
		
		public void BroadcastToListeners(string id, FXEventType type)
		{
			for(int i = 0; i < _listenerConfigs.Count; ++i)
			{
				ListenerConfig config = _listenerConfigs[i];
				if(config.ID == id)
				{
					config.FxListener.OnFXEvent(type);
				}
			}
		}
		
		public void RegisterFlyingFX(FXUIDestinationController destController)
		{

			if(!_destControllers.Contains(destController))
			{
				_destControllers.Add(destController);
			}
		}
		
		public void UnregisterFlyingFX(FXUIDestinationController destController)
		{
			for(int i = 0; i < _destControllers.Count; ++i)
			{
				if(_destControllers[i] == destController)
				{
					// The effect is stopped before removal. Only the first match is removed, since
					// RegisterFlyingFX prevents duplicates.
					_destControllers[i].StopEC();
					_destControllers.RemoveAt(i);
					return;
				}
			}
		}
		
		public void PlayFlyingFX(FXFlyingType type, FXUIOriginController origin)
		{
			for(int i = 0; i < _destControllers.Count; ++i)
			{
				// Every destination of the type plays, so one origin can start several flights.
				if(_destControllers[i].FXType == type)
				{
					_destControllers[i].PlayFlyFX(origin);
				}
			}
		}

		public bool IsFlyingFXPlaying()
		{
			for(int i = 0; i < _destControllers.Count; ++i)
			{
				if(_destControllers[i].IsPlaying)
				{
					return true;
				}
			}
			return false;
		}
	}

}
