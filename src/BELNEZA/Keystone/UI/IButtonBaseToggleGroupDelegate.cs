/*
 * Lets a toggle group refuse a selection by index, and hear about it when a selection is made.
 */
using UnityEngine;

namespace BELNEZA.Keystone.UI
{
	public interface IButtonBaseToggleGroupDelegate
	{			
		bool ValidateSelection (int index, ButtonBaseController button);
		void OnButtonSelected (int index, ButtonBaseController button);
	}
}
