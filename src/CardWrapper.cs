/*
 * Card definitions table with lazily cached id lists and linear lookups. Both caches are filled
 * from Items on the first call, skipping duplicate ids. The same list instance is returned each
 * time, so callers share it and any change they make alters the cache.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;

public class CardWrapper : BaseGameData<CardModel, string> {
	private List<string> _keys = new List<string>();
	private List<string> _availableKeys = new List<string>();

	public List<string> GetKeys() {
		// An empty cache is rebuilt on each call, so with no Items the scan repeats every time.
		if (_keys.Count < 1) {
			foreach (CardModel model in Items) {
				if (_keys.Contains(model.ID)) {
					continue;
				}

				_keys.Add(model.ID);
			}
		}

		return _keys;
	}

	public List<string> GetAvailableKeys() {
		if (_availableKeys.Count < 1) {
			foreach (CardModel model in Items) {
				if (_availableKeys.Contains(model.ID)) {
					continue;
				}

				// allow only cards that are available right away
				if (model.AvailableDate == 0) {
					_availableKeys.Add(model.ID);
				}
			}
		}

		return _availableKeys;
	}

	public List<CardModel> GetCardsByType(GameplayCommon.CardTypes type) {
		List<CardModel> list = new List<CardModel>();

		for (int i = 0; i < Items.Count; i++) {
			if (Items[i].CardType == type) {
				list.Add(Items[i]);
			}
		}

		return list;
	}

	public CardModel GetCardModelByID(string id) {
		// The first matching model wins, and null is returned when no model has the id.
		foreach (CardModel model in Items) {
			if (model.ID == id) {
				return model;
			}
		}
		return null;
	}
}
