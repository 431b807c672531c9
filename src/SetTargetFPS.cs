/*
 * Applies the inspector-set frame rate cap once, when this component starts.
 */
using UnityEngine;

public class SetTargetFPS : MonoBehaviour {

	public int TargetFPS = 60;

	void Start (){
		Application.targetFrameRate = TargetFPS;
	}
}
