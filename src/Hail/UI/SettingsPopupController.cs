/*
 * Runs a settings window: Init fills the audio and graphics sliders from the audio manager and the
 * saved graphics level, builds the Helpshift support config, and shows the sign-in state and a
 * version line. The volume handlers apply each slider at once and copy its value into the shared
 * settings options, setting _optionsChanged. OnClickCancel then commits the graphics slider, saves
 * options if they were flagged, and closes the window. Refresh redraws the sign-in state after
 * Init, after the Android sign-in button acts, and on each ACCOUNT_UPDATED event while the window
 * is enabled. The support buttons do nothing until Init has fetched the Helpshift instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using TMPro;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Helpshift;

namespace Hail.UI
{
    [Serializable]
    public class SettingsPopupController : WindowController
    {
        /// <summary>
        /// Helpshift SDK instance, fetched in Init; until then it is null and OpenFAQ and
        /// OpenContact return without effect.
        /// </summary>
        HelpshiftSdk help;

        public Slider musicSlider;
        public Slider sfxSlider;
        public Slider ambienceSlider;
        public Slider qualitySlider;
        public TextMeshProUGUI profileId;
        public TextMeshProUGUI signInStatus;
        public TextMeshProUGUI versionInfo;

        public GameObject iOSIcon;
        public GameObject AndroidIcon;
        public GameObject googleSignInButton;
        public GameObject googleSignOutButton;
        public GameObject googleSignInGroup;

        /// <summary>
        /// Set by the volume handlers and by Reset, then read and cleared by OnClickCancel, so
        /// settings are written at most once per close.
        /// </summary>
        bool _optionsChanged;

        /// <summary>
        /// Helpshift options plus custom metadata, replaced with a fresh dictionary by every
        /// PrepareConfig call.
        /// </summary>
        private Dictionary<string, object> configMap = new Dictionary<string, object>();

        /// <summary>
        /// The listener is tied to the enabled state, so account updates redraw the window only
        /// while it is shown.
        /// </summary>
        void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener("ACCOUNT_UPDATED", Refresh);
        }

        void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener("ACCOUNT_UPDATED", Refresh);
        }

        /// <summary>
        /// Must run before the window is used, because it fetches the Helpshift instance and fills
        /// every slider and label.
        /// </summary>
        public void Init()
        {
            help = HelpshiftSdk.getInstance();
            // Tags support sessions with the client user's Id, the same value PrepareConfig sends
            // as "User Id" metadata.
            help.setUserIdentifier(BELNEZA.Client.ClientManager.Instance.User.Id);

            PrepareConfig();

            musicSlider.value = AudioManager.Instance.GetVolume(AudioManager.AudioType.MUSIC);
            sfxSlider.value = AudioManager.Instance.GetVolume(AudioManager.AudioType.SFX);
            ambienceSlider.value = AudioManager.Instance.GetVolume(AudioManager.AudioType.AMBIENCE);

            // The level is loaded before the slider reads it, so the slider shows the saved
            // graphics level and not a default.
            PlayerGFXLevel.Load();
            qualitySlider.minValue = 0f;
            // The 0 to 5 range keeps the slider value castable to the integer level that
            // OnClickCancel compares and applies.
            qualitySlider.maxValue = 5f;
            qualitySlider.value = PlayerGFXLevel.CurrentPlayerGFXLevel;
            SetVersionString();

            Refresh();
        }

        /// <summary>
        /// Restores the defaults: all three volumes go to 1.0, and the render profile and graphics
        /// level are reset. _optionsChanged is set even when nothing differed, so the next close
        /// always saves. The quality slider is read back only after PlayerGFXLevel.Reset, so it
        /// shows the reset level.
        /// </summary>
        public void Reset()
        {
            musicSlider.value = 1.0f;
            sfxSlider.value = 1.0f;
            ambienceSlider.value = 1.0f;
            RenderProfileManager.Instance.ResetToServerProfile();
            PlayerGFXLevel.Reset();
            _optionsChanged = true;
            qualitySlider.value = PlayerGFXLevel.CurrentPlayerGFXLevel;
        }

        /// <summary>
        /// Acts as a toggle. It is ignored while authentication is in progress, signs out of Play
        /// Games when signed in, and otherwise starts authentication and redraws the window when
        /// the callback reports back, whatever the result.
        /// </summary>
        public void OnSignIn_Android()
        {
            if (AuthenticationManager.Instance)
                if (AuthenticationManager.Instance.AuthState == AuthenticationManager.AuthenticationState.AUTHENTICATING)
                    return;

            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                UnityEngine.Debug.LogError("ANDROID SIGNOUT");
                PlayGamesPlatform.Instance.SignOut();
                Refresh();
            }
            else
                AuthenticationManager.Instance.Authenticate(delegate (bool result) { Refresh(); }, true);

        }

        /// <summary>
        /// The sign-in and sign-out buttons follow Social.localUser.authenticated, while the status
        /// text follows PlayGamesPlatform.IsAuthenticated. Both checks run on every call.
        /// </summary>
        private void Refresh()
        {
            if (ClientManager.Instance != null)
                profileId.text = BELNEZA.Keystone.Services.ServiceLocator.Get<IUserProvider>().User.Nickname;

            // The Android icon is shown and the iOS icon hidden on every refresh.
            iOSIcon.SetActive(false);
            AndroidIcon.SetActive(true);

            googleSignInGroup.SetActive(true);
            if (Social.localUser.authenticated)
            {
                googleSignOutButton.SetActive(true);
                googleSignInButton.SetActive(false);
            }
            else
            {
                googleSignOutButton.SetActive(false);
                googleSignInButton.SetActive(true);
            }

            if (PlayGamesPlatform.Instance.IsAuthenticated())
                signInStatus.text = LocalizationManager.Instance.Localize("ID_UI_SETTINGS_GOOGLE_SIGNED_IN");
            else
                signInStatus.text = LocalizationManager.Instance.Localize("ID_UI_SETTINGS_GOOGLE_SIGNED_OUT");
        }

        public void OnQualityChanged()
        {
           
        }

        /// <summary>
        /// The volume takes effect at once. Settings are touched only when the slider value differs
        /// from the stored one, so for example moving the slider back to the saved value does not
        /// flag a save by itself.
        /// </summary>
        public void OnMusicVolChanged()
        {
            AudioManager.Instance.SetVolume(AudioManager.AudioType.MUSIC, musicSlider.value);

            // Save option
            if (musicSlider.value != SettingsManager.Instance.Settings.Options.musicVol)
            {
                SettingsManager.Instance.Settings.Options.musicVol = musicSlider.value;
                _optionsChanged = true;
            }
        }

        /// <summary>
        /// One slider controls three audio channels: SFX, UI and SFX_IMPORTANT all get the same
        /// volume. Only sfxVol is stored.
        /// </summary>
        public void OnSfxVolChanged()
        {
            AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX, sfxSlider.value);
            AudioManager.Instance.SetVolume(AudioManager.AudioType.UI, sfxSlider.value);
            AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX_IMPORTANT, sfxSlider.value);

            // Save option
            if (sfxSlider.value != SettingsManager.Instance.Settings.Options.sfxVol)
            {
                SettingsManager.Instance.Settings.Options.sfxVol = sfxSlider.value;
                _optionsChanged = true;
            }
        }

        public void OnAmbienceVolChanged()
        {
            AudioManager.Instance.SetVolume(AudioManager.AudioType.AMBIENCE, ambienceSlider.value);

            // Save option
            if (ambienceSlider.value != SettingsManager.Instance.Settings.Options.ambienceVol)
            {
                SettingsManager.Instance.Settings.Options.ambienceVol = ambienceSlider.value;
                _optionsChanged = true;
            }
        }

        /// <summary>
        /// Opens the terms link taken from the gamedata constant "url_terms_of_service". Nothing
        /// opens when that constant is null or empty.
        /// </summary>
        public void OpenTOS()
        {
            string url = LocalizationManager.Instance.Localize("ID_URL_TERMS_OF_SERVICE");

            url = GamedataManager.Instance.Gamedata.Constants.GetConstantByID("url_terms_of_service");

            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// Opens the privacy link taken from the gamedata constant "url_privacy_policy". Nothing
        /// opens when it is null or empty.
        /// </summary>
        public void OpenPrivatePolicy()
        {
            string url = LocalizationManager.Instance.Localize("ID_URL_PRIVACY_POLICY");

            url = GamedataManager.Instance.Gamedata.Constants.GetConstantByID("url_privacy_policy");

            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// Rebuilds the config before every show, so the metadata carries the user's current
        /// currency and purchase values.
        /// </summary>
        public void OpenFAQ()
        {
            if(help != null)
            {
                PrepareConfig();
                help.showFAQs(configMap);
            }
        }

        public void OpenContact()
        {
            if(help != null)
            {
                PrepareConfig();
                help.showFAQs(configMap);
            }
        }

        /// <summary>
        /// Opens the forum link from gamedata; a missing or empty constant does nothing.
        /// </summary>
        public void OpenForums()
        {
            string url = GamedataManager.Instance.Gamedata.Constants.GetConstantByID("url_forums");

            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// Treats the value as Unix seconds and formats it with the "G" general pattern of the
        /// current culture, without converting to local time. For example, 86400 gives 2 January
        /// 1970, 00:00:00 UTC.
        /// </summary>
        private string ConvertUTCToString(int utcSeconds)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime dateTime = origin.AddSeconds(utcSeconds);
            return dateTime.ToString("G");
        }

        /// <summary>
        /// Builds the Helpshift options and a nested "hs-custom-metadata" dictionary from the
        /// client user and user stats. It reads ClientManager.Instance.User and UserStat on every
        /// call.
        /// </summary>
        private void PrepareConfig()
        {
            configMap = new Dictionary<string, object>();

            configMap.Add("enableContactUs", "after_marking_answer_unhelpful");
            configMap.Add("showSearchOnNewConversation", "yes");
            configMap.Add("showConversationResolutionQuestion", "no");
            configMap.Add("enableInAppNotification", "yes");
            configMap.Add("enableDefaultFallbackLanguage", "no");

            Dictionary<string, object> cmd = new Dictionary<string, object>();
            cmd.Add("User Id", BELNEZA.Client.ClientManager.Instance.User.Id);
            cmd.Add("User Name", BELNEZA.Client.ClientManager.Instance.User.Nickname);

            string installDate = ConvertUTCToString(BELNEZA.Client.ClientManager.Instance.User.CreatedAt);
            cmd.Add("Install Date", installDate);

            cmd.Add("Premium Currency", BELNEZA.Client.ClientManager.Instance.UserStat.TotalPremiumCurrency);

            // The currency sign comes from the first product in the product list. With no
            // products, or no product info, it stays empty, so an IAP currency of 12 is sent as
            // "12()" rather than, for example, "12(USD)".
            string currencySign = string.Empty;
            if (ProductsManager.Instance.Products.Count > 0)
            {
                Product purchasableProduct = ProductsManager.Instance.Products[0];
                if (purchasableProduct != null && purchasableProduct.ProductInfo != null)
                    currencySign = purchasableProduct.ProductInfo.currency;
            }
            cmd.Add("IAP Currency", BELNEZA.Client.ClientManager.Instance.UserStat.IAPCurrency + "(" + currencySign + ")");

            // LastIAP is cast to int before it is formatted as Unix seconds.
            string lastIIAP = ConvertUTCToString((int)BELNEZA.Client.ClientManager.Instance.UserStat.LastIAP);
            cmd.Add("Last purchase date", lastIIAP);

            configMap.Add("hs-custom-metadata", cmd);
        }

        /// <summary>
        /// Commits rather than discards. The integer part of the quality slider becomes the
        /// graphics level and is applied only if it changed. Options are saved only if a handler or
        /// Reset flagged them. The flag is cleared before the window closes.
        /// </summary>
        public void OnClickCancel()
        {
            if (PlayerGFXLevel.CurrentPlayerGFXLevel != (int)qualitySlider.value)
            {
                PlayerGFXLevel.CurrentPlayerGFXLevel = (int)qualitySlider.value;
                PlayerGFXLevel.Apply();
            }
            if (_optionsChanged)
            {
                SettingsManager.Instance.SaveOptions();
            }
            _optionsChanged = false;

            Close();
        }

        /// <summary>
        /// Builds the text "Version: " plus an environment tag, BuildInfo.CL, ".GD" and the last
        /// seven characters of the gamedata hash. For example, tag "DEV1" and CL 1234 give
        /// "Version: DEV11234.GD" followed by those seven characters.
        /// </summary>
        private void SetVersionString()
        {
            string uri = ClientManager.GetURI();
            string env = string.Empty;
            // The checks run in order and a later match overwrites an earlier one, so a URI
            // containing both "green" and "staging" gets "STG". A URI matching none of them gets
            // no tag.
            if (uri.Contains("green"))
                env = "GR";
            if (uri.Contains("blue"))
                env = "BL";
            if (uri.Contains("dev-01"))
                env = "DEV1";
            if (uri.Contains("dev-02"))
                env = "DEV2";
            if (uri.Contains("staging"))
                env = "STG";
            var size = GamedataManager.Instance.Hash.Length;
            var shortHash = GamedataManager.Instance.Hash.Substring(size - 7, 7);
            string version = string.Format("Version: {0}{1}.GD{2}", env, BuildInfo.CL, shortHash);
            versionInfo.text = version;
        }
    }
}
