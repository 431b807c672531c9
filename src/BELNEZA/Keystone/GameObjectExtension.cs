using UnityEngine;

namespace BELNEZA.Keystone
{
	public static class GameObjectExtension
	{
		/// <summary>
		/// Adds a T to the object unless it already has one, so a manager is never registered
		/// twice; returns the object's T.
		/// </summary>
		public static T RegisterComponent<T>(this GameObject go) where T : Component
		{
			T component = go.GetComponent<T>();
			if (component == null)
			{
				component = go.AddComponent<T>();
			}
			return component;
		}
	}
}
