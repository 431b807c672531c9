/*
 * Builds a card instance at a given level from a CardModel, expanding the model's parallel unit
 * lists into one UnitData per summoned unit. It exposes those units' data as a cached list. It
 * implements IConsumable by passing through the model's id, icon and localized text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Simulation;

public class CardData : IConsumable {
	public CardData(CardModel model, int level = 1) {
		// A null model leaves Model and Units null and Level at 0.
		if (model == null) {
			return;
		}

		Model = model;
		Level = level;

		Units = new List <UnitData>();

		for (int i = 0; i < model.Unit.Count; i++) {
			string unit = model.Unit[i];

			int summons = 1;
			int calculatedLevel = Level;

			// Missing SummonCount or LevelOffset entries default to one summon and no offset. For
			// example, Level 3 with Unit [a, b] and SummonCount [2] gives two a units and one b
			// unit, all at level 3.
			if (i < model.SummonCount.Count) {
				summons = model.SummonCount[i];
			}

			if (i < model.LevelOffset.Count) {
				calculatedLevel = Level + model.LevelOffset[i];
			}

			for (int j = 0; j < summons; j++) {
				// The unit model is looked up again for every summon of the same unit id.
				UnitModel unitModel = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(unit);
				Units.Add(new UnitData(unitModel, model.ID, calculatedLevel));
			}
		}
	}

	private List<AgentData> _agentDatas;

	public int Level { get; private set; }

	public CardModel Model { get; private set; }

	public List <UnitData> Units { get; private set; }

	public List<AgentData> GetAgentDatas () {
		// The list is built on the first call only, so later changes to Units are not reflected.
		if (_agentDatas == null) {
			_agentDatas = new List<AgentData>();
			for (int i = 0; i < Units.Count; i++) {
				_agentDatas.Add(Units [i].Data);
			}
		}
		return _agentDatas;
	}

	#region IConsumable

	public string GetID() {
		// Cards are refered by their model ID
		return Model.ID;
	}

	public BELNEZA.Client.Consumables.Types ConsumableType() {
		return BELNEZA.Client.Consumables.Types.Card;
	}

	public string GetIcon() {
		return Model.Icon;
	}

	public int GetQuantity() {
		return 0;
	}

	public string GetLocalizedName() {
		return LocalizationManager.Instance.Localize(Model.LocalizationName);
	}

	public string GetLocalizedDescription() {
		return LocalizationManager.Instance.Localize(Model.LocalizationDescription);
	}

	public int GetSellValue() {
		return 0;
	}
	#endregion
}
