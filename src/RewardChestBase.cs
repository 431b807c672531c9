/*
 * Base class for reward chests. It holds the chest data, the animator, the effect names, and the
 * opened flag and callback that subclasses set in Open. Two message handlers react to effect
 * events: OnChestOpened passes the chest's rewards to the stored callback, and OnChestFall starts
 * Intro with an empty completion callback.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using System;

public abstract class RewardChestBase : MonoBehaviour, ISuperCamListener
{
	public class RewardChestData
	{
		public string ChestID;
		public GameObject Stage;
		/// <summary>
		/// This starts as an empty list rather than null.
		/// </summary>
		public List<IConsumable> Rewards = new List<IConsumable>();
	}

	public Animator ChestAnimator;
	public string AutoChestFX = "ec_chest_reveal_map_default";
	public string ManualOpenChestFX = "ec_chest_reveal_game_default";
	public string ManualIdleChestFX = string.Empty;

	protected RewardChestData ChestData{get;set;}
	protected Action<List<IConsumable>> OnOpened
	{
		get{return _onOpened;}
		set{_onOpened = value;}
	}

	protected bool Opened
	{
		get
		{
			return _opened;
		}
		set
		{
			_opened = value;
		}
	}

	public abstract void Init(RewardChestData data);
	public abstract void Preload();
	public abstract void Open(Action<List<IConsumable>> onOpened);
	public abstract void Intro(Action onComplete);

	private bool _opened;
	private Action<List<IConsumable>> _onOpened;

	public void OnSuperCamEvent(SuperCamEventArgs args)
	{
		if(args == null)
			return;

	}

	public void CleanUp()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// The callback is null until Open stores one, so it is checked before being invoked.
	/// </summary>
	public void OnChestOpened()
	{
		if(OnOpened != null)
			OnOpened(ChestData.Rewards);
		
	}

	public void OnChestFall()
	{
		Intro(()=>{});
	}
}
