/*
 * Opens a global tooltip with localized text when OpenGlobalTooltip is called while the component
 * is active. The tooltip appears at _Origin, or at this object if none is set. After a tooltip has
 * been shown, _activeTooltip is non-null, so later calls hide the tooltip instead of opening
 * another.
 */
using System.Collections;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using UnityEngine;
using UI;

namespace Hail.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class OpenGlobalTooltipComponent : UIMonoBehaviour
	{
		[SerializeField] private string _TextLocId;
		// Needed for tooltips reachable by multiple views (for instance, HOME and GUILD)
		[SerializeField] private Transform _Origin;
		[SerializeField] private float _YOffset;
		[SerializeField] private string _TooltipPrefab = "GlobalTooltip";

		private bool _active = true;

		private GlobalTooltipController _activeTooltip;

		private void Start()
		{
			_activeTooltip = null;
		}

		public void OpenGlobalTooltip()
		{
			if (_active)
			{
				StartCoroutine(OpenTooltipRoutine());
			}
		}

		public void ToggleActive(bool active)
		{
			_active = active;
		}

		IEnumerator OpenTooltipRoutine()
		{
			if (_activeTooltip != null)
			{
				GlobalTooltipController.HideStatsTooltip();
				yield break;
			}

			// The prefab path is "Hail/Tooltips/" followed by _TooltipPrefab.
			GlobalTooltipController tooltip = UIPrefabsManager.Load<GlobalTooltipController>(string.Format("Hail/Tooltips/{0}", _TooltipPrefab), false);

			if (tooltip != null)
			{
				tooltip.YOffset = _YOffset;
				// Once this fallback is taken, _Origin keeps pointing at this transform for later
				// calls.
				if (_Origin == null)
				{
					_Origin = transform;
				}
				tooltip.Init(LocalizationProvider.Localize(_TextLocId));
				// The tooltip is initialised, then shown one frame later.
				yield return null;
				GlobalTooltipController.ShowStatsTooltip(tooltip, _Origin.position);

				_activeTooltip = GlobalTooltipController.CURRENT_TOOLTIP;
			}
		}
	}
}
