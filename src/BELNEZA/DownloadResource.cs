using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BELNEZA
{
	/// <summary>
	/// Downloads asset bundles by name from ServerURL into a cache folder under the persistent data
	/// path, reporting start, progress and end. A bundle already in the cache completes at once.
	/// Requests are counted, and a bundle's request is forgotten once every requester released it
	/// (the cached file stays).
	/// </summary>
	public class DownloadResource : MonoBehaviour
	{
		public string ServerURL = string.Empty;

		public event Action<string> OnDownloadStart;
		public event Action<string, float> OnDownloadUpdate;
		public event Action<string> OnDownloadEnd;

		private Dictionary<string, int> _requests = new Dictionary<string, int>();
		private HashSet<string> _complete = new HashSet<string>();

		public string CachePath
		{
			get { return Path.Combine(Application.persistentDataPath, "Bundles"); }
		}

		public void RequestResource(string id)
		{
			int count;
			_requests.TryGetValue(id, out count);
			_requests[id] = count + 1;
			if (count == 0 && !_complete.Contains(id))
			{
				StartCoroutine(Download(id));
			}
		}

		public bool IsRequestComplete(string id)
		{
			return _complete.Contains(id);
		}

		public void ReleaseRequest(string id)
		{
			int count;
			if (_requests.TryGetValue(id, out count))
			{
				if (count > 1)
				{
					_requests[id] = count - 1;
				}
				else
				{
					_requests.Remove(id);
					_complete.Remove(id);
				}
			}
		}

		private IEnumerator Download(string id)
		{
			string file = Path.Combine(CachePath, id);
			if (!File.Exists(file))
			{
				if (OnDownloadStart != null) OnDownloadStart(id);

				WWW www = new WWW(ServerURL + id);
				while (!www.isDone)
				{
					if (OnDownloadUpdate != null) OnDownloadUpdate(id, www.progress);
					yield return null;
				}

				if (string.IsNullOrEmpty(www.error))
				{
					Directory.CreateDirectory(CachePath);
					File.WriteAllBytes(file, www.bytes);
				}
				else
				{
					UnityEngine.Debug.LogError("Download failed for " + id + ": " + www.error);
				}

				if (OnDownloadUpdate != null) OnDownloadUpdate(id, 1f);
				if (OnDownloadEnd != null) OnDownloadEnd(id);
			}
			_complete.Add(id);
		}
	}
}
