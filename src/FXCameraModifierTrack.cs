using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
[ExecuteInEditMode]
public class FXCameraModifierTrack : FXTrack
{
	public enum CamCategories
	{
		PVE = 0,
		PVP = 1,
		PVP_OPP = 2,
		NONE
	}

	/// <summary>
	/// Static, so it applies to every camera track at once; NONE falls back to PVP.
	/// </summary>
	public static CamCategories OverrideMode = CamCategories.NONE;

	private SuperCamSequence _currentSequence;
	public SuperCamSequence Sequence
	{ get {return _currentSequence;} }
	
	private SuperCamController _controller;

	/// <summary>
	/// The number of times the player's UI elements have been toggled for this move.
	/// </summary>
	public int UIToggleCount = 0;

	/// <summary>
	/// Plays the sequence for the opponent of the playing entity. If
	/// the playing entity is player 1, the sequence will be played for player 2.
	/// If the playing entity is player 2, the opposite will be true.
	/// </summary>
	public bool PlayForOpponent = false;

	/// <summary>
	/// The sequence for PvP.
	/// </summary>
	public string PVPSequenceID;

	/// <summary>
	/// The sequence for PvE.
	/// </summary>
	public string PVESequenceID;

	/// <summary>
	/// The sequence for PvP from the opponent's perspective.
	/// </summary>
	public string PVPOppSequenceID;

	private List<GameObject> _testPlayerTargets = new List<GameObject>();
	private List<GameObject> _testOpponentTargets = new List<GameObject>();

	/// <summary>
	/// The sequence for PvP.
	/// </summary>
	private GameObject _pvpSeq;
	public GameObject PVPSequence
	{ 
		get {return _pvpSeq;}
		set 
		{
			if( value != null )
			{
				PVPSequenceID = value.name;
			}
			
			_pvpSeq = value;
		}
	}

	/// <summary>
	/// The sequence for PvE.
	/// </summary>
	private GameObject _pveSeq;
	public GameObject PVESequence
	{
		get {return _pveSeq;}
		set
		{
			if( value != null )
			{
				PVESequenceID = value.name;
			}
			
			_pveSeq = value;
		}
	}

	/// <summary>
	/// The sequence for PvP from the opponent's perspective.
	/// </summary>
	private GameObject _pvpOppSeq;
	public GameObject PVPOppSequence
	{
		get {return _pvpOppSeq;}
		set
		{
			if( value != null )
			{
				PVPOppSequenceID = value.name;
			}
			
			_pvpOppSeq = value;
		}
	}

	public override void Initialize()
	{
		base.Initialize();

		_controller = SuperCamUtility.FindCamera();

		// No director? Just bail!
		if( _controller == null )
		{
			return;
		}

		string seqID = GetCurrentSequenceID( GetCurrentCategory() );

		_currentSequence = LoadSequence( seqID );

		// Preview the camera track move immediately
		if( Setup.fromMenu )
		{
			// From the menu the sequence plays right away as a preview, and UpdateTrack then
			// leaves the camera alone.
			if( !string.IsNullOrEmpty( seqID ) && _currentSequence != null )
			{
				SuperCamManager.StopSequence();
				SuperCamManager.PlaySequence( _currentSequence, null );
			}
		}
	}

	public override bool UsesPrefab()
	{
		return false; 
	}

	public override void Reset()
	{
		base.Reset();

		// Clear the UI toggle count
		while( UIToggleCount > 0 )
		{
			UIToggleCount--;
		}

		// Reset the camera to the start
		if( _currentSequence == null || _controller == null )
		{
			return;
		}

		_controller.UpdateCamera( 0.0f, _currentSequence, null, null );
	}

	public override void Stop()
	{
		// Clear the UI toggle count
		while( UIToggleCount > 0 )
		{
			UIToggleCount--;
		}
	}

	public override void UpdateTrack( float time )
	{
		base.UpdateTrack( time );

		// Pre-fx can continue without the camera sequence; however, sanity check anyway
		if( _currentSequence == null || _controller == null )
		{
			return;
		}

		if( Setup.fromMenu )
		{
			return;
		}

		// Stops any running sequence each update, so this track drives the camera by time instead.
		SuperCamManager.StopSequence();

		// A sequence duration of zero makes this divide by zero.
		float normalizedTime = time / _currentSequence.Duration;

		// Update the given sequence for the current playback time
		_controller.UpdateCamera( normalizedTime, _currentSequence, _testPlayerTargets, _testOpponentTargets );
	}

