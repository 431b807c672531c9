/*
 * Each Space press swaps which pair of assigned behaviours is enabled, skipping empty slots.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ComponentToggle : MonoBehaviour {

	public MonoBehaviour odd1;
	public MonoBehaviour odd2;
	public MonoBehaviour even1;
	public MonoBehaviour even2;
	public int num = 0;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown( KeyCode.Space ) ) {
			// Because num starts at 0, the first press enables the even pair and disables the odd
			// one, and the next press reverses that.
			if( num % 2 == 0 ) {
				if( odd1 != null ) odd1.enabled = false;
				if( odd2 != null ) odd2.enabled = false;
				if( even1 != null ) even1.enabled = true;
				if( even2 != null ) even2.enabled = true;
			} else {
				if( odd1 != null ) odd1.enabled = true;
				if( odd2 != null ) odd2.enabled = true;
				if( even1 != null ) even1.enabled = false;
				if( even2 != null ) even2.enabled = false;
			}
			++num;
		}
	}
}
