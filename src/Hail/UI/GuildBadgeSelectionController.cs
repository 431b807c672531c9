//-----------------
// USING DIRECTIVES
//-----------------
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Hail.UI;
using TMPro;
using BELNEZA.Keystone.UI;
using System.IO;

///-----------------------------------------------------------------------------
namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildBadgeSelectionController
    ///-----------------------------------------------------------------------------
    public class GuildBadgeSelectionController : WindowController, IScrollViewDelegate
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        ScrollView _ScrollView;
        /// <summary>
        /// Receives the chosen icon id just before the window closes.
        /// </summary>
        System.Action<string> _onBadgeSelected;
        /// <summary>
        /// Icon ids shown as cells. GetIconsAvailable fills it and SetCell indexes it directly, so
        /// its count is the scroll view's cell count.
        /// </summary>
        List<string> _iconsAvailable = new List<string>();

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------
        protected override void Awake()
        {
            // The delegate is set here so the scroll view can query this window once Init marks it
            // dirty.
            _ScrollView.Delegate = this;
        }

        /// <summary>
        /// Initialize the scrollview.
        /// </summary>
        public void Init(System.Action<string> onBadgeSelected)
        {
            _onBadgeSelected = onBadgeSelected;

            // The list is filled before SetDirty so the rebuild sees the full icon count.
            GetIconsAvailable();

            _ScrollView.SetDirty();
        }

        void SelectIcon(string selectedId)
        {
            if (_onBadgeSelected != null)
            {
                _onBadgeSelected.Invoke(selectedId);
            }

            // The window closes right after reporting the choice, so a single selection ends the
            // dialog.
            Close();
        }

        void GetIconsAvailable()
        {
            // Only names ending in .prefab are requested from ui_bundle. A name is kept when its
            // path contains /GuildIcons/ in any letter case and its file name starts with
            // pf_guild_icon; for example, GuildIcons/pf_guild_icon_07.prefab yields
            // pf_guild_icon_07. Matches are appended without clearing the list first.
            List<string> assetsInBundle = BELNEZA.AssetManager.Instance.GetAssetNamesFromBundle("ui_bundle", ".prefab");

            for (int i = 0; i < assetsInBundle.Count; ++i)
            {
                if(assetsInBundle[i].IndexOf("/GuildIcons/", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(assetsInBundle[i]);

                    if (string.IsNullOrEmpty(fileNameWithoutExtension) == false && 
                        fileNameWithoutExtension.StartsWith("pf_guild_icon"))
                    {
                        _iconsAvailable.Add(fileNameWithoutExtension);
                    }
                }
            }
        }

        int IScrollViewDelegate.CellCount()
        {
            return _iconsAvailable.Count;
        }

        string IScrollViewDelegate.GetCellPath(int index)
        {
            return "Hail/2.0_MainHub/Guilds/GuildBadgeCell";
        }

        void IScrollViewDelegate.SetCell(int index, ScrollViewCell cell)
        {
            GuildBadgeCell guildCell = cell.GetComponent<GuildBadgeCell>();
            if (guildCell != null)
            {
                // Each cell gets its id and SelectIcon, so tapping a badge reports the id and
                // closes this window.
                guildCell.Init(_iconsAvailable[index], SelectIcon);
            }
        }
    }
}
