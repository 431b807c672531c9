/*
 * Base component whose Init coroutine ends at once; subclasses may override it.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections;
using System;
using System.Collections.Generic;
public class HailManager : MonoBehaviour
{
	
	

	public virtual IEnumerator Init()
	{
		yield break;
	}

}
