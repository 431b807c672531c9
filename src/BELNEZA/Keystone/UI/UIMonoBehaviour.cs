/*
 * Base for UI behaviours that fetch the game data and localization providers from the
 * ServiceLocator on first access and cache them in private fields. It also holds a coroutine that
 * waits for the game data provider to report Initialized before running a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone;

namespace BELNEZA.Keystone.UI
{
	public class UIMonoBehaviour : MonoBehaviour
	{
		#region Properties

		private IGamedataProvider _gamedataProvider;
		protected IGamedataProvider GamedataProvider
		{
			get
			{
				if (_gamedataProvider == null)
				{
					_gamedataProvider = ServiceLocator.Get<IGamedataProvider>();
				}
				return _gamedataProvider;
			}
		}

		private ILocalizationProvider _localizationProvider;
		protected ILocalizationProvider LocalizationProvider
		{
			get
			{
				if (_localizationProvider == null)
				{
					_localizationProvider = ServiceLocator.Get<ILocalizationProvider>();
				}
				return _localizationProvider;
			}
		}

		#endregion Properties

		#region Utilities

		/// <summary>
		/// Checks once per frame. A null callback is allowed and just ends the wait.
		/// </summary>
		private IEnumerator WaitForSetup(System.Action callback)
		{
			while (!GamedataProvider.Initialized)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		#endregion Utilities
	}
}
