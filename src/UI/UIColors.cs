/*
 * UIColors is a component whose serialized fields hold player, opponent, rarity, currency and
 * price colours set on a prefab. UIColorsHelper loads that prefab lazily through UIPrefabsManager
 * the first time a getter finds its cached group null, then keeps static references to every group
 * for later calls. One load fills all groups at once, so every getter reads from the same cached
 * objects.
 */
using static GameplayCommon;

using UnityEngine;

using Hail.UI;
using static BELNEZA.Client.Consumables;

namespace UI
{
    public class UIColors : MonoBehaviour
    {
        [System.Serializable]
        public class PlayerColors {
            public Color TextColor;
            public Color ImageColor;
            public Color SecondaryColor;
        }
        public PlayerColors PlayerColor;
        public PlayerColors OpponentColor;

        [System.Serializable]
        public class RarityColor {
            public Color TextColor;
            public Color ImageColor;
            public Color SecondaryColor;
        }
        /// <summary>
        /// Indexed by rarity value; GetRarityColor casts the enum to int, so the array order must
        /// follow the enum's numeric values.
        /// </summary>
        public RarityColor []RarityColors;

        [System.Serializable]
        public class CurrencyColor {
            public Color Soft, Premium, Xp;
        }

        public CurrencyColor CurrencyColors;

        [System.Serializable]
        public class PriceColor {
            public Color Default, LowCurrency, Inactive;
        }
        public PriceColor PriceColors;

    }

    public class UIColorsHelper
    {
        //	
        // Constants
        //
        private const string UICOLORS_PREFAB_PATH	= "Hail/0.0_Global/UIColors";

        // ================================	
        // Static Members	
        // ================================

        private static UIColors.RarityColor[]	_rarityColors = null;

        /// <summary>
        /// These static caches are shared by every caller and hold the same objects the loaded
        /// UIColors component holds, so changing a returned group changes it for all callers.
        /// </summary>
        private static UIColors.PlayerColors _playerColors = null;
        private static UIColors.PlayerColors _opponentColors = null;

        private static UIColors.CurrencyColor _currencyColors = null;

        private static UIColors.PriceColor _priceColors = null;

        public static UIColors.PlayerColors PlayerColors
        {
            get
            {
                if (_playerColors == null)
                {
                    LoadColorsFromPrefab();
                }

                return _playerColors;
            }
        }

        public static UIColors.PlayerColors OpponentColors
        {
            get
            {
                if (_opponentColors == null)
                {
                    LoadColorsFromPrefab();
                }

                return _opponentColors;
            }
        }

        /// <summary>
        /// If the prefab or its UIColors component is missing, nothing is assigned and each getter
        /// tries loading again on its next call.
        /// </summary>
        public static void LoadColorsFromPrefab()
        {
            GameObject uiColorPrefab	= UIPrefabsManager.Load( UICOLORS_PREFAB_PATH, false, true, false, false );
            if( uiColorPrefab != null )
            {
                UIColors uiColors       = uiColorPrefab.GetComponent<UIColors>();
                if( uiColors != null )
                {
                    _rarityColors		= uiColors.RarityColors;

                    _playerColors = uiColors.PlayerColor;
                    _opponentColors = uiColors.OpponentColor;

                    _currencyColors = uiColors.CurrencyColors;

                    _priceColors    = uiColors.PriceColors;
                }
            }
        }


        //============================
        // Rarities
        //============================

        //	
        // Public Methods	
        //	
        public static UIColors.RarityColor GetRarityColor( GameplayCommon.RarityTypes rarity )
        {
            // The enum overload just forwards its numeric value to the index overload.
            return GetRarityColor( ( int )rarity );
        }
        public static UIColors.RarityColor GetRarityColor( int rarityIndex )
        {
            // Fallback for a failed load or an out-of-range index: a fresh RarityColor whose
            // colours are all default, transparent black (0,0,0,0).
            UIColors.RarityColor	rarityColors	= new UIColors.RarityColor();
            if( _rarityColors == null )
            {
                LoadColorsFromPrefab();
            }
            if( _rarityColors != null )
            {
                // Negative indices and those past the array end, for example 5 with four entries,
                // get the fallback instead of throwing.
                if( rarityIndex >= 0 &&
                    rarityIndex  < _rarityColors.Length )
                {
                    rarityColors = _rarityColors[rarityIndex];
                }
            }

            return rarityColors;
        }

        //============================
        // Currency
        //============================

        public static Color GetCurrencyColor(BELNEZA.Client.Consumables.Types currencyType, Color currColor)
        {
            if (_currencyColors == null)
            {
                LoadColorsFromPrefab();
            }

            // Other consumable types return the caller's currColor unchanged, acting as a
            // pass-through default.
            switch (currencyType)
            {
                case BELNEZA.Client.Consumables.Types.SoftCurrency:
                return _currencyColors.Soft;

                case BELNEZA.Client.Consumables.Types.HardCurrency:
                return _currencyColors.Premium;

                case BELNEZA.Client.Consumables.Types.TeamXP:
                return _currencyColors.Xp;

                default:
                return currColor;
            }
        }


        //============================
        // Price
        //============================

        public static Color GetDefaultPriceColor()
        {
            // Each price getter checks only its own cache, but a load refreshes all groups
            // together.
            if (_priceColors == null)
            {
                LoadColorsFromPrefab();
            }
            return _priceColors.Default;
        }

        public static Color GetLowCurrencyPriceColor()
        {
            if (_priceColors == null)
            {
                LoadColorsFromPrefab();
            }
            return _priceColors.LowCurrency;
        }

        public static Color GetInactivePriceColor()
        {
            if (_priceColors == null)
            {
                LoadColorsFromPrefab();
            }
            return _priceColors.Inactive;
        }
    }
}
