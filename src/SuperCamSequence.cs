#region - - - - - - using - - - - - -

using System;

using UnityEngine;

#endregion

/// <summary>
/// SuperCamSequence class 
/// </summary>
[Serializable]
public class SuperCamSequence : MonoBehaviour 
{
	//easy iterators
	/// <summary>
	/// The MOV e_ ID.
	/// </summary>
	public const string MOVE_ID					= "Move";
	/// <summary>
	/// The INTERES t_ ID.
	/// </summary>
	public const string INTEREST_ID				= "Interest";
	/// <summary>
	/// The FO v_ ID.
	/// </summary>
	public const string FOV_ID					= "FOV";
	/// <summary>
	/// The RO l_ ID.
	/// </summary>
	public const string ROLL_ID					= "Roll";

	/// <summary>
	/// The MOV e_ BLEN d_ ID.
	/// </summary>
	public const string MOVE_BLEND_ID			= "Move_Blend";
	/// <summary>
	/// The INTERES t_ BLEN d_ ID.
	/// </summary>
	public const string INTEREST_BLEND_ID		= "Interest_Blend";
	/// <summary>
	/// The FO v_ BLEN d_ ID.
	/// </summary>
	public const string FOV_BLEND_ID			= "FOV_Blend";
	/// <summary>
	/// The RO l_ BLEN d_ ID.
	/// </summary>
	public const string ROLL_BLEND_ID			= "Roll_Blend";
	
	/// <summary>
	/// The STAR t_ MOV e_ BLEN d_ ID.
	/// </summary>
	public const string START_MOVE_BLEND_ID				= "Start_Move_Blend";
	/// <summary>
	/// The STAR t_ INTERES t_ BLEN d_ ID.
	/// </summary>
	public const string START_INTEREST_BLEND_ID	= "Start_Interest_Blend";
	/// <summary>
	/// The STAR t_ FO v_ BLEN d_ ID.
	/// </summary>
	public const string START_FOV_BLEND_ID		= "Start_FOV_Blend";
	/// <summary>
	/// The STAR t_ RO l_ BLEN d_ ID.
	/// </summary>
	public const string START_ROLL_BLEND_ID		= "Start_Roll_Blend";
	
	/// <summary>
	/// The PLAYE r_ INTERES t_ BLEN d_ ID.
	/// </summary>
	public const string PLAYER_INTEREST_BLEND_ID			= "Player_Blend";
	/// <summary>
	/// The OPPONEN t_ INTERES t_ BLEN d_ ID.
	/// </summary>
	public const string OPPONENT_INTEREST_BLEND_ID		= "Opponent_Blend";
	
	/// <summary>
	/// The PLAYE r_ MOV e_ BLEN d_ ID.
	/// </summary>
	public const string PLAYER_MOVE_BLEND_ID			= "Player_Move_Blend";
	/// <summary>
	/// The OPPONEN t_ MOV e_ BLEN d_ ID.
	/// </summary>
	public const string OPPONENT_MOVE_BLEND_ID			= "Opponent_Move_Blend";
	
	/// <summary>
	/// The ADD_MOVE_ID.
	/// </summary>
	public const string ADD_MOVE_ID					= "Add_Move";
	/// <summary>
	/// The ADD_INTEREST_ID.
	/// </summary>
	public const string ADD_INTEREST_ID				= "Add_Interest";
	
	/// <summary>
	/// The duration.
	/// </summary>
	[SerializeField]
	private float _duration = 1;
	/// <summary>
	/// Whether this sequence loops
	/// </summary>
	[SerializeField]
	private bool _looping;
	/// <summary>
	/// The curve groups.
	/// </summary>
	[SerializeField]
	private CurveGroup[] _curveGroups;
	/// <summary>
	/// The blend when interrupted.
	/// </summary>
	[SerializeField]
	private bool _blendWhenInterrupted = true;

	/// <summary>
	/// The hold on finish.
	/// </summary>
	[SerializeField]
	private bool _holdOnFinish;
	
