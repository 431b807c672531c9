using System.Collections.Generic;
using UnityEngine;

namespace BELNEZA.Keystone
{
	/// <summary>
	/// Scene helpers: find descendants by name (optionally remembered until PurgeFindCache), set
	/// layers, report the operating system and size the debug GUI font.
	/// </summary>
	public static class Utils
	{
		// Keyed by the root's instance id and the searched name.
		private static Dictionary<string, GameObject> _findCache = new Dictionary<string, GameObject>();

		/// <summary>
		/// Depth-first search of root and its descendants for an object called name; null when none
		/// matches or root is null. A cached result is reused while its object still exists.
		/// </summary>
		public static GameObject FindGameObject(string name, GameObject root, bool includeInactive = true, bool useCache = false)
		{
			if (root == null)
			{
				return null;
			}

			string key = root.GetInstanceID() + "/" + name;
			GameObject found;
			if (useCache && _findCache.TryGetValue(key, out found) && found != null)
			{
				return found;
			}

			found = null;
			Transform[] transforms = root.GetComponentsInChildren<Transform>(includeInactive);
			for (int i = 0; i < transforms.Length; i++)
			{
				if (transforms[i].name == name)
				{
					found = transforms[i].gameObject;
					break;
				}
			}

			if (useCache && found != null)
			{
				_findCache[key] = found;
			}
			return found;
		}

		public static void PurgeFindCache()
		{
			_findCache.Clear();
		}

		public static void SetLayer(Transform target, int layer, bool includeChildren)
		{
			target.gameObject.layer = layer;
			if (includeChildren)
			{
				for (int i = 0; i < target.childCount; i++)
				{
					SetLayer(target.GetChild(i), layer, true);
				}
			}
		}

		public static string GetOperatingSystem()
		{
			return SystemInfo.operatingSystem;
		}

		/// <summary>
		/// Sizes the debug GUI text to the screen, one line for every 30 pixels of height.
		/// </summary>
		public static void DebugFontUpdate()
		{
			int fontSize = Mathf.Max(12, Screen.height / 30);
			GUI.skin.label.fontSize = fontSize;
			GUI.skin.button.fontSize = fontSize;
			GUI.skin.textField.fontSize = fontSize;
		}
	}
}
