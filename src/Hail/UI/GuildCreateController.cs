//-----------------
// USING DIRECTIVES
//-----------------
using UnityEngine;

using Hail.UI;
using BELNEZA.Client;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Client.Gamedata;
using TMPro;
using Facebook.Unity;
using BELNEZA.Events;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildCreateController
    ///-----------------------------------------------------------------------------
    public class GuildCreateController : UIMonoBehaviour
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        ButtonBaseController _CreateButton;
        [SerializeField]
        ButtonBaseController _ChangeBadgeButton;
        [SerializeField]
        TextInputController _GuildName;
        [SerializeField]
        TextInputController _GuildDescription;
        [SerializeField]
        ArrowListSelectorController _GuildType;
        [SerializeField]
        ArrowNumberSelectorController _RequiredTrophies;
        [SerializeField]
        UnityEngine.UI.Image _BadgeIcon;
        [SerializeField]
        TextMeshProUGUI _GuildLocation;
        /// <summary>
        /// Soft-currency price read from game data in Awake. It is used for the button label, the
        /// affordability check and the upsell amount.
        /// </summary>
        int _createCost;
        /// <summary>
        /// Maps the type selector's index to the GuildTypes value stored in the guild, following
        /// the order in which Enum.GetValues returns the values.
        /// </summary>
        Dictionary<int, int> _guildTypeDict = new Dictionary<int, int>();
        /// <summary>
        /// Icon id chosen in the badge popup. It stays null until a badge is picked and is sent as
        /// the guild icon either way.
        /// </summary>
        string _iconSelected = null;
        /// <summary>
        /// Region picked in the location popup; null means none has been chosen yet.
        /// </summary>
        LocalizationData _locationSelected = null;

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------
        void Awake()
        {
            _createCost = GamedataProvider.Gamedata.Constants.GetConstantIntByID("guild_create_cost");


            //create options of the guild types. We need to store the options via the same int value as they represent on the guild model.
            List<string> options = new List<string>();
            int count = 0;
            foreach(GuildTypes type in System.Enum.GetValues(typeof(GuildTypes)))
            {
                //add option to the guild type
                options.Add(LocalizationManager.Instance.Localize("ID_GUILD_TYPE_" + type));
                // The option list and the dictionary are filled in the same loop, so option i and
                // key i always refer to the same guild type.
                _guildTypeDict.Add(count,(int)type);
                count++;
            }
            _GuildType.Init(options);

            int maxTrophies = BELNEZA.Client.GamedataManager.Instance.Gamedata.Constants.GetIntConstant("guild_requirements_max_trophies", 5000);
            _RequiredTrophies.Init(0, maxTrophies, -1);
        }

        void OnEnable()
        {
            // The button state is set once on enable and again whenever user stats change, so the
            // label material follows the player's soft currency.
            SetCreateButtonState();
            GameEventsManager.Instance.RegisterListener("USER_STATS_UPDATED", SetCreateButtonState);
        }

        void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener("USER_STATS_UPDATED", SetCreateButtonState);
        }

        //---------------
        // Events
        //---------------
        public void OnClickCreate()
        {
            if (ClientManager.Instance == null)
            {
                return;
            }

            // With enough soft currency, the guild is built from the form and sent. Otherwise the
            // upsell popup opens for the cost.
            if (ClientManager.Instance.UserStat.SoftCurrency >= _createCost)
            {
                Guild newGuild = new Guild();
                newGuild.Name = _GuildName.GetCurrentText();
                newGuild.Icon = _iconSelected;
                newGuild.Message = _GuildDescription.GetCurrentText();
                // The selector's index is translated through _guildTypeDict rather than used
                // directly as the type value.
                newGuild._guildType = _guildTypeDict[_GuildType.GetCurrentIndex()];
                newGuild.MinPoints = _RequiredTrophies.GetCurrentAmount();

                if (_locationSelected == null)
                {
                    newGuild.Region = "CA"; // we auto complete in case of moveid specified th field won't be empty
                }
                else
                {
                    newGuild.Region = _locationSelected.ID;
                }

                // A server loading view is shown before the request and hidden first in the
                // callback, on success and on error alike. On error the form stays as it is and no
                // event is sent.
                WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
                ClientManager.Instance.GuildService.CreateGuild(newGuild, (err, result) =>
                {
                    WindowsManager.HideLoading(LoadingViewType.SERVER);

                    if (err != null)
                    {
                        return;
                    }

                    // send event player guild changed
                    GameEventsManager.Instance.BroadcastMessage("ON_GUILD_PLAYER_GUILD_CHANGE");
                });

                
            }
            else // Not enough resources - upsell
            {
                UpsellPopupController controller = WindowsManager.Open<UpsellPopupController>("Hail/4.0_Store/4.3_Upsell", UILayer.POPUP);
                // When the upsell completes, the cost is checked again and OnClickCreate runs
                // again only if the player can now pay, so a purchase continues straight into
                // creation.
                controller.Init(UpsellPopupController.UpsellState.UseOtherCurrency, true, _createCost, () => 
                {
                    if(_createCost <= ClientManager.Instance.UserStat.SoftCurrency)
                    {
                        OnClickCreate();
                    }
                });
            }
        }

        public void OnBrowseBadge()
        {
            // The badge popup reports the chosen id to SelectIcon, which stores it and updates the
            // preview.
            GuildBadgeSelectionController controller = WindowsManager.Open<GuildBadgeSelectionController>("Hail/2.0_MainHub/Guilds/6.3.1_SelectBadge", UILayer.POPUP);
            controller.Init(SelectIcon);
        }

        public void OnBrowseLocation()
        {
            // The region popup reports its choice to SelectLocation.
            GuildLocationSelectionController controller = WindowsManager.Open<GuildLocationSelectionController>("Hail/2.0_MainHub/Guilds/6.3.1_SelectRegion", UILayer.POPUP);
            controller.Init(SelectLocation);
        }

        //---------------
        // Implementation
        //---------------
        void SelectIcon(string iconId)
        {
            _iconSelected = iconId;
            // If the sprite cannot be loaded, the id is still stored but the preview keeps its
            // previous image.
            Sprite iconSprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + iconId);
            if (iconSprite != null)
            {
                _BadgeIcon.sprite = iconSprite;
            }
        }

        void SelectLocation(LocalizationData location)
        {
            _locationSelected = location;
            // The label shows the localized Text of the location, while its ID is what
            // OnClickCreate sends as the region.
            _GuildLocation.text = LocalizationManager.Instance.Localize(location.Text);
        }

        void SetCreateButtonState()
        {
            if (_CreateButton != null)
            {
                _CreateButton.SetText(string.Format(LocalizationProvider.Localize("ID_GUILD_CREATE_COST"), _createCost));
                // The button stays active even when the player cannot pay; only the text material
                // changes. A click without enough funds therefore leads to the upsell.
                _CreateButton.SetState(ButtonState.ACTIVE, true);

                if (ClientManager.Instance != null && ClientManager.Instance.UserStat.SoftCurrency >= _createCost)
                {
                    _CreateButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.IDLE);
                }
                else
                {
                    _CreateButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.INVALID);
                }
            }
        }
    }
}
