/*
 * Loads a sprite into the attached Image in the background and fades it in when it arrives.
 * Assigning a new SpriteToLoad sends a request to AsyncImageLoaderManager. SetSprite accepts a
 * response only if its id still matches the current SpriteToLoad, so responses for older paths are
 * ignored. Awake hides the image at alpha zero and remembers its alpha in _originalAlpha. The fade
 * coroutine lerps back to that alpha, and OnDisable restores it if a fade was pending, so the
 * image is not left invisible.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;


namespace BELNEZA.Keystone.UI
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class AsyncImageController : MonoBehaviour
    {

        private UnityEngine.UI.Image _image;
        internal bool log = false;

        /// <summary>
        /// Set when the image is hidden or a fade starts, and cleared only by SetOriginalAlpha.
        /// </summary>
        private bool _fading = false;

        private const float ALPHA_ZERO = 0f;

        /// <summary>
        /// -1 means no alpha has been captured yet; any value of zero or more is the alpha to
        /// restore.
        /// </summary>
        private float _originalAlpha = -1f;
        private float _fadeTime = 0.1f;
        private string _spriteToLoad = string.Empty;

        private UnityEngine.UI.Image image
        {
            get
            {
                if (_image == null)
                {
                    _image = GetComponent<UnityEngine.UI.Image>();
                }

                return _image;
            }
        }

        private Color color
        {
            get
            {
                return image.color;
            }
            set
            {
                image.color = value;
            }
        }

        public string SpriteToLoad
        {
            get
            {
                return _spriteToLoad;
            }
            set
            {
                // Assigning the path that is already stored does nothing, so only a change starts
                // a load.
                if (!_spriteToLoad.Equals(value))
                {
                    _spriteToLoad = value;
                    LoadSprite(_spriteToLoad);
                }
            }
        }

        void Awake()
        {
            // Normally still -1 here, so the image starts hidden. If SetOriginalAlpha already
            // captured an alpha before Awake ran, that alpha is applied instead.
            if (_originalAlpha < 0)
            {
                Log("Awake -> _original alpha is zero -> Set Hidden");
                SetHidden();
            }
            else
            {
                Log("Awake -> _fading = true -> Set Original");
                SetOriginalAlpha();
            }
        }

        private void OnDisable()
        {
            if (_fading)
            {
                Log("ON disable and fading true");
                SetOriginalAlpha();
            }
        }

        private void SetOriginalAlpha()
        {
            // Captures the current alpha only when none is stored, so an image already hidden at 0
            // does not overwrite the remembered value.
            if (_originalAlpha < 0)
            {
                _originalAlpha = image.color.a;
            }

            Log(" Set Original -> original alpha: " + _originalAlpha);
            Color color = image.color;
            color.a = _originalAlpha;
            image.color = color;
            _fading = false;
        }

        private void SetHidden()
        {
            _fading = true;
            // Stores the alpha before zeroing it so the fade has a target. For example, an image
            // at alpha 0.8 is hidden to 0 and later faded back to 0.8.
            _originalAlpha = image.color.a;

            Color color = image.color;
            color.a = ALPHA_ZERO;
            image.color = color;

            Log("Set Hidden -> original alpha: " + _originalAlpha);
        }

        private void LoadSprite(string spritePath)
        {
            Log("REQUEST");
            AsyncImageLoaderManager.Request request = new AsyncImageLoaderManager.Request();
            request.Requester = this;
            request.SpritePath = spritePath;
            request.OnLoad = SetSprite;

            AsyncImageLoaderManager.Instance.LoadSpriteAsync(request);
        }

        private void SetSprite(AsyncImageLoaderManager.Response loadResponse) 
        {
            // Drops responses for paths that are no longer wanted. For example, if SpriteToLoad
            // changed from A to B while A was loading, the response for A is ignored.
            if (loadResponse.SpriteLoadedId.Equals(SpriteToLoad))
            {
                Log("RESPONSE");
                //apply sprite
                if (loadResponse.Sprite != null)
                {
                    image.sprite = loadResponse.Sprite;
                }

                // start fade transition
                if (gameObject.activeInHierarchy)
                {
                    _fading = true;
                    StartCoroutine(FadeAfterLoad(image.color.a, _originalAlpha));
                }
                else //object no longer active --> update state to avoid FADE (invisible)
                {
                    SetOriginalAlpha();
                }
            }
        }

        private IEnumerator FadeAfterLoad(float startAlpha, float finalAlpha)
        {
            float currTime = 0f;
            Color currColor = image.color;
            float delta = 0f;

            // With _fadeTime 0.1 and about 60 frames per second, roughly six frames step the alpha
            // toward _originalAlpha. The loop exits before delta reaches 1, so SetOriginalAlpha
            // applies the exact final alpha.
            while(currTime < _fadeTime)
            {
                delta = Mathf.Clamp(currTime/_fadeTime, 0f, 1f);
                currColor.a = Mathf.Lerp(startAlpha, finalAlpha, delta);
                image.color = currColor;

                currTime += Time.deltaTime;
                yield return null;
            }
            SetOriginalAlpha();
        }

        public void Log(object obj)
        {
            if (log)
            {
            }
        }





    }
}
