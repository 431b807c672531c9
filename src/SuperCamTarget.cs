#region - - - - - - using - - - - - -


using UnityEngine;

#endregion

/// <summary>
/// SuperCamTarget class 
/// </summary>
public class SuperCamTarget : MonoBehaviour 
{
	/// <summary>
	/// The type of the target.
	/// </summary>
	public SuperCamCommon.PlayerTypes TargetType = SuperCamCommon.PlayerTypes.OPPONENT;

	/// <summary>
	/// The target bone.
	/// </summary>
	GameObject _targetBone = null;

	/// <summary>
	/// Gets the target bone.
	/// </summary>
	/// <value>The target bone.</value>
	public GameObject TargetBone
	{
		// The bone is searched for once and cached; a failed search falls back to the actor's own
		// object and logs an error.
		get
		{
			if(_targetBone == null)
			{
				_targetBone = FindTargetBone();
				
				if(_targetBone == null)
				{
					_targetBone = gameObject;
					Debug.LogError("Could not find target bone reference for: " + gameObject.name + ". Using default gameObject!");
				}
			}
			
			return _targetBone;
		}
	}

	#region - - - - - - Protecteds - - - - - - 
	/// <summary>
	/// Init the specified targetType.
	/// </summary>
	/// <param name="targetType">Target type.</param>
	public void Init(SuperCamCommon.PlayerTypes targetType)
	{
		TargetType = targetType;
		// Searches afresh each call, so a null result here is replaced by the fallback on the next
		// read.
		_targetBone = FindTargetBone();
	}
	/// <summary>
	/// Finds the target bone.
	/// </summary>
	/// <returns>The target bone.</returns>
	GameObject FindTargetBone()
	{
		return BELNEZA.Keystone.Utils.FindGameObject("target", gameObject, false, false);
	}
	#endregion
}