	public SuperCamSequence LoadSequence( string sequenceID )
	{
		SuperCamSequence currentSequence = SuperCamUtility.LoadAndCreateSequence( sequenceID, SuperCamUtility.GetSequenceContainer() );

		// Outside the menu, the battle idle sequence for the category is set as the previous and
		// blend sequence.
		if( !Setup.fromMenu &&
			currentSequence != null )
		{
			// Determine what world to load based on sequence type.
			string battleIdleID = GetCurrentCategory() == CamCategories.PVE ? "s_battle_idle_default" : "s_battle_idle_pvp";

			SuperCamSequence sequence = SuperCamUtility.LoadAndCreateSequence( battleIdleID, SuperCamUtility.GetSequenceContainer() );

			if( sequence != null )
			{
				// Setup blend sequences
				currentSequence.PrevSequence = sequence;
				currentSequence.BlendSequence = sequence;
			}
		}

		return currentSequence;
	}

	public CamCategories GetCurrentCategory()
	{
		if( OverrideMode != CamCategories.NONE )
		{
			return OverrideMode;
		}

		// With no override the category is always PVP; PVE and PVP_OPP come only from
		// OverrideMode.
		return CamCategories.PVP;
	}

	/// <summary>
	/// Gets the current sequence I.
	/// </summary>
	/// <returns>The current sequence I.</returns>
	/// <param name="category">Category.</param>
	public string GetCurrentSequenceID( CamCategories category )
	{
		switch( category )
		{
			case CamCategories.PVP:
				
				if( !string.IsNullOrEmpty( PVPSequenceID ) )
				{
					return PVPSequenceID;
				}
					
				break;

			case CamCategories.PVE:
				if( !string.IsNullOrEmpty( PVESequenceID ) )
				{
					return PVESequenceID;
				}
					
				break;

			case CamCategories.PVP_OPP:
				
				// The opponent view falls back to the PvP sequence when its own is empty or
				// missing.
				if( !string.IsNullOrEmpty( PVPOppSequenceID ) && SuperCamUtility.SequenceExists( PVPOppSequenceID ) )
				{
					return PVPOppSequenceID;
				}
				
				if( !string.IsNullOrEmpty( PVPSequenceID ) )
				{
					return PVPSequenceID;
				}
				
				break;
		}

		// The default ID cycles through categories
		return GetDefaultSequenceID( category );
	}

	public string GetDefaultSequenceID( CamCategories category )
	{
		string suffix = GetCategorySuffix( category );

		string fxName = string.Empty;

		// Builds the default id from the track name. For a Move, "m_fire" with category PVP
		// becomes "s_move_fire_pvp".
		if( parentContainer.GetType() == typeof( Move ) )
		{
			fxName = name.Replace( "m_", "s_move_" );
		}
		else
		{
			fxName = name.Replace( "ec_", "s_ec_" );
		}

		return fxName + suffix;
	}

	public void Render( Action<string,string> onAction )
	{
	}

	/// <summary>
	/// Gets the sequence given the category.
	/// </summary>
	/// <returns>The sequence.</returns>
	/// <param name="category">Category.</param>
	public GameObject GetSequenceFromCat( CamCategories category )
	{
		switch( category )
		{
			case CamCategories.PVE:
				return PVESequence;
			case CamCategories.PVP:
				return PVPSequence;
			case CamCategories.PVP_OPP:
				return PVPOppSequence;
		}

		return null;
	}

	/// <summary>
	/// Sets the sequence from cat.
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="s">S.</param>
	public void SetSequenceFromCat( CamCategories category, GameObject s )
	{
		switch( category )
		{
			case CamCategories.PVE:
				PVESequence = s;
				break;
			case CamCategories.PVP:
				PVPSequence = s;
				break;
			case CamCategories.PVP_OPP:
				PVPOppSequence = s;
				break;
		}
	}

	/// <summary>
	/// Gets the appropriate suffix from the player type given.
	/// </summary>
	/// <returns>The category suffix.</returns>
	/// <param name="category">Player type.</param>
	public static string GetCategorySuffix( CamCategories category )
	{
		switch( category )
		{
			case CamCategories.PVP:
				return "_pvp";

			case CamCategories.PVP_OPP:
				return "_pvpopp";
		}

		// PVE and NONE add no suffix.
		return string.Empty;
	}
}
