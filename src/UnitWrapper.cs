/*
 * Looks up unit models by ID and lists all IDs, caching that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

public class UnitWrapper : BaseGameData<UnitModel, string>
{
	private List<string> _keys = new List<string>();

	public UnitModel GetUnitModelByID(string id)
	{
		foreach (UnitModel item in base.Items)
		{
			if (item.ID == id)
			{
				return item;
			}
		}
		return null;
	}

	public List<string> GetKeys()
	{
		// Filled once from Items, so later changes to Items are not seen; an empty Items rescans
		// on every call.
		if (this._keys == null || this._keys.Count < 1)
		{
			foreach (UnitModel item in base.Items)
			{
				this._keys.Add(item.ID);
			}
		}
		return this._keys;
	}
}