	/// <summary>
	/// The override interrupt blend.
	/// </summary>
	[SerializeField]
	private bool _overrideInterruptBlend;
	/// <summary>
	/// The previous sequence.
	/// </summary>
	public SuperCamSequence PrevSequence;
	/// <summary>
	/// The blend sequence.
	/// </summary>
	public SuperCamSequence BlendSequence;
	/// <summary>
	/// Gets the duration.
	/// </summary>
	/// <value>The duration.</value>
	public float Duration{get{return _duration;}}
	/// <summary>
	/// Gets whether this sequence loops
	/// </summary>
	/// <value><c>true</c> if looping; otherwise, <c>false</c>.</value>
	public bool Looping{get{return _looping;}}
	/// <summary>
	/// Gets a value indicating whether this <see cref="SuperCamSequence"/> blend when interrupted.
	/// </summary>
	/// <value><c>true</c> if blend when interrupted; otherwise, <c>false</c>.</value>
	public bool BlendWhenInterrupted{get{return _blendWhenInterrupted;}}
	/// <summary>
	/// Gets a value indicating whether this <see cref="SuperCamSequence"/> override interrupt blend.
	/// </summary>
	/// <value><c>true</c> if override interrupt blend; otherwise, <c>false</c>.</value>
	public bool OverrideInterruptBlend{get{return _overrideInterruptBlend;}}
	/// <summary>
	/// Gets the curve groups.
	/// </summary>
	/// <value>The curve groups.</value>
	public CurveGroup[] CurveGroups{get{return _curveGroups;}}
	/// <summary>
	/// Gets the move group.
	/// </summary>
	/// <value>The move group.</value>
	public CurveGroup MoveGroup{ get {return LookUp(MOVE_ID);} }
	/// <summary>
	/// Gets the look group.
	/// </summary>
	/// <value>The look group.</value>
	public CurveGroup LookGroup{ get {return LookUp(INTEREST_ID);} }
	/// <summary>
	/// Gets the roll group.
	/// </summary>
	/// <value>The roll group.</value>
	public CurveGroup RollGroup{ get {return LookUp(ROLL_ID, 1);} }
	/// <summary>
	/// Gets the FO v_ group.
	/// </summary>
	/// <value>The FO v_ group.</value>
	public CurveGroup FOVGroup{ get {return LookUp(FOV_ID, 1);} }
	/// <summary>
	/// Gets the move blend group.
	/// </summary>
	/// <value>The move blend group.</value>
	public CurveGroup MoveBlendGroup{ get {return LookUp(MOVE_BLEND_ID);} }
	/// <summary>
	/// Gets the look blend group.
	/// </summary>
	/// <value>The look blend group.</value>
	public CurveGroup LookBlendGroup{ get {return LookUp(INTEREST_BLEND_ID);} }
	/// <summary>
	/// Gets the roll blend group.
	/// </summary>
	/// <value>The roll blend group.</value>
	public CurveGroup RollBlendGroup{ get {return LookUp(ROLL_BLEND_ID, 1);} }
	/// <summary>
	/// Gets the FO v_ blend group.
	/// </summary>
	/// <value>The FO v_ blend group.</value>
	public CurveGroup FOVBlendGroup{ get {return LookUp(FOV_BLEND_ID, 1);} }

	/// <summary>
	/// Gets the start move blend group.
	/// </summary>
	/// <value>The start move blend group.</value>
	public CurveGroup StartMoveBlendGroup{ get {return LookUp(START_MOVE_BLEND_ID);} }
	/// <summary>
	/// Gets the start look blend group.
	/// </summary>
	/// <value>The start look blend group.</value>
	public CurveGroup StartLookBlendGroup{ get {return LookUp(START_INTEREST_BLEND_ID);} }
	/// <summary>
	/// Gets the start roll blend group.
	/// </summary>
	/// <value>The start roll blend group.</value>
	public CurveGroup StartRollBlendGroup{ get {return LookUp(START_ROLL_BLEND_ID, 1);} }
	/// <summary>
	/// Gets the start FO v_ blend group.
	/// </summary>
	/// <value>The start FO v_ blend group.</value>
	public CurveGroup StartFOVBlendGroup{ get {return LookUp(START_FOV_BLEND_ID, 1);} }

