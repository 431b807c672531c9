/*
 * Button bound to one hero set in the inspector; a click passes that hero to the handler given to
 * Init, and does nothing before Init.
 */
using System;
using UnityEngine;
using BELNEZA.Keystone.UI;

namespace UI
{
    public class CharacterSelectButtonController : ButtonBaseController
    {
        public CharacterSelectController.Heroes Hero;

        private Action<CharacterSelectController.Heroes> _onClick;

        public void Init(Action<CharacterSelectController.Heroes> onClick)
        {
            _onClick = onClick;
        }

        public void OnClick()
        {
            if (_onClick != null)
            {
                _onClick(Hero);
            }
        }
    }
}
