/*
 * Pools GameObjects per string id: each id has a stack of inactive objects and a count of objects
 * handed out. The Get overloads pop a pooled object or create one named after the id, activate it
 * and raise the count. Release deactivates an object and pushes it onto the stack keyed by its
 * current name, so an object must keep its pool id as its name between Get and Release. Purge
 * destroys every pooled object, empties all tables and runs when the manager is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class FXPoolManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and reset to null in OnDestroy, so Instance is null before the manager wakes
	/// and after it is gone.
	/// </summary>
	private static FXPoolManager _instance = null;

	Dictionary<string, Stack<GameObject>> m_StackDictionary = new Dictionary<string, Stack<GameObject>>();
	/// <summary>
	/// Number of objects taken per id and not yet released; GetActiveCount returns 0 for ids never
	/// requested.
	/// </summary>
	Dictionary<string, int> m_InUseDictionary = new Dictionary<string, int>();
	public Dictionary<string, Component[]> m_SrcComponents = new Dictionary<string, Component[]>();

	public FXPoolManager ()
	{
	}

	public static FXPoolManager Instance { 
		get { return _instance; }
	}

	void Awake () { 
		_instance = this; 
	}

	public Dictionary<string, Stack<GameObject>> PoolStack {
		get { return m_StackDictionary; }
	}

	public T Get<T> (string id) where T:Component
	{
		GameObject obj;
		Stack<GameObject> stack = null;

		// The first request for an id creates its empty stack, so a later Release finds a stack
		// under that name.
		if (!m_StackDictionary.ContainsKey(id)) {
			m_StackDictionary [id] = new Stack<GameObject>();
		}

		stack = m_StackDictionary [id];

		if (stack.Count == 0) {

			// Only a freshly created object gets T added; a pooled object is returned as it is, so
			// GetComponent<T> finds T only if the object already carries it.
			obj = new GameObject ();
			obj.AddComponent<T> ();
			obj.name = id;
		} else {
			obj = stack.Pop ();
		}

		obj.SetActive (true);

		UpdateInUse (id);

		return obj.GetComponent<T> ();
	}

	public int GetActiveCount (string id)
	{
		if (m_InUseDictionary.ContainsKey (id)) {
			return m_InUseDictionary [id];
		}

		return 0;
	}

	public GameObject Get (string id)
	{
		GameObject obj;

		Stack<GameObject> stack = null;

		if (!m_StackDictionary.ContainsKey(id)) {
			m_StackDictionary [id] = new Stack<GameObject>();
		}

		stack = m_StackDictionary [id];

		if (stack.Count == 0) {

			obj = new GameObject ();
			obj.name = id;
		} else {
			obj = stack.Pop ();
		}

		obj.SetActive (true);

		UpdateInUse (id);

		return obj;
	}

	void UpdateInUse (string id) {
				
		if ( !m_InUseDictionary.ContainsKey( id ) ) { 
			m_InUseDictionary.Add(id, 1);
		} else {
			m_InUseDictionary[id]++;
		}
		
	}

	public void OnDestroy()
	{
		Purge ();
		_instance = null;
	}

	public void Purge()
	{
		foreach (string id in m_StackDictionary.Keys) {
			Stack<GameObject> stack = m_StackDictionary [id];

			while (stack.Count > 0) { 
				GameObject obj = stack.Pop ();
				GameObject.Destroy (obj);
			
				m_InUseDictionary[id]--;
			}
		}

		m_SrcComponents.Clear ();
		m_StackDictionary.Clear ();
		m_InUseDictionary.Clear ();
		
	}

	public GameObject Get(GameObject srcPrefab, string nameOverride = null)
	{
		GameObject obj;

		string id = null;

		if (!string.IsNullOrEmpty (nameOverride)) {
			// With an override the id is the prefab name, an underscore and the override, e.g.
			// "Spark" and "red" give "Spark_red", which keeps a separate pool for one prefab.
			id = srcPrefab.name + "_" + nameOverride;
		} else {
			id = srcPrefab.name;
		}


		Stack<GameObject> stack = null;

		if (!m_StackDictionary.ContainsKey(id)) {
			m_StackDictionary [id] = new Stack<GameObject>();
		}

		stack = m_StackDictionary [id];

		if (stack.Count == 0) {
			// A new instance keeps the prefab's active state; only reused objects are reactivated
			// here.
			obj = GameObject.Instantiate (srcPrefab);
			obj.name = id;
		} else {
			obj = stack.Pop ();
			obj.SetActive (true);
		}

		UpdateInUse (id);

		return obj;
	}

	public void Release(GameObject element)
	{

		// Does nothing once no pool exists, e.g. after Purge.
		if (m_StackDictionary.Count > 0)
		{
			// The object's name selects its stack, so it has to match the id it was taken under.
			string key = element.name;
			
			Stack<GameObject> stack = m_StackDictionary[key];
				
			element.SetActive(false);
			
			m_InUseDictionary[key]--;
			
			stack.Push (element);
		}
	}
}
