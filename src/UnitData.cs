/*
 * Pairs a unit model and card with a level and builds the agent from the model's stats JSON.
 */
using BELNEZA.Simulation;
using UnityEngine;

public class UnitData
{
	public string CardID
	{
		get;
		private set;
	}

	public int Level
	{
		get;
		private set;
	}

	public UnitModel Model
	{
		get;
		private set;
	}

	public AgentData Data
	{
		get;
		private set;
	}

	public UnitData(UnitModel model, string cardId, int level = 1)
	{
		CardID = cardId;
		Model = model;
		Level = level;
		// An empty StatsJSON is only logged; CreateAgent still runs with it.
		if (string.IsNullOrEmpty(model.StatsJSON))
		{
			Debug.LogError(model.ID + " has invalid stats json");
		}
		Data = AgentData.CreateAgent(cardId, Level, model.StatsJSON);
	}

	/// <summary>
	/// Assigns the other instance's members directly, without calling CreateAgent again.
	/// </summary>
	public UnitData(UnitData data)
	{
		CardID = data.CardID;
		Level = data.Level;
		Model = data.Model;
		Data = data.Data;
	}
}
