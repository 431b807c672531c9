/*
 * Scroll view cell for one league. It loads background and icon sprites from paths built from the
 * league Id ("<Id>_bg" and "<Id>"), shows the localized league name and forwards icon clicks to
 * the Init callback.
 */
using BELNEZA.Client;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Client.Gamedata;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Hail.UI {
    public class LeagueGroupController : ScrollViewCell {

        [SerializeField] private Image LeagueBg;
        [SerializeField] private Image LeagueIcon;
        [SerializeField] private TMPro.TextMeshProUGUI LeagueName;

        private Action _onClickIcon;

        public void Init(PvpLeagueData leagueData, Action onClickIcon) {
        
            LeagueBg.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/Leagues/" + leagueData.Id + "_bg");
            LeagueIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/Leagues/" + leagueData.Id);
            LeagueName.text = ServiceLocator.Get<ILocalizationProvider>().Localize(leagueData.LocId);
            _onClickIcon = onClickIcon;
        }

        public void OnClickIcon() {

            if (_onClickIcon != null) {
                _onClickIcon();
            }
        }

        public void OnDestroy() {

            // Drops the sprite references when the cell is destroyed.
            LeagueBg.sprite = null;
            LeagueIcon.sprite = null;
        }
    }
}
