/*
 * Serves sprite requests from AsyncImageController through a queue that a single coroutine drains.
 * For each request it loads the path plus ".prefab" through AssetManager, takes the sprite from
 * that prefab's Image component and passes it back through the request's OnLoad callback. A
 * request whose requester has since switched to another path is discarded before loading. After
 * each load of an asset that was not already in memory, the coroutine yields one frame, which
 * spreads uncached loads across frames.
 */
using UnityEngine;
using BELNEZA.Keystone.UI;
using System.Collections;
using System.Collections.Generic;
using System;

namespace BELNEZA.Keystone.UI
{
    public class AsyncImageLoaderManager : MonoBehaviour
    {

        private static AsyncImageLoaderManager _instance;

        private Queue<Request> _loadRequests = new Queue<Request>();

        /// <summary>
        /// Prevents a second ProcessRequests coroutine from starting while one is already draining
        /// the queue.
        /// </summary>
        private bool _processing = false;

        public static AsyncImageLoaderManager Instance
        {
            get
            {
                // If no manager exists, a GameObject is created and the component is added to it;
                // Awake on that component also stores itself as the instance.
                if (_instance == null)
                {
                    GameObject go = new GameObject("pf_core_async_image_loader_manager");
                    _instance = go.AddComponent<AsyncImageLoaderManager>();
                }

                return _instance;
            }
        }

        void Awake()
        {
            // A manager placed in a scene replaces whichever instance was stored before it woke.
            _instance = this;
        }

        public void LoadSpriteAsync(Request request)
        {
            _loadRequests.Enqueue(request);
            if (!_processing)
            {
                StartCoroutine(ProcessRequests());
            }
        }

        private bool IsNextRequestValid()
        {
            Request incomingRequest = _loadRequests.Peek();
            // A request stays valid only while its requester still wants this exact path. For
            // example, a queued request for A is skipped once the controller's SpriteToLoad has
            // become B. A destroyed controller compares equal to null here through Unity's object
            // equality.
            return incomingRequest != null && incomingRequest.Requester != null && incomingRequest.SpritePath.Equals(incomingRequest.Requester.SpriteToLoad);
        }

        private IEnumerator ProcessRequests()
        {
            _processing = true;

            // One frame sleep time to allow other objects to enable
            yield return null;

            while (_loadRequests.Count > 0)
            {
                while (_loadRequests.Count > 0 && !IsNextRequestValid())
                {
                    _loadRequests.Dequeue();
                }

                if (_loadRequests.Count > 0)
                {
                    Request request = _loadRequests.Dequeue();

                    if (request != null && request.Requester != null)
                    {
                        // Recorded before LoadAsset; only assets that were not already loaded are
                        // followed by a one-frame yield.
                        bool inMemory = (AssetManager.Instance.GetLoadedAsset(request.SpritePath + ".prefab") != null);
                        AssetManager.Instance.LoadAsset(
                            request.SpritePath + ".prefab",
                            (UnityEngine.Object obj) =>
                            {
                                if (obj == null)
                                    return;

                                GameObject loadedPrefab = obj as GameObject;
                                if (loadedPrefab == null)
                                    return;

                                UnityEngine.UI.Image imageComp = loadedPrefab.GetComponent<UnityEngine.UI.Image>();
                                if (imageComp == null)
                                    return;

                                UnityEngine.Sprite sprite = imageComp.sprite;

                                // Requester is checked again when the callback runs, rather than
                                // relying only on the check made before the load.
                                if (request.Requester != null && request.OnLoad != null)
                                {
                                    request.OnLoad(new Response
                                    {
                                        SpriteLoadedId = request.SpritePath,
                                        Sprite = sprite
                                    });
                                }
                            },
                            AssetManager.AssetStorage.TEMPORARY,
                            false);

                        if (!inMemory)
                        {
                            yield return null;
                        }
                    }
                }
            }

            // Cleared only once the queue is empty, so requests added while the loop runs are
            // handled by the same coroutine.
            _processing = false;
        }

        public class Request
        {
            public AsyncImageController Requester;
            public string SpritePath;
            public Action<Response> OnLoad;
        }

        public class Response
        {
            public string SpriteLoadedId;
            public Sprite Sprite;
        }
    }
}
