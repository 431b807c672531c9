/*
 * A window that lists every guild location from the gamedata; choosing a row reports it to the
 * caller and closes the window. Init stores the callback, copies the locations into a local list,
 * and marks the scroll view dirty so it rebuilds its cells through the delegate methods.
 */
using System;
using System.Collections.Generic;

using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class GuildLocationSelectionController : WindowController , IScrollViewDelegate
	{
		#region Inspector Fields
		[SerializeField] ScrollView _ScrollView = null;
		#endregion

		#region Private Members
		private Action<LocalizationData> _onLocationSelected;
		private List<LocalizationData> _locationsAvailable = new List<LocalizationData>();
		#endregion

		protected override void Awake()
		{
			_ScrollView.Delegate = this;
		}

		#region Public Methods
		public void Init(Action<LocalizationData> onLocationSelected)
		{
			_onLocationSelected = onLocationSelected;
			GetLocationsAvailable();
			_ScrollView.SetDirty();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The callback may be null, in which case a selection only closes the window.
		/// </summary>
		private void SelectLocation(LocalizationData selectedLocation)
		{
			if(_onLocationSelected != null)
			{
				_onLocationSelected(selectedLocation);
			}			
			Close();
		}

		private void GetLocationsAvailable()
		{
			for(int x = 0; x < GamedataProvider.Gamedata.GuildLocations.Items.Count; x++)
			{				
				_locationsAvailable.Add(GamedataProvider.Gamedata.GuildLocations.Items[x]);
			}
		}
		#endregion

		#region IScrollViewDelegate Methods
		int IScrollViewDelegate.CellCount()
		{
			return _locationsAvailable.Count;
		}

		string IScrollViewDelegate.GetCellPath(int index)
		{
			return "Hail/2.0_MainHub/Guilds/GuildLocationCell";
		}

		void IScrollViewDelegate.SetCell(int index, ScrollViewCell cell)
		{
			GuildLocationCell locationCell = cell.GetComponent<GuildLocationCell>();
			if(locationCell != null)
			{
				// Passing SelectLocation as the row callback is what makes a tap both select a
				// location and close the window.
				locationCell.Init(_locationsAvailable[index], SelectLocation);
			}
		}
		#endregion
	}
}
