/*
 * Turns tower objects into scoring objectives and reports when a primary objective is completed.
 * Init attaches a HailGameObjective to each tower, resets both scores and subscribes
 * OnObjectiveEvent to GameObjectiveEvent. OnDestroy removes that subscription. Instance is set in
 * Awake, so other code can reach it only after this component has woken.
 */
using System;
using Hail;
using System.Collections.Generic;
using UnityEngine;

public class HailObjectivesManager : MonoBehaviour
{

	public static HailObjectivesManager Instance { get; private set; }

	public List<HailGameObjective> ActiveObjectives { get; private set; }

	public int PlayerScore { get; private set; }
	public int OpponentScore { get; private set; }

	private event Action<HailGame.PlayerTags> _onObjectivesComplete;

	public void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The callback is assigned with =, so each call to Init replaces any earlier subscriber
	/// with the new one.
	/// </summary>
	public void Init(List<GameObject> towerObjs, Action<HailGame.PlayerTags> onObjectivesComplete)
	{
        _onObjectivesComplete = onObjectivesComplete;

        ActiveObjectives = new List<HailGameObjective>();
		PlayerScore = 0;
		OpponentScore = 0;

		for ( int i = 0; i < towerObjs.Count; i++ )
		{
			GameObject towerObj = towerObjs[i];
			if ( towerObj == null ) continue;

			HailGameObjective tgo = towerObj.AddComponent<HailGameObjective>();
			// The list position decides ownership and priority: indexes 0–2 belong to the player
			// and 3 onward to the opponent, and 0 and 3 are primary while 1, 2, 4 and 5 are
			// secondary. A null entry is skipped but still uses up its index.
			HailGame.PlayerTags owner = i < 3 ? HailGame.PlayerTags.PLAYER : HailGame.PlayerTags.OPPONENT;
			HailGameObjective.ObjectivePriority priority = (i % 3) == 0 ? HailGameObjective.ObjectivePriority.PRIMARY : HailGameObjective.ObjectivePriority.SECONDARY;
			tgo.Init(owner, priority);
			ActiveObjectives.Add( tgo );
		}

		Hail.EventManager.Instance.RegisterListener<GameObjectiveEvent>( OnObjectiveEvent );
	}

	public void OnObjectiveEvent( GameObjectiveEvent e )
	{
		if ( e == null || e.Objective == null ) return;

		switch( e.EventType )
		{
			case GameObjectiveEvent.EventTypes.COMPLETE:

				// The point goes to the owner of the objective that completed.
				if ( e.Objective.Owner == HailGame.PlayerTags.PLAYER ) PlayerScore++;
				else OpponentScore++;

				// In sandbox mode scores still change, but the callback is not raised.
				if ( e.Objective.Priority == HailGameObjective.ObjectivePriority.PRIMARY && HailGame.Instance.GameData.SandboxMode == false )
				{
                    if( _onObjectivesComplete != null ) _onObjectivesComplete( e.Objective.Owner );
				}

				break;

			default: break;
		}
	}

	public void OnDestroy()
	{
		Hail.EventManager.Instance.UnRegisterListener<GameObjectiveEvent>( OnObjectiveEvent );
	}
}
