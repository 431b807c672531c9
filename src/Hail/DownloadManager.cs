/*
 * Downloads images by URL and shows them as sprites on UI Images through one lazily created,
 * scene-wide instance. DownloadTextureToImage starts a coroutine that builds the URL, sends a
 * texture request and waits for it. If the request succeeds, a texture is produced and the Image
 * still exists, the coroutine wraps the whole texture in a sprite and assigns it. Every failure
 * ends quietly, with no callback or error passed back to the caller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Hail
{
    public class DownloadManager : MonoBehaviour
    {
        /// <summary>
        /// Prefix for relative image ids. It is skipped when fullPath is true.
        /// </summary>
        private static string HAIL_DEV_URL = "https://cdn.example/dev/";

        private static DownloadManager _instance;

        /// <summary>
        /// Looks up a GameObject named "download_manager" first and creates it with the component
        /// only if none exists, so scene copies are reused.
        /// </summary>
        public static DownloadManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = GameObject.Find("download_manager");
                    if (go == null)
                    {
                        go = new GameObject("download_manager");
                        // DontSaveInEditor keeps this runtime-created object from being saved into
                        // a scene in the editor.
                        go.hideFlags = HideFlags.DontSaveInEditor;
                        _instance = go.AddComponent<DownloadManager>();
                    }
                    else
                    {
                        _instance = go.GetComponent<DownloadManager>();
                    }
                }

                return _instance;
            }
        }

        public void DownloadTextureToImage(string imageId, Image image, bool fullPath = false)
        {
            StartCoroutine(TextureToImageRoutine(imageId, image, fullPath));
        }

        IEnumerator TextureToImageRoutine(string imageId, Image image, bool fullPath)
        {
            string url = imageId;

            if(!fullPath)
            {
                url = HAIL_DEV_URL + imageId;
            }

            UnityWebRequest request = UnityWebRequest.GetTexture(url);

            yield return request.Send();

            if (request.isError)
            {
                request.Dispose();
                yield break;
            }

            Texture2D texture = DownloadHandlerTexture.GetContent(request);

            if (texture == null)
            {
                request.Dispose();
                yield break;
            }

            // Checked after the download because the Image may have been destroyed while waiting.
            // Unity's null check also catches destroyed objects.
            if (image == null)
            {
                request.Dispose();
                yield break;
            }

            // The sprite covers the whole texture and has a centered pivot.
            Rect rec = new Rect(0,0,texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            Sprite sprite = Sprite.Create(texture, rec, pivot);
            image.sprite = sprite;
            // The request is disposed on every path out of this routine, whether it succeeds or
            // fails.
            request.Dispose();
        }
    }
}
