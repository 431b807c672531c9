using UnityEngine;
/// <summary>
/// Singleton assigned in Awake and kept across scene loads. Instance stays null until Awake has
/// run.
/// </summary>
public class KeyManager : MonoBehaviour {
	
	// singleton
	protected static KeyManager _instance;
	public static KeyManager Instance { get { return _instance;}}
	
	void Awake() 
	{
		_instance = this;
		DontDestroyOnLoad(this);
	}
	
	/// <summary>
	/// Adds a KeyManager_Android component to the object named ClientManager and does nothing
	/// without one. Each call adds another component.
	/// </summary>
	public static void Initialize()
	{
		GameObject obj = GameObject.Find("ClientManager");
		if(obj)
		{
			KeyManager_Android keyMgrAndr = obj.AddComponent<KeyManager_Android>();
		}
	}
	
	// Base implementation - prolly should put under environment checks
	public virtual bool SetKey (string id, string data)
	{
		Debug.Log("TODO");
		return false;
	}

	public virtual string GetKey (string id)
	{
		Debug.Log("TODO");
		return string.Empty;
	}
}

public class KeyManager_Android : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
