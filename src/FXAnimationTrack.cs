/*
 * Prepares an effect instance that carries an Animation component. Initialize sets that Animation
 * to wait for an explicit play, to run its clip once and to keep animating off-screen, and it
 * moves the non-particle renderers to the "Character" layer. In play mode with destroyOnAnimFinish
 * set, it passes the clip length and a callback that stops and destroys the instance to a delay
 * helper. Reset stops the track and clears isAnimPlaying.
 */
using UnityEngine;
using System;

/// <summary>
/// Animation Track handles playing animations on the targeted GameObject.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class FXAnimationTrack : FXTrack
{
	public bool isAnimPlaying = false;

	public bool destroyOnAnimFinish;

	private Animation _anim;

	public override void Initialize()
	{
		base.Initialize();

		if( PrefabInstance )
		{
			_anim = PrefabInstance.GetComponent<Animation>();
			_anim.playAutomatically = false;
			_anim.clip.wrapMode = WrapMode.Clamp;
			_anim.cullingType = AnimationCullingType.AlwaysAnimate;
			Renderer[] renderers = PrefabInstance.GetComponentsInChildren<Renderer> ( true );
			for( int i = 0; i < renderers.Length; ++i )
			{
				// Renderers on particle objects keep their own layer.
				if (renderers [i].gameObject.GetComponent<ParticleSystem> ()) {
					continue;
				}
				if (renderers [i].GetType () == typeof(ParticleRenderer)) {
					continue;
				}
				renderers [i].gameObject.layer = LayerMask.NameToLayer ("Character");
			}
		}
		if( destroyOnAnimFinish && _anim != null && Application.isPlaying && _anim.clip != null )
			OZ.GameplayUtility.Delay( this, _anim.clip.length, () => 
			{
				StopAndCleanUpAnimation();
			} );
	}

	public override void Reset()
	{
		base.Reset();
		Stop();
		isAnimPlaying = false;
	}

	public bool IsPlaying()
	{
		return isAnimPlaying;
	}

	private void StopAndCleanUpAnimation()
	{
		isAnimPlaying = false;

		if( PrefabInstance )
		{
			if( _anim != null )
				_anim.Stop();

			if( Application.isPlaying )
				GameObject.Destroy( PrefabInstance );
		}
	}

	override public void Stop( )
	{
		base.Stop ();
	}
}
