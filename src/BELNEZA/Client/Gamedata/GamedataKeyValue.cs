/*
 * Key/value rows whose value arrives as a string and is parsed on every GetValue call; any parse
 * failure, including a null value, returns 0.
 */
using System;
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class GamedataKeyValueStringInteger {
		[JsonProperty("k")]
		public string Key;

		[JsonProperty("v")]
		public string _value;

		public int GetValue() {
			try {
				return int.Parse(_value);
			} catch (Exception) {
				return 0;
			}
		}
	}

	public class GamedataKeyValueStringFloat {
		[JsonProperty("k")]
		public string Key;

		[JsonProperty("v")]
		public string _value;

		public float GetValue() {
			try {
				return float.Parse(_value);
			} catch (Exception) {
				return 0f;
			}
		}
	}
}
