/*
 * Runs one move effect against a target entity. Its length comes from targetAnim, and it keeps a
 * list of targets. Hit events go to the listener through SendMessage "OnFXHitEvent", numbered by a
 * counter that Play resets. SetFXState prepares the tracks for each state. HasFinished waits for
 * live particle systems on active particle tracks and for every counted projectile.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class Move : FXBase
{
	/// <summary>
	/// Both FireHitEvent overloads advance this counter, so the two kinds of call share one
	/// numbering sequence.
	/// </summary>
	[NonSerialized] private int currentHitEventIndex;

	public AnimationClip targetAnim;

	[NonSerialized] public List<FXHitData> targetList = new List<FXHitData>();

	[NonSerialized] private FXCustomInfo _customInfo;
	public FXCustomInfo CustomInfo
	{ get{ return _customInfo; } }

	private int _projectilesInFlight;

	public void SetCustomInfo( FXCustomInfo info )
	{
		_customInfo = info;
	}

	// Hit Events
	public void FireHitEvent()
	{
		// The index advances even with no listener and no target, so the nth call always maps to
		// the nth entry in targetList.
		if( listener != null )
		{
			if( currentHitEventIndex < targetList.Count && targetList[ currentHitEventIndex ] != null )
			{
				targetList[ currentHitEventIndex ].hitEventIndex   = currentHitEventIndex;
				listener.SendMessage( "OnFXHitEvent", new FXBase.FXEventPayload( FXBase.FXEventType.HIT, targetList[ currentHitEventIndex ] ), SendMessageOptions.DontRequireReceiver );
			}
		}
		currentHitEventIndex++;
	}

	/// <summary>
	/// Stamps and sends the given hit data whether or not it is in targetList.
	/// </summary>
	public void FireHitEvent( FXHitData hitData, bool secondary = false )
	{
		hitData.hitEventIndex = currentHitEventIndex;
		currentHitEventIndex++;

		if( listener != null )
		{
			listener.SendMessage( "OnFXHitEvent", new FXBase.FXEventPayload( FXBase.FXEventType.HIT, hitData ), SendMessageOptions.DontRequireReceiver );
		}
	}


	public override bool HasFinished()
	{
		bool value = true;

		for( int i = 0; i < fxTrackList.Count; ++i )
		{
			if( !fxTrackList[ i ].IsActive ) 
				continue;
			
			FXParticleTrack pt = ( fxTrackList[ i ] as FXParticleTrack );

			// Skips prefab tracks whose instance was never spawned, so they cannot hold the move
			// open.
			if( fxTrackList[i].UsesPrefab() && fxTrackList[ i ].PrefabInstance == null ) 
				continue;

			if( pt != null )
			{
				ParticleSystem ps = pt.PrefabInstance.GetComponent< ParticleSystem >();
				if( ps != null ) {
					if( ps.particleCount > 0 || ps.IsAlive() )
					{
						value = false;
						break;
					}
				}
			}
		}

		if( _projectilesInFlight > 0 ) {
			value = false;
		}

		return value;
	}

	/// <summary>
	/// Copies the entries into the existing list. A null argument leaves the list empty.
	/// </summary>
	public void SetTargets( List<FXHitData> targets )
	{
		targetList.Clear();
		if( targets != null )
		{
			for( int i = 0; i < targets.Count; ++i )
			{
				targetList.Add( targets[ i ] );
			}
		}
	}

	/// <summary>
	/// If any track is a projectile track and there are no targets, the move does not start. The
	/// hit index is still reset.
	/// </summary>
	public override void Play()
	{
		this.currentHitEventIndex = 0;

		for( int i = 0; i < fxTrackList.Count; ++i )
		{
			if( fxTrackList[ i ].GetType() == typeof(FXProjectileTrack) && targetList.Count == 0 )
			{
				return;
			}
		}

		base.Play();
	}

	IEnumerator PlayDelayed( int delay )
	{ 
		int d = 0;
		while( d < delay ) {
			yield return new WaitForFixedUpdate();
			d++;
		}
		
		Play();
	}
	
	/// <summary>
	/// Turns seconds into a count of fixed-update waits. For example, 0.5 gives 15 and 0.05 gives
	/// 1, because the value is truncated.
	/// </summary>
	public void Play( float delay )
	{ 
		int val = (int)(delay * 30.0f);
		StartCoroutine( PlayDelayed( val ) );
	}

	public override void SetFXState( FXBase.FXState state )
	{
		currentState = state;
		    
		switch( state )
		{
			// Returning to idle takes the length from targetAnim, or 0 if there is none.
			case FXBase.FXState.IDLE:
				CurrentTime = 0f;
				fxLength    = 0f;

				if( targetAnim != null )
				{
					fxLength = targetAnim.length;
				}

				break;

			case FXBase.FXState.WAIT_AFTER_PLAYING:
				//Stop all the track that may be playing somethign before we wait
				for(int i = 0; i < fxTrackList.Count;++i)
				{
					fxTrackList[ i ].Stop();
				}
			    break;

			// Each prefab track's asset is set up again for targetEntity. Its FXTransform is
			// turned on and given the track's own transformInfo object, which is shared rather
			// than copied.
			case FXBase.FXState.PLAYING:
			    CurrentTime = 0f;
				
				// This is a quick and dirty fix for the fact that FXTransforms are not 
				// being initialized correctly as a pre fx effect for multi target 
				// effects. This avoids a TON of fx getting spawned in the wrong location
				for( int i = 0; i < fxTrackList.Count; ++i )
				{
					if( fxTrackList[ i ].UsesPrefab() )
					{
						fxTrackList[ i ].SetupAsset( targetEntity, false );
						if( fxTrackList[ i ].PrefabInstance != null )
						{
							FXTransform transform = fxTrackList[ i ].PrefabInstance.GetComponent<FXTransform>();
							if( transform != null )
							{
								transform.enabled = true;
								transform.transformInfo = fxTrackList[ i ].transformInfo;
							}
						}
					}
				}

				break;
		}
	}

	public override void UpdateState( float dt )
	{
		// The animation is sampled in the editor and during normal play. It is skipped only in
		// play mode when the move was opened from the menu.
		if( !Application.isPlaying || !Setup.fromMenu )
		{
			if( targetAnim != null && targetEntity != null )
			{
				targetAnim.SampleAnimation( targetEntity, CurrentTime );
			}
		}

		if( currentState != FXState.IDLE )
			base.UpdateState( dt );
	}

	public void ProjectileCreated()
	{
		// The count stays between 0 and int.MaxValue, so an extra ProjectileDestroyed call cannot
		// push it below zero.
		_projectilesInFlight = Mathf.Clamp( _projectilesInFlight + 1, 0, int.MaxValue );
	}

	public void ProjectileDestroyed()
	{
		_projectilesInFlight = Mathf.Clamp( _projectilesInFlight - 1, 0, int.MaxValue );
	}
}
