/*
 * A reward chest whose model is attached at runtime, dropped in with an intro animation and opened
 * with an effect. UpdateModel supplies the model and its Animator, and Init stores the data,
 * reparents the chest to the stage and preloads the open effect. Intro reveals the hidden renderer
 * and plays the drop, while Open plays the effect and fires the open trigger. Both Intro and Open
 * do nothing once the chest is marked opened.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using BELNEZA.Events;
using static BELNEZA.AssetManager;
using BELNEZA.Keystone;
using System;

public class ClickableRewardChest : RewardChestBase
{
	public GameObject ChestModel;

	private FX _manualOpenFX;

	private const string OPEN_ANIM_TRIGGER = "chest_open";
	private const string INTRO_ANIM_TRIGGER = "chest_intro";

	private SkinnedMeshRenderer r;

	public void UpdateModel(GameObject model)
	{
		if(model == null)
			return;
		
		ChestModel = model;
		ChestModel.transform.SetParent(transform);
		// This sets the world position, not the local one, so the model sits at the world origin
		// until Intro resets it to its parent's origin.
		ChestModel.transform.position = new Vector3(0,0,0);
		ChestModel.transform.localScale = Vector3.one;
		ChestAnimator = model.GetComponent<Animator>();
		// The skinned renderer stays hidden until Intro enables it.
		r = ChestModel.GetComponentInChildren<SkinnedMeshRenderer>();
		if(r != null)
			r.enabled = false;
		
		
	}

	public override void Init(RewardChestData data)
	{
		ChestData = data;
		// The default ID is written before the checks below, so it is kept even when Init returns
		// early.
		if(string.IsNullOrEmpty(ChestData.ChestID))
			ChestData.ChestID = "chest_bronze";

		// If any of these is missing, the chest is left unparented and the effect is not
		// preloaded.
		if(FXManager.Instance == null)
			return;
		if(ChestData.Rewards == null)
			return;
		if(ChestData.Stage == null)
			return;

		transform.SetParent(data.Stage.transform);
		transform.localRotation = Quaternion.Euler(Vector3.zero);

		Preload();
	}

	public override void Preload()
	{
		FXManager.Instance.PreloadFX(ManualOpenChestFX, AssetStorage.TEMPORARY);
	}

	public override void Open(Action<List<IConsumable>> onOpened)
	{
		if(Opened)
			return;

		Opened = true;
		OnOpened = onOpened;
		_manualOpenFX = FXManager.Instance.LoadFX(ManualOpenChestFX, ChestData.Stage, AssetStorage.TEMPORARY, true);
		_manualOpenFX.Play();
		_manualOpenFX.loop = false;
		_manualOpenFX.listener = gameObject;

		ChestAnimator.SetTrigger(OPEN_ANIM_TRIGGER);
	}

	public override void Intro(Action onComplete)
	{
		if(Opened)
			return;

		if(r != null)
			r.enabled = true;

		gameObject.SetActive(true);
		ChestModel.SetActive(true);
		ChestModel.transform.localPosition = Vector3.zero;
		transform.localPosition = Vector3.zero;
		
		AudioManager.Instance.PlayFromAudioBank("battle_chestdrop");
		// The ready message is broadcast before onComplete runs, and both happen only after the
		// intro trigger's coroutine calls back.
		StartCoroutine(ChestAnimator.TriggerWithCallback(INTRO_ANIM_TRIGGER,() =>
		{
			GameEventsManager.Instance.BroadcastMessage("CLICKABLE_CHEST_READY");
			onComplete();
		}));
	}
}
