using System.Collections.Generic;

namespace Hail
{
	public interface IPoolObject
	{
		void OnReuse();
		void OnRelease();
		UnityEngine.Transform GetTransform();
		string GetPrefabPath();
	}


	/// <summary>
	/// Pool of reusable prefab instances keyed by prefab path. The static methods forward to one
	/// lazily created manager, and every pooled instance lives under it.
	/// </summary>
	public class PoolManager : UnityEngine.MonoBehaviour 
	{
		static PoolManager _instance;
	
		/// <summary>
		/// Far-off position so that pooled children, parented under the manager, sit out of view.
		/// </summary>
		readonly UnityEngine.Vector3 OFF_SCREEN_POS = new UnityEngine.Vector3(99999f, 99999f, 0);

		private static PoolManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// An existing object named pool_manager is reused, so it must already carry a
					// PoolManager component.
					var go = UnityEngine.GameObject.Find("pool_manager");
					if (go == null)
					{
						go = new UnityEngine.GameObject("pool_manager");

						// keep the pool object out of saved scenes
						go.hideFlags = UnityEngine.HideFlags.DontSaveInEditor;

						_instance = go.AddComponent<PoolManager>();

						// Hack to pause off screen
						go.transform.position = _instance.OFF_SCREEN_POS;
					}
					else
					{
						_instance = go.GetComponent<PoolManager>();
					}
				}

				return _instance;
			}
		}
 
		/// <summary>
		/// Init pool: must be called at LoadingScene's OnLoaded()
		/// </summary>
		public static void InitPool(string prefab, int poolSize)
		{
			Instance.InitPoolInternal(prefab, poolSize);
		}

		/// <summary>
		/// Destroy pool: must be called at GameScene's OnUnloaded()
		/// </summary>
		public static void DestroyPool(string prefab)
		{
			Instance.DestroyPoolInternal(prefab);
		}

		/// <summary>
		/// Get object by prefab path
		/// </summary>
		public static T GetObject<T>(string prefab) where T : IPoolObject
		{
			return Instance.GetObjectInternal<T>(prefab);
		}

		/// <summary>
		/// Release object by calling it's IPoolable.Release()
		/// </summary>
		public static void ReleaseObject(IPoolObject poolObject)
		{
			Instance.ReleaseObjectInternal(poolObject);
		}
		#region private region
		class PoolConfig
		{
			public UnityEngine.Transform Transform;
			public Queue<IPoolObject> Queue = new Queue<IPoolObject>();
		}
		// Key=prefab path, value=PoolConfig
		Dictionary<string, PoolConfig> _poolDict = new Dictionary<string, PoolConfig>();

		/// <summary>
		/// A second call for the same path does nothing, even with a different poolSize. A prefab
		/// that fails to load or lacks IPoolObject creates no pool.
		/// </summary>
		void InitPoolInternal(string prefab, int poolSize)
		{
			if (_poolDict.ContainsKey(prefab))
			{
				// already initialized. skip
				return;
			}

			// Load prefab and check if we can instantiate it from pool
			var loadedPrefab = LoadPoolPrefab(prefab);
			if (loadedPrefab == null)
				return;

			// create new PoolConfiguration
			var poolConfig = new PoolConfig();

			// create games object
			var go = new UnityEngine.GameObject(prefab);
			// worldPositionStays is false, so each pool node takes the manager's off-screen
			// position.
			go.transform.SetParent(transform, false);
			poolConfig.Transform = go.transform;

			// instantiate N-prefab on PoolConfiguration
			for (int i = 0; i < poolSize; i++)
				InstantiatePrefabToPool(loadedPrefab, poolConfig);

			// add to dictionary
			_poolDict.Add(prefab, poolConfig);
		}

		void DestroyPoolInternal(string prefab)
		{
			if (!_poolDict.ContainsKey(prefab))
			{
				// no pool initialized. skip
				return;
			}

			Destroy(_poolDict[prefab].Transform.gameObject);
			_poolDict.Remove(prefab);
		}

		/// <summary>
		/// Returns default(T) when no pool exists for the path. An empty queue grows by one
		/// instance at a time, reloading the prefab each time. The cast throws if the pooled
		/// component isn't a T.
		/// </summary>
		T GetObjectInternal<T>(string prefab) where T : IPoolObject
		{
			if (!_poolDict.ContainsKey(prefab))
			{
				// no pool initialized. skip
				return default(T);
			}

			// grow pool if it's empty
			var queue = _poolDict[prefab].Queue;
			if (queue.Count <= 0)
			{
				var loadedPrefab = LoadPoolPrefab(prefab);
				if (loadedPrefab == null)
				{
					return default(T);
				}
				InstantiatePrefabToPool(loadedPrefab, _poolDict[prefab]);
			}

			// get Poolable object
			var poolObject = queue.Dequeue();
			
			// check null object
			if (poolObject == null)
			{
				return default(T);
			}

			// Reuse Object
			poolObject.OnReuse();
			return (T)poolObject;
		}

		/// <summary>
		/// OnRelease runs before the pool lookup, so an object whose pool was destroyed is still
		/// released but not queued.
		/// </summary>
		void ReleaseObjectInternal(IPoolObject poolObject)
		{
			if (poolObject == null)
				return;

			// release poolObject to pool configuration
			poolObject.OnRelease();

			var poolName = poolObject.GetPrefabPath();
			
			// check if there is any pool configuration with poolObject.name
			if (!_poolDict.ContainsKey(poolName))
			{
				return;
			}

			var subTransform = poolObject.GetTransform();

		    // Reparenting with worldPositionStays false moves the object back under the off-screen
		    // pool node.
		    if (subTransform.parent != _poolDict[poolName].Transform)
				subTransform.SetParent(_poolDict[poolName].Transform, false);

			// just enqueue poolObject
			_poolDict[poolName].Queue.Enqueue(poolObject);
		}
		#endregion

		#region preserved
		/// <summary>
		/// Returns null when the asset manager is absent, the asset is missing, or the prefab has
		/// no IPoolObject component.
		/// </summary>
		UnityEngine.GameObject LoadPoolPrefab(string prefab)
		{
			// load prefab or use prefab given via parameter.
			UnityEngine.GameObject loadedPrefab = null;
			if (BELNEZA.AssetManager.Instance != null)
			{
				loadedPrefab = BELNEZA.AssetManager.Instance.LoadAsset(prefab + ".prefab", BELNEZA.AssetManager.AssetStorage.TEMPORARY) as UnityEngine.GameObject;
			}
			else
			{
				DebugLib.Logger.LogError("BELNEZA.AssetManager.Instance not found. Skip LoadAsset(" + prefab + ")");
			}

			// check if the loaded prefab is null.
			if (loadedPrefab == null)
			{
				return null;
			}

			// check if the loaded prefab is poolable
			if (loadedPrefab.GetComponent<IPoolObject>() == null)
			{
				return null;
			}

			return loadedPrefab;
		}

		void InstantiatePrefabToPool(UnityEngine.GameObject prefab, PoolConfig poolConfig)
		{
			var go = UnityEngine.Object.Instantiate(prefab, poolConfig.Transform, false);

			// get IPoolObject
			var poolObject = go.GetComponent<IPoolObject>();

			poolConfig.Queue.Enqueue(poolObject);
		}
	
		void OnDestroy()
		{
			_poolDict.Clear();
			// Clearing the instance lets the next static call build a fresh manager.
			_instance = null;
		}
		#endregion
	} // PoolManager
} // namespace Hail
