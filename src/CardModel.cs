/*
 * JSON-mapped card definition covering identity, cost, rarity, availability, unit spawn lists,
 * timing and bot AI hints. Two computed, non-serialized properties interpret raw values:
 * RarityType casts the Rarity int to the enum, and AvailableDateType maps AvailableDate codes to
 * AvailableType. It implements IConsumable directly and reports zero quantity and sell value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

public class CardModel : IConsumable {
	/// <summary>
	/// The values mirror the AvailableDate codes: -2 and -1 are special states, 0 means available
	/// now, and any positive value is read as a release date.
	/// </summary>
	public enum AvailableType {
		Hidden = -2,
		Unreleased = -1,
		Available = 0,
		ReleaseDate = 1
	}

	[JsonProperty("id")]
	public string ID;
	[JsonProperty("i")]
	public string Icon;

	[JsonProperty("ln")]
	public string LocalizationName { get; set; }
	[JsonProperty("ld")]
	public string LocalizationDescription { get; set; }
	[JsonProperty("d")]
	public int AvailableDate { get; set; }
	[JsonProperty("t")]
	public GameplayCommon.CardTypes CardType { get; set; }
	[JsonProperty("fs")]
	public bool FreeSpawn { get; set; }
	[JsonProperty("rarity")]
	public int Rarity { get; set; }
	[JsonProperty("c")]
	public int Cost { get; set; }
	[JsonProperty("ss")]
	public List<string> StatsToShow { get; set; }
	[JsonProperty("ssp")]
	public List<string> StatsToShowPreview { get; set; }
	[JsonProperty("sspu")]
	public List<string> StatsToShowPopup { get; set; }
	[JsonProperty("ssfte")]
	public List<string> StatsToShowFTE { get; set; }
	/// <summary>
	/// Unit, SummonCount and LevelOffset are parallel by index, and CardData treats the latter two
	/// as optional per unit.
	/// </summary>
	[JsonProperty("un")]
	public List<string> Unit { get; set; }
	[JsonProperty("ct")]
	public List<int> SummonCount { get; set; }
	[JsonProperty("of")]
	public List<int> LevelOffset { get; set; }
	[JsonProperty("lo")]
	public string Layout { get; set; }
	[JsonProperty("st")]
	public int SpawnInterval { get; set; }
	[JsonProperty("at")]
	public int ActInterval { get; set; }
	[JsonProperty("cd")]
	public int Cooldown { get; set; }
	[JsonProperty("sa")]
	public string SpawnAt { get; set; }
	[JsonProperty("u")]
	public int ArenaUnlock { get; set; }

	[JsonProperty("grow")]
	public string GrowthFormula { get; set; }

	[JsonProperty("airoles")]
	public List<GameplayCommon.BotAIRoles> AIRoles;

	[JsonProperty("aiact")]
	public List<GameplayCommon.BotAIActions> AIActions;

	[JsonIgnore]
	public GameplayCommon.RarityTypes RarityType {
		// There is no range check, so a Rarity outside the enum still casts, to an unnamed value.
		get {
			return (GameplayCommon.RarityTypes)Rarity;
		}
	}

	[JsonIgnore]
	public AvailableType AvailableDateType {
		get {
			return GetAvailableType();
		}
	}

	/// <summary>
	/// Checks run in order. A negative value other than -1 or -2, such as -5, reaches the final
	/// return and counts as Available.
	/// </summary>
	private AvailableType GetAvailableType() {
		if (AvailableDate == -2) {
			return AvailableType.Hidden;
		}

		if (AvailableDate == -1) {
			return AvailableType.Unreleased;
		}

		if (AvailableDate == 0) {
			return AvailableType.Available;
		}

		if (AvailableDate > 0) {
			return AvailableType.ReleaseDate;
		}

		// shouldn't happen
		return AvailableType.Available;
	}

	#region IConsumable implementation
	public string GetID() {
		return this.ID;
	}

	public BELNEZA.Client.Consumables.Types ConsumableType() {
		return BELNEZA.Client.Consumables.Types.Card;
	}

	public string GetIcon() {
		return this.Icon;
	}

	/// <summary>
	/// Card definitions report no quantity.
	/// </summary>
	public int GetQuantity() {
		return 0;
	}

	public string GetLocalizedName() {
		return LocalizationManager.Instance.Localize(this.LocalizationName);
	}

	public string GetLocalizedDescription() {
		return LocalizationManager.Instance.Localize(this.LocalizationDescription);
	}

	public int GetSellValue() {
		//No cards can be sold at the moment
		return 0;
	}
	#endregion
}
