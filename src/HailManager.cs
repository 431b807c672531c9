using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections;
using BELNEZA.DebugManger;
using System;
using BELNEZA.Input;
using System.Collections.Generic;
public class HailManager : MonoBehaviour
{
	
	

	/// <summary>
	/// The base does nothing and finishes at once; subclasses can override it to run setup as a
	/// coroutine.
	/// </summary>
	public virtual IEnumerator Init()
	{
		yield break;
	}

}
