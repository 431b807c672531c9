/*
 * Shows a tooltip listing stats, one widget per entry, placed at a world point and closed by the
 * next touch or click. Only one is open at a time. The static CURRENT_TOOLTIP tracks it:
 * ShowStatsTooltip hides the previous one before adding the new one to a canvas layer, and
 * HideStatsTooltip removes it. Placement converts the world point to UI space, applies YOffset,
 * clamps the tooltip inside the view and slides the arrow so it stays over the target.
 */
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
	public class StatsTooltipController : MonoBehaviour 
	{
		[SerializeField]
		private Transform _Container;

		[SerializeField]
		private RectTransform _Arrow;

		/// <summary>
		/// Cached on first use by the RectTransform property.
		/// </summary>
		private RectTransform _rectTransform;

		public RectTransform RectTransform
		{
			get
			{
				if(_rectTransform == null) _rectTransform = GetComponent<RectTransform>();
				return _rectTransform; 
			}
		}

		/// <summary>
		/// Added to the target's UI y. A positive value also moves the pivot to the bottom centre,
		/// so the tooltip sits above the target.
		/// </summary>
		public float YOffset = 0.5f;

		public void SetStats(List<StatInfoUtility.IStatInfo> statsList, bool upgradePreview = false, string prefabPath = "Hail/3.0_DeckManagement/TooltipStat")
		{
			if(statsList == null)
			{
				return;
			}

			// Destroy is deferred to the end of the frame, so the old widgets vanish after the new
			// ones are added.
			foreach(Transform c in _Container)
			{
				Destroy(c.gameObject);
			}

			for(int i=0;i<statsList.Count;i++)
			{
				StatInfoUtility.IStatInfo statInfo = statsList[i];
				StatWidgetController.Config c = new StatWidgetController.Config();

				c.IconPath = statInfo.GetIconPath();
				c.StatName = statInfo.GetLocalizedName();
				c.Value = statInfo.GetIntValue();
				// Deltas are the next value minus the current one; for example, 100 now and 120
				// next gives 20.
				c.Delta = statInfo.GetIntNextValue() - c.Value;
				c.SecondaryValue = statInfo.GetSecondaryIntValue();
				c.SecondaryDelta = statInfo.GetSecondaryIntNextValue() - c.SecondaryValue;
				c.ValueStr = statInfo.GetStringValue();
				c.Upgradable = upgradePreview;
				c.StartHidden = false;
                c.ParsedName = statInfo.GetParsedName();
                c.ParsedValue = statInfo.GetParsedValue();
                c.ParsedDeltaValue = statInfo.GetParsedDeltaValue();

				// Each widget is a new prefab instance, parented without keeping its world
				// position.
				StatWidgetController stat = UIPrefabsManager.Load<StatWidgetController>(prefabPath);
				stat.Set(c);
				stat.transform.SetParent(_Container, false);
			}
		}

		#region Touch them all
		void Update()
		{
			// Reads as (first touch began) or (left mouse down). It hides whichever tooltip is
			// current, even when the press lands on the tooltip itself.
			if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0))
			{
				HideStatsTooltip();
			}
		}

		#endregion

		#region Static Stuff

		/// <summary>
		/// The single open tooltip, or null; TooltipOpen reflects it.
		/// </summary>
		private static StatsTooltipController CURRENT_TOOLTIP;

		public static bool TooltipOpen
		{
			get { return CURRENT_TOOLTIP != null; }
		}
		
		/// <summary>
		/// Shows the stats tooltip.
		/// </summary>
		/// <param name="tooltip">Tooltip.</param>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="layer">Layer.</param>
		public static void ShowStatsTooltip(StatsTooltipController tooltip, Vector3 targetPosition, UILayer layer = UILayer.OVERLAY)
		{
			if(CURRENT_TOOLTIP != null)
			{
				HideStatsTooltip();
			}

			if(tooltip == null)
			{
				return;
			}

			WindowsManager.AddToCanvas(tooltip.gameObject, layer);

			// Converts the world point to a UI screen point, then into the UI rect's space.
			var pos = WindowsManager.ScreenPointToUIRect(WindowsManager.WorldToUIScreen(targetPosition));
			pos.y += tooltip.YOffset;

			if(tooltip.YOffset > 0)
			{
				tooltip.RectTransform.pivot = new Vector2(0.5f, 0.0f);
				if(tooltip._Arrow != null)
				{
					// Mirrors the arrow's y and anchors it to the bottom centre so it sits on the
					// tooltip's bottom edge.
					tooltip._Arrow.anchoredPosition = new Vector2(tooltip._Arrow.anchoredPosition.x, -tooltip._Arrow.anchoredPosition.y);
					tooltip._Arrow.anchorMin = new Vector2(0.5f,0.0f);
					tooltip._Arrow.anchorMax = new Vector2(0.5f,0.0f);
					tooltip._Arrow.localScale = Vector3.one;
				}

			}

			tooltip.RectTransform.anchoredPosition = ClampTargetPosition(pos, tooltip.RectTransform);

			if(tooltip._Arrow != null)
			{
				// The arrow shifts by the clamp amount. If a target x of 400 is clamped to 350, d
				// is 50, so the arrow moves 50 right and stays over the target.
				float d = pos.x - tooltip.RectTransform.anchoredPosition.x;
				Vector2 arrowPos = tooltip._Arrow.anchoredPosition;
				arrowPos.x += d;
				tooltip._Arrow.anchoredPosition = arrowPos;
			}

			CURRENT_TOOLTIP = tooltip;
		}
		
		/// <summary>
		/// Hides the stats tooltip.
		/// </summary>
		public static void HideStatsTooltip()
		{
			if(CURRENT_TOOLTIP != null)
			{
				WindowsManager.RemoveFromCanvas(CURRENT_TOOLTIP.gameObject);
				CURRENT_TOOLTIP = null;
			}
		}

		/// <summary>
		/// Clamp the position so the tooltip don't go outside the screen
		/// </summary>
		/// <returns>The target position.</returns>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="rectTransform">Rect transform.</param>
		private static Vector2 ClampTargetPosition(Vector2 targetPosition, RectTransform rectTransform)
		{
			// Positions are taken relative to the view centre. On x, half the tooltip width is
			// kept as a margin; on y, the full height is kept when the pivot is on the top or
			// bottom edge.
			float pivotX = 0.5f;
			float pivotY = 0.5f;

			if(rectTransform.pivot.y == 0 || rectTransform.pivot.y == 1)
			{
				pivotY = 1;
			}


			Vector2 ret = Vector2.zero;

			Vector2 size = rectTransform.sizeDelta;
			Vector2 viewSize = WindowsManager.Instance.ViewSize;

			// bounds holds the view's left, top, right and bottom. pivotX is used on both axes, so
			// each value is half the view size.
			Vector4 bounds = new Vector4(-(viewSize.x * pivotX), (viewSize.y * pivotX), (viewSize.x * pivotX), -(viewSize.y * pivotX));
			
			// For example, with a 1000×600 view, a 200×100 tooltip and pivot y 0, x is clamped to
			// −400…400 and y to −200…200.
			Vector4 limits = new Vector4(bounds.x+ (size.x * pivotX), bounds.y - (size.y * pivotY) , bounds.z - (size.x * pivotX), bounds.w + (size.y * pivotY));

			ret = targetPosition;

			ret.x = Mathf.Clamp(ret.x, limits.x, limits.z);
			ret.y = Mathf.Clamp(ret.y, limits.w, limits.y);

			return ret;
		}
		#endregion
	}
}
