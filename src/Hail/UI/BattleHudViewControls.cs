/*
 * Playback controls for replays and spectating. The quit, camera, play/pause and speed buttons
 * call back through a Config given to Init, while play state and a cycling speed index are kept
 * locally. Each speed press steps through 1x, 2x and 3x and wraps, sending the multiplier,
 * updating the button label and recoloring the speed indicator images. Until Init supplies a
 * Config, the buttons notify nothing and UpdateSpeed has no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    public class BattleHudViewControls : UIMonoBehaviour
    {
        public enum ViewType
        {
            Replay,
            Spectate
        }

        [SerializeField]
        ButtonBaseController _QuitButton;

        [SerializeField]
        ButtonBaseController _CameraToggleButton;

        [SerializeField]
        ButtonBaseController _PlayToggleButton;
        [SerializeField]
        global::UI.ToggleImageWidgetController _PlayToggleImage;

        [SerializeField]
        ButtonBaseController _SpeedToggleButton;
        [SerializeField]
        GameObject _SpeedGroupContainer;

        [SerializeField]
        Color _SpeedToggleActiveColor;
        [SerializeField]
        Color _SpeedToggleInactiveColor;
        Image[] _speedToggles;


        /// <summary>
        /// Parallel lists: the entry at the current index gives both the multiplier and the label
        /// text.
        /// </summary>
        List<float> _viewSpeedModifiers = new List<float>() { 1f, 2, 3 };
        List<string> _viewSpeedModifierText = new List<string>() { "1x", "2x", "3x" };
        int _currentSpeedIndex = 1;


        Config _config;

        ViewType _viewType;

        bool _playing = true;

        /// <summary>
        /// Collects the speed indicator images once, and their order is the order in which
        /// UpdateSpeedToggles lights them.
        /// </summary>
        void Awake()
        {
            if (_SpeedGroupContainer != null)
                _speedToggles = _SpeedGroupContainer.GetComponentsInChildren<Image>();
        }

        public void Init(ViewType viewType, Config config)
        {
            _viewType = viewType;
            _config = config;

            if (_PlayToggleImage != null)
                _PlayToggleImage.Toggle(_playing);

            // On devices below the Epic graphics level, the speed button is hidden.
            if (RenderProfileManager.Instance != null && _SpeedToggleButton != null && RenderProfileManager.Instance.ServerProfile != null)
            {
                int graphicsLevel = PlayerGFXLevel.GetGFXLevelFromProfile(RenderProfileManager.Instance.ServerProfile);
                if (graphicsLevel < (int)PlayerGFXLevel.eGFXLevel.Epic)
                {
                    _SpeedToggleButton.gameObject.SetActive(false);
                }
            }

            _currentSpeedIndex = 0; // set the current speed index manually because it should be 0
            UpdateSpeed();
        }

        public void OnClickCloseButton()
        {
            if (_config != null && _config.OnClose != null)
                _config.OnClose();
        }

        public void OnClickCameraButton()
        {
            if (_config != null && _config.OnChangeCamera != null)
                _config.OnChangeCamera();
        }

        public void OnClickPlayToggleButton()
        {
            // _playing starts true, so the first press pauses and reports false.
            _playing = !_playing;

            if (_PlayToggleImage != null)
                _PlayToggleImage.Toggle(_playing);

            if (_config != null && _config.OnTogglePlay != null)
                _config.OnTogglePlay(_playing);
        }

        public void OnClickSpeedButton()
        {
            // Wraps after the last entry: 0, 1, 2, then back to 0.
            _currentSpeedIndex++;
            if (_currentSpeedIndex >= _viewSpeedModifiers.Count)
                _currentSpeedIndex = 0;

            UpdateSpeed();
        }

        void UpdateSpeed()
        {
            // Without an OnChangeSpeed callback, the button label and indicators are not updated
            // either.
            if (_config != null && _config.OnChangeSpeed != null)
            {
                _config.OnChangeSpeed(_viewSpeedModifiers[_currentSpeedIndex]);

                _SpeedToggleButton.SetText(_viewSpeedModifierText[_currentSpeedIndex]);

                UpdateSpeedToggles();
            }
        }

        /// <summary>
        /// Images at or below the current index use the active color. At index 1, for example, the
        /// first two are active and the rest inactive.
        /// </summary>
        void UpdateSpeedToggles()
        {
            for (int i = 0; i < _speedToggles.Length; i++)
            {
                if (i > _currentSpeedIndex)
                    _speedToggles[i].color = _SpeedToggleInactiveColor;
                else
                    _speedToggles[i].color = _SpeedToggleActiveColor;
            }
        }

        /// <summary>
        /// Callbacks supplied by the owner. Any may be left null, and the matching button then does
        /// nothing.
        /// </summary>
        public class Config
        {
            public Action OnClose;
            public Action OnChangeCamera;
            public Action<bool> OnTogglePlay;
            public Action<float> OnChangeSpeed;
        }
    }
}
