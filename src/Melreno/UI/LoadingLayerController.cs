/*
 * Keeps at most one loading view per LoadingViewType and opens each on demand through
 * WindowsManager on the LOADING layer. Only the most recently shown view stays active: showing a
 * new type deactivates the others, and hiding one reactivates another view that is still open.
 * Showing reports whether any view remains open.
 */
using System.Collections.Generic;
using System.Linq;
using Hail.UI;
using UnityEngine;

namespace Melreno.UI
{
    /// <summary>
    /// Controller to manage the loading layer.
    /// </summary>
    public class LoadingLayerController : MonoBehaviour
    {
        /// <summary>
        /// Every enum value is a key after Awake. A null value means that type has no open view.
        /// </summary>
        private Dictionary<LoadingViewType, LoadingViewController> _loadingDict = new Dictionary<LoadingViewType, LoadingViewController>();

        public bool Showing { get; private set; }

        private void Awake()
        {
            // Seeding every type lets ShowLoading index the dictionary for any type without a
            // KeyNotFoundException.
            foreach (LoadingViewType type in System.Enum.GetValues(typeof(LoadingViewType)))
            {
                if (!_loadingDict.ContainsKey(type))
                {
                    _loadingDict.Add(type, null);
                }
            }
        }

        /// <summary>
        /// Shows the loading view.
        /// </summary>
        /// <param name="blockInput">Whether or not input should be blocked while the loading view is present.</param>
        public void ShowLoading(LoadingViewType type, bool blockInput)
        {
            if (_loadingDict[type] == null)
            {
                OpenLoadingWindow(type);
                // A failed open leaves the entry null, so the input-block setting is applied only
                // to a view that was actually created.
                if (_loadingDict[type] != null)
                {
                     _loadingDict[type].ToggleInputBlock(blockInput);
                }
                // The other open views are deactivated rather than closed, so they keep their
                // entries and HideLoading can reactivate them.
                foreach (LoadingViewType t in _loadingDict.Keys)
                {
                    if (t == type || _loadingDict[t] == null) continue;
                    _loadingDict[t].gameObject.SetActive(false);
                }
            }
            else
            {
                // For a type that is already open, only the input-block setting changes, and which
                // views are active stays as it was.
                _loadingDict[type].ToggleInputBlock(blockInput);
            }
            Showing = true;
        }

        /// <summary>
        /// Hides the loading view.
        /// </summary>
        public void HideLoading(LoadingViewType type)
        {
            if (_loadingDict.ContainsKey(type) && _loadingDict[type] != null)
            {
                _loadingDict[type].Close();
                _loadingDict[type] = null;
                // Reactivates only the first other open view the enumeration yields, then stops.
                foreach (LoadingViewType t in _loadingDict.Keys)
                {
                    if (t == type || _loadingDict[t] == null) continue; 
                    _loadingDict[t].gameObject.SetActive(true);
                    break;
                }
            }
            // Recomputed rather than cleared, so Showing stays true while any other type is still
            // open. Hiding a type that was not open leaves the entries unchanged.
            Showing = _loadingDict.Values.Any(v => v != null);
        }

        private void OpenLoadingWindow(LoadingViewType type)
        {
            string path = string.Empty;
            switch (type)
            {
                case LoadingViewType.GENERIC:
                    path = "Melreno/Loading/GenericLoadingView";
                    break;
                case LoadingViewType.SERVER:
                    path = "Melreno/Loading/ServerLoadingView";
                    break;
                case LoadingViewType.UI:
                    path = "Melreno/Loading/UILoadingView";
                    break;
                case LoadingViewType.DESYNC:
                    path = "Melreno/Loading/GameplayDesyncThrobber";
                    break;
                case LoadingViewType.INVISIBLE:
                    path = "Melreno/Loading/InvisibleBlocker";
                    break;
                case LoadingViewType.DIMMER:
                    path = "Melreno/Loading/DimmerBlocker";
                    break;
                case LoadingViewType.FTE:
                    path = "Melreno/Loading/FteBlocker";
                    break;
                case LoadingViewType.IAP:
                    path = "Melreno/Loading/IAPLoadingView";
                    break;
                default:
                    break;
            } 
            // The opened controller is stored under its type, replacing the null entry.
            _loadingDict[type] = WindowsManager.Open<LoadingViewController>(path, UILayer.LOADING, false);
        }
    }
}
