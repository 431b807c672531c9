/*
 * Two LateUpdate helpers that position objects after the frame's Update calls have run.
 * TargetOverride follows a target's position plus localOffset and copies its rotation; with no
 * target, it sets its own local position to localOffset. TargetPlacement finds a child named
 * "target" in Awake and pins that child's local position to storedPosition every frame.
 */
using System;
using BELNEZA.Keystone;
using UnityEngine;

[Serializable]
public class TargetOverride : MonoBehaviour
{
	public Vector3 localOffset;
	public GameObject target;
	private Vector3 pos_offset = Vector3.zero;

	public void LateUpdate()
	{
		// Unity's bool conversion also treats a destroyed target as missing, so this falls through
		// to the else branch.
		if (target)
		{
			// localOffset is added along world axes, so it is not rotated by the target's
			// rotation.
			base.gameObject.transform.position = target.transform.position + localOffset;
			base.gameObject.transform.rotation = target.transform.rotation;
		}
		else
		{
			base.gameObject.transform.localPosition = localOffset;
		}
	}
}

public class TargetPlacement : MonoBehaviour
{
	public UnityEngine.GameObject target;
	public Vector3 storedPosition;

	public void Awake()
	{
		target = Utils.FindGameObject("target", base.gameObject, false, false);
	}

	private void LateUpdate()
	{
		if (target)
		{
			target.transform.localPosition = storedPosition;
		}
	}
}
