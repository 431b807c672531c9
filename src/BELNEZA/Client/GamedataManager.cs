/*
 * Loads the game's data bundle as a Unity component and exposes the parsed GamedataWrapper.
 * DownloadAndParse skips work when the requested version is already loaded. Otherwise
 * CachedDownload reads the JSON from a local cache file, or fetches it over HTTP and writes that
 * file, and the text is checked against an expected MD5 hash. A background thread then
 * deserializes it, and the completion callback is queued back onto the main thread. Initialized
 * stays false from the start of a load until that callback runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.Services;
using UnityEngine;

namespace BELNEZA.Client
{
	public class GamedataManager : MonoBehaviour, IGamedataProvider
	{
		private GamedataWrapper _gamedataWrapper;

		private static GamedataManager _this;

		public string Version;

		public string Hash;

		public GamedataWrapper Gamedata
		{
			get
			{
				return _gamedataWrapper;
			}
		}

		public bool Initialized
		{
			get;
			private set;
		}

		public static GamedataManager Instance
		{
			get
			{
				return _this;
			}
		}

		private void Awake()
		{
			_this = this;
		}

		public void LoadLocalGameData(Action callback, string version = "1277")
		{
		}

		public void DownloadAndParse(string url, string hash, string version, Action callback)
		{
			// Cleared first so readers can tell a load is in progress; the completion action sets
			// it back before invoking the caller's callback.
			Initialized = false;
			Action action = delegate
			{
				Initialized = true;
				Action action2 = callback;
				if (action2 != null)
				{
					action2();
				}
			};
			if (Version == version)
			{
				action();
			}
			else
			{
				// If the callback gets null, nothing further happens: the completion action
				// never runs.
				StartCoroutine(CachedDownload(url, delegate(string json)
				{
					if (json != null)
					{
						string jsonHash = GenerateMD5(json);
						// The comparison is case-sensitive and GenerateMD5 emits lowercase hex, so
						// the expected hash must be lowercase too. On mismatch the cache file is
						// deleted so a later attempt downloads afresh, and the completion action
						// does not run.
						if (!hash.Equals(jsonHash))
						{
							string path = CachePath(url);
							MainThreadManager.Instance.QueueEvent(delegate
							{
								ClientErrorManager.HandleFatalError("ID_ERROR_INVALID_GD_HASH");
							});
							try
							{
								File.Delete(path);
							}
							catch
							{
							}
						}
						else
						{
							// Set before parsing, so a repeat call with this version completes at
							// once even if deserialization failed and left the previous wrapper in
							// place.
							Version = version;
							Hash = hash;
							new Thread(delegate()
							{
								try
								{
									// The Error handler does not mark errors handled, so they
									// still throw and are swallowed by the catch; the completion
									// is queued either way.
									_gamedataWrapper = JsonConvert.DeserializeObject<GamedataWrapper>(json, new JsonSerializerSettings
									{
										Error = delegate
										{
										}
									});
								}
								catch (Exception)
								{
								}
								MainThreadManager.Instance.QueueEvent(delegate
								{
									action();
								});
							}).Start();
						}
					}
				}));
			}
		}

		public void DownloadAndParseLocalization(string url, Action callback)
		{
			StartCoroutine(CachedDownload(url, delegate(string json)
			{
				if (json != null)
				{
					// Needs an already loaded wrapper, since it writes into _gamedataWrapper; the
					// callback only runs when text arrived.
					_gamedataWrapper.SettingsLocalization = JsonConvert.DeserializeObject<LocalizationWrapper>(json);
					callback();
				}
			}));
		}

		private IEnumerator Download(string url, Action<string> callback)
		{
			WWW www = new WWW(url);
			yield return www;
			if (www.error != null)
			{
				callback(null);
			}
			else
			{
				callback(www.text);
			}
		}

		private string CachePath(string url)
		{
			// The file name is gd followed by the URL's hash code, e.g. gd-12345 for a negative
			// code, so each URL maps to one cache file.
			string arg = "gd" + url.GetHashCode();
			return Path.Combine(Application.persistentDataPath, arg);
		}

		private IEnumerator CachedDownload(string url, Action<string> callback)
		{
			string cachePath = CachePath(url);
			if (File.Exists(cachePath))
			{
				string filePrefix = "file://";
				filePrefix = "file:///";
				WWW www = new WWW(filePrefix + cachePath);
				string localizedText = LocalizationManager.Instance.Localize("ID_SET_1_STEP_13");
				ClientManager.Instance.AppendLoginLog(string.Format("{0} {1}%", localizedText, Mathf.RoundToInt(www.progress * 100f)));
				while (!www.isDone)
				{
					ClientManager.Instance.AppendLoginLog(string.Format("{0} {1}%", localizedText, Mathf.RoundToInt(www.progress * 100f)));
					yield return 0;
				}
				yield return 0;
				// A cached file that fails to load is deleted and the coroutine restarts, which
				// then takes the network branch.
				if (!string.IsNullOrEmpty(www.error))
				{
					www.Dispose();
					try
					{
						File.Delete(cachePath);
					}
					catch
					{
					}
					yield return StartCoroutine(CachedDownload(url, callback));
				}
				else
				{
					ClientManager.Instance.AppendLoginLog(string.Format(localizedText + " 100%"));
					yield return 0;
					callback(www.text);
					www.Dispose();
				}
			}
			else
			{
				new Client(null).At(url).DownloadProgresss(OnDownloadGamedataProgress).RawResponse()
					.Get<BaseResponseWrapper>(delegate(ResponseError err, BaseResponseWrapper baseResponse)
					{
						if (err != null)
						{
							// On a network error the fatal handler runs and the callback is never
							// invoked.
							ClientErrorManager.HandleFatalError("ID_ERROR_SLOW_CONNECTION");
						}
						else
						{
							ClientManager.Instance.AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_14"));
							new Thread(delegate()
							{
								string text = null;
								// Runs off the main thread. Gzip bodies, recognised by
								// Content-Type or a .gzip URL, are decompressed, and the cache
								// stores the decompressed text so the file branch can hand it over
								// directly.
								if ("application/x-gzip" == baseResponse.httpResponse.GetFirstHeaderValue("Content-Type") || url.Contains(".gzip"))
								{
									text = BestHTTP.Decompression.Zlib.GZipStream.UncompressString(baseResponse.httpResponse.Data);
								}
								else
								{
									text = baseResponse.httpResponse.DataAsText;
								}
								StreamWriter streamWriter = new StreamWriter(cachePath);
								streamWriter.Write(text);
								streamWriter.Close();
								streamWriter.Dispose();
								MainThreadManager.Instance.QueueEvent(delegate
								{
									callback(text);
								});
							}).Start();
						}
					});
			}
		}

		private void OnDownloadGamedataProgress(BestHTTP.HTTPRequest request, int downloaded, int length)
		{
			// Skips unknown lengths; e.g. 512 of 2048 bytes logs 25.0%.
			if (length > 0)
			{
				float num = (float)downloaded / (float)length * 100f;
				string arg = LocalizationManager.Instance.Localize("ID_SET_1_STEP_15");
				ClientManager.Instance.AppendLoginLog(string.Format("{0} {1:0.0}%", arg, num));
			}
		}

		private string GenerateMD5(string text)
		{
			// Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two lowercase hex
			// digits, giving 32 characters.
			MD5 mD = MD5.Create();
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			byte[] array = mD.ComputeHash(bytes);
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}

		private void OnDestroy()
		{
			ServiceLocator.Unregister<IGamedataProvider>(this);
		}
	}
}
