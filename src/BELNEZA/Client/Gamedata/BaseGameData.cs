/*
 * Holds a deserialized table whose "pk" value gives the JSON property name of each row's key
 * field, and looks rows up by that key. FindByPK reflects over T for the field carrying that JSON
 * name and builds a dictionary once, on its first call, so later changes to Items never reach it.
 * FindMultipleByPK instead scans every row on each call, so it returns all rows that share a key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class BaseGameData<T, E> {
		[JsonProperty("pk")]
		public string PK;

		[JsonProperty("items")]
		public List<T> Items;

		private Dictionary<E, T> _index;

		public BaseGameData() {}

		/// <summary>
		/// Returns default(T), which is null for class rows, when the key is absent or when PK
		/// matches no field and the index was left empty.
		/// </summary>
		public T FindByPK(E id) {
			if (_index == null) {
				CreateIndex();
			}
			if (!_index.ContainsKey(id)) {
				return default(T);
			}
			return _index[id];
		}

		public List<T> FindMultipleByPK(E id) {
			List<T> list = new List<T>();
			if (id == null) {
				return list;
			}
			for (int i = 0; i < Items.Count; i++) {
				T item = Items[i];
				if (id.Equals(GetPKValue(item))) {
					list.Add(item);
				}
			}
			return list;
		}

		private void CreateIndex() {
			_index = new Dictionary<E, T>();
			string fieldName = GetFieldNameByPK();
			if (fieldName == null) {
				return;
			}
			for (int i = 0; i < Items.Count; i++) {
				T item = Items[i];
				// Dictionary.Add throws on a repeated key, so building the index fails if two rows
				// share a key value.
				_index.Add(GetPKValue(item), item);
			}
		}

		private string GetFieldNameByPK() {
			Type type = typeof(T);
			string fieldName = GetFieldNameByJsonAttribute(type, PK);
			return fieldName;
		}

		private E GetPKValue(T item) {
			FieldInfo field = item.GetType().GetField(GetFieldNameByPK());
			E value = (E)field.GetValue(item);
			return value;
		}

		private static string GetFieldNameByJsonAttribute(Type type, string jsonAttribute) {
			FieldInfo[] fields = type.GetFields();
			for (int i = 0; i < fields.Length; i++) {
				JsonPropertyAttribute[] attributes = (JsonPropertyAttribute[])fields[i].GetCustomAttributes(typeof(JsonPropertyAttribute), false);
				if (attributes.Length == 0) {
					continue;
				}
				for (int j = 0; j < attributes.Length; j++) {
					if (attributes[j].PropertyName == jsonAttribute) {
						return fields[i].Name;
					}
				}
			}
			return null;
		}
	}
}
