/*
 * An Image subclass whose asyncSprite setter adds an AsyncImageController on first use and passes
 * the path to it. The controller then loads the sprite in the background and fades it in.
 */
using UnityEngine;
using BELNEZA.Keystone.UI;

namespace BELNEZA.Keystone.UI
{
    public class UIImage : UnityEngine.UI.Image
    {
        private AsyncImageController _asyncController;

        public string asyncSprite
        {
            set
            {
                if (_asyncController == null)
                {
                    _asyncController = gameObject.AddComponent<AsyncImageController>();
                }

                _asyncController.SpriteToLoad = value;
            }
        }
    }
}
