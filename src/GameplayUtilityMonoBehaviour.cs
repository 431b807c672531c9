using UnityEngine;
using Hail;
using Hail.UI;
using Newtonsoft.Json;
using BELNEZA;
using BELNEZA.Client;


/// <summary>
/// Empty component that gives static helpers an object to run coroutines on.
/// </summary>
public class GameplayUtilityMonobehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
