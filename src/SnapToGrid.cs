using UnityEngine;

/// <summary>
/// Update is empty, so this component does nothing per frame.
/// </summary>
public class SnapToGrid : MonoBehaviour {

	// Update is called once per frame
	public void Update () {
	}
}