	/// <summary>
	/// Gets the player interest blend group.
	/// </summary>
	/// <value>The player interest blend group.</value>
	public CurveGroup PlayerInterestBlendGroup{ get {return LookUp(PLAYER_INTEREST_BLEND_ID);} }
	/// <summary>
	/// Gets the opponent interest blend group.
	/// </summary>
	/// <value>The opponent interest blend group.</value>
	public CurveGroup OpponentInterestBlendGroup{ get {return LookUp(OPPONENT_INTEREST_BLEND_ID);} }

	/// <summary>
	/// Gets the player move blend group.
	/// </summary>
	/// <value>The player move blend group.</value>
	public CurveGroup PlayerMoveBlendGroup{ get {return LookUp(PLAYER_MOVE_BLEND_ID);} }
	/// <summary>
	/// Gets the opponent move blend group.
	/// </summary>
	/// <value>The opponent move blend group.</value>
	public CurveGroup OpponentMoveBlendGroup{ get {return LookUp(OPPONENT_MOVE_BLEND_ID);} }

	/// <summary>
	/// Gets the add move group.
	/// </summary>
	/// <value>The add move group.</value>
	public CurveGroup AddMoveGroup{ get {return LookUp(ADD_MOVE_ID);} }
	/// <summary>
	/// Gets the add interest group.
	/// </summary>
	/// <value>The add interest group.</value>
	public CurveGroup AddInterestGroup{ get {return LookUp(ADD_INTEREST_ID);} }
	/// <summary>
	/// Gets whether this sequence stays on the end curve if it's not set to loop
	/// </summary>
	/// <value><c>true</c> if hold on finish; otherwise, <c>false</c>.</value>
	public bool HoldOnFinish
	{
		get{return _holdOnFinish;}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		// Runs on every instantiated sequence, so all named groups exist before the manager reads
		// them.
		ValidateCurveGroups();
	}
	/// <summary>
	/// Validates the curve groups.
	/// </summary>
	public void ValidateCurveGroups()
	{
		// A sequence saved with no groups gets an empty array, then gets every default group
		// below.
		if(_curveGroups == null)
		{
			_curveGroups = new CurveGroup[0];
		}
		else
		{
			CurveGroup[] newCurveGroups = new CurveGroup[0];
			
			for (int i = 0; i < _curveGroups.Length; i++) 
			{
				CurveGroup cg = _curveGroups[i];

				if(cg == null) {continue;}
				// Groups with an unknown name or the wrong curve count are dropped; a group with
				// null Splines throws here.
				if(!ValidateGroup(cg.Name, cg.Splines.Length)) {continue;}

				int nl = newCurveGroups.Length;
				// Grown one slot at a time; the group count stays small, about eighteen.
				System.Array.Resize(ref newCurveGroups, nl+1);
				newCurveGroups[nl] = cg;	
			}
			
			_curveGroups = newCurveGroups;
		}

		// Each lookup adds a default group when one is missing, so after this every group property
		// returns non-null.
		LookUp(MOVE_ID);
		LookUp(INTEREST_ID);
		LookUp(ROLL_ID, 1);
		LookUp(FOV_ID, 1);
		
		LookUp(MOVE_BLEND_ID);
		LookUp(INTEREST_BLEND_ID);
		LookUp(ROLL_BLEND_ID, 1);
		LookUp(FOV_BLEND_ID, 1);
		
		LookUp(START_MOVE_BLEND_ID);
		LookUp(START_INTEREST_BLEND_ID);
		LookUp(START_ROLL_BLEND_ID, 1);
		LookUp(START_FOV_BLEND_ID, 1);
		
		LookUp(PLAYER_INTEREST_BLEND_ID);
		LookUp(OPPONENT_INTEREST_BLEND_ID);
		
		LookUp(PLAYER_MOVE_BLEND_ID);
		LookUp(OPPONENT_MOVE_BLEND_ID);
		
		LookUp(ADD_MOVE_ID);
		LookUp(ADD_INTEREST_ID);
	}
	/// <summary>
	/// Validates the group.
	/// </summary>
	/// <returns><c>true</c>, if group was validated, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="count">Count.</param>
	private bool ValidateGroup(string id, int count)
	{
		// Position-like groups carry three curves and scalar groups one; any other count is
		// rejected.
		if(		id == MOVE_ID && 			count == 3) {return true;}
		if(		id == INTEREST_ID && 	count == 3) {return true;}
		if(		id == ROLL_ID && 			count == 1) {return true;}
		if(		id == FOV_ID && 			count == 1) {return true;}
		
		if(		id == MOVE_BLEND_ID && 		count == 3) {return true;}
		if(		id == INTEREST_BLEND_ID && 	count == 3) {return true;}
		if(		id == ROLL_BLEND_ID && 		count == 1) {return true;}
		if(		id == FOV_BLEND_ID && 		count == 1) {return true;}
		
		if(		id == START_MOVE_BLEND_ID && 		count == 3) {return true;}
		if(		id == START_INTEREST_BLEND_ID && 	count == 3) {return true;}
		if(		id == START_ROLL_BLEND_ID && 		count == 1) {return true;}
		if(		id == START_FOV_BLEND_ID && 		count == 1) {return true;}
		
		if(		id == PLAYER_INTEREST_BLEND_ID && 	count == 3) {return true;}
		if(		id == OPPONENT_INTEREST_BLEND_ID && count == 3) {return true;}
		
		if(		id == PLAYER_MOVE_BLEND_ID && 		count == 3) {return true;}
		if(		id == OPPONENT_MOVE_BLEND_ID && 	count == 3) {return true;}
		
		if(		id == ADD_MOVE_ID && 			count == 3) {return true;}
		if(		id == ADD_INTEREST_ID && 	count == 3) {return true;}
		
		return false;
	}
	/// <summary>
	/// Looks up.
	/// </summary>
	/// <returns>The up.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="groupSize">Group size.</param>
	CurveGroup LookUp(string id, int groupSize = 3)
	{
		// A duplicate name resolves to its first match; later copies are kept but never read.
		CurveGroup curveGroup = GetById(id);
		if(curveGroup == null)
		{
			// Missing groups are created and stored on first read, so reading a property can grow
			// the array.
			int nl = _curveGroups.Length;
			System.Array.Resize(ref _curveGroups, nl+1);
			CurveGroup cg = new CurveGroup(id, groupSize);
			_curveGroups[nl] = cg;
			return cg;
		}
		return curveGroup;
	}
	/// <summary>
	/// Gets the by identifier.
	/// </summary>
	/// <returns>The by identifier.</returns>
	/// <param name="id">Identifier.</param>
	private CurveGroup GetById(string id)
	{
		for (int i = 0 ; i < _curveGroups.Length ; i++) 
		{
			CurveGroup curveGroup = _curveGroups[i];
			// Assumes no null entries, which ValidateCurveGroups has removed.
			if(curveGroup.Name == id){return curveGroup;}
		}
		return null;
	}
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// Replaces every group, discarding existing curves; the order here differs from
		// ValidateCurveGroups but lookups go by name.
		_curveGroups = new CurveGroup[]
		{
			new CurveGroup(MOVE_ID),
			new CurveGroup(INTEREST_ID),
			new CurveGroup(ROLL_ID, 1),
			new CurveGroup(FOV_ID, 1),
			
			new CurveGroup(MOVE_BLEND_ID),
			new CurveGroup(INTEREST_BLEND_ID),
			new CurveGroup(ROLL_BLEND_ID, 1),
			new CurveGroup(FOV_BLEND_ID, 1),
			
			new CurveGroup(PLAYER_INTEREST_BLEND_ID),
			new CurveGroup(OPPONENT_INTEREST_BLEND_ID),
			
			new CurveGroup(PLAYER_MOVE_BLEND_ID),
			new CurveGroup(OPPONENT_MOVE_BLEND_ID),
			
			new CurveGroup(START_MOVE_BLEND_ID),
			new CurveGroup(START_INTEREST_BLEND_ID),
			new CurveGroup(START_ROLL_BLEND_ID, 1),
			new CurveGroup(START_FOV_BLEND_ID, 1),
			
			new CurveGroup(ADD_MOVE_ID),
			new CurveGroup(ADD_INTEREST_ID)
		};
	}
	
	/// <summary>
	/// Sets whether this sequence stays on the end curve if it's not set to loop
	/// </summary>
	/// <param name="holdOnFinish">If set to <c>true</c> hold on finish.</param>
	public void SetHoldOnFinish(bool holdOnFinish)
	{
		_holdOnFinish = holdOnFinish;
	}
	/// <summary>
	/// Sets the blend when interrupted.
	/// </summary>
	/// <param name="blendWhenInterrupted">If set to <c>true</c> blend when interrupted.</param>
	public void SetBlendWhenInterrupted(bool blendWhenInterrupted)
	{
		_blendWhenInterrupted = blendWhenInterrupted;
	}
	/// <summary>
	/// Sets the override interrupt blend.
	/// </summary>
	/// <param name="overrideInterruptBlend">If set to <c>true</c> override interrupt blend.</param>
	public void SetOverrideInterruptBlend(bool overrideInterruptBlend)
	{
		_overrideInterruptBlend = overrideInterruptBlend;
	}
	/// <summary>
	/// Sets the duration.
	/// </summary>
	/// <param name="d">D.</param>
	public void SetDuration(float d)
	{
		// Floored at 0.01 so the manager's time-over-duration divide never sees zero; e.g. 0
		// becomes 0.01.
		_duration = Mathf.Clamp(d, .01f, float.MaxValue);
	}
	/// <summary>
	/// Sets whether this sequence loops
	/// </summary>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	public void SetLooping(bool loop)
	{
		_looping = loop;
	}
	/// <summary>
	/// Gets the name of the friendly.
	/// </summary>
	/// <returns>The friendly name.</returns>
	/// <param name="id">Identifier.</param>
	public string GetFriendlyName(string id)
	{
		switch (id) 
		{
			case MOVE_ID: 				return "Camera";
			case INTEREST_ID: 	return INTEREST_ID;
			
			case FOV_ID: 						return FOV_ID;
			case ROLL_ID: 					return ROLL_ID;
			
			case MOVE_BLEND_ID:			return "Camera To Sequence Out";
			case INTEREST_BLEND_ID:	return "Interest To Sequence Out";
			
			case FOV_BLEND_ID: 			return "FOV To Sequence Out";
			case ROLL_BLEND_ID: 		return "Roll To Sequence Out";
			
			case START_MOVE_BLEND_ID:				return "Camera From Start";
			case START_INTEREST_BLEND_ID:		return "Interest From Start";
			
			case START_FOV_BLEND_ID: 				return "FOV From Start";
			case START_ROLL_BLEND_ID: 			return "Roll From Start";
			
			case PLAYER_INTEREST_BLEND_ID:		return "Interest To Player Blend";
			case OPPONENT_INTEREST_BLEND_ID:	return "Interest To Target Blend";
			
			case PLAYER_MOVE_BLEND_ID:			return "Camera To Player Blend";
			case OPPONENT_MOVE_BLEND_ID:		return "Camera To Target Blend";
			
			case ADD_MOVE_ID: 	return "Camera Add";
			case ADD_INTEREST_ID: 	return "Interest Add";
			
			// Unknown ids return a marked label instead of throwing.
			default: return "ERR - NO FID: " + id;
		}
	}
}
