/*
 * Shows one tooltip at a time on the dialogue layer, placed over a world position and kept on
 * screen. ShowStatsTooltip hides any current tooltip, adds the new one to the canvas, converts the
 * target to UI coordinates and applies YOffset. When the offset is positive it flips the pivot and
 * arrow so the tooltip opens upward. It then clamps the position to the view and shifts the arrow
 * by the clamped distance so it still points at the target. The static CURRENT_TOOLTIP records
 * which tooltip is up, and Update hides it on a touch end, a touch drag or a mouse release.
 */
using UnityEngine;
using BELNEZA.Keystone.UI;
using TMPro;
using Hail.UI;

namespace Hail.UI
{
public class GlobalTooltipController : UIMonoBehaviour
{
    #region variables
    [SerializeField]
    private TextMeshProUGUI _Text;

    [SerializeField]
    private RectTransform _Arrow;

    /// <summary>
    /// Vertical offset in UI units added to the target point; a positive value also makes the
    /// tooltip grow upward from its bottom edge.
    /// </summary>
    internal float YOffset;
    #endregion  // variables

    #region properties
    //stats tooltip info
    public static GlobalTooltipController CURRENT_TOOLTIP;

    private RectTransform _rectTransform;
    public RectTransform RectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }
    #endregion // properties

    #region methods
    public void Init(string text)
    {
        if(_Text != null)
        {
            _Text.text = text;
        }
    }

    private void Update()
    {
        bool hasDragged = false;
        // Only the first touch is checked: a touch ending, or a move of at least one pixel on
        // either axis in a frame, hides CURRENT_TOOLTIP, which need not be this instance.
        if(Input.touchCount > 0)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if(Mathf.Abs(Input.GetTouch(0).deltaPosition.x) >= 1 || Mathf.Abs(Input.GetTouch(0).deltaPosition.y) >= 1)
                {
                    hasDragged = true;
                }
            }
            if(Input.GetTouch(0).phase == TouchPhase.Ended || hasDragged)
            {
                HideStatsTooltip();
            }
        }
        else if(Input.GetMouseButtonUp(0))
        {
            // Without touches, releasing the left mouse button hides it.
            HideStatsTooltip();
        }
    }
    #endregion // methods

    #region static methods
    public static void ShowStatsTooltip(GlobalTooltipController tooltip, Vector3 targetPosition)
    {
        if (CURRENT_TOOLTIP != null)
        {
            // Any shown tooltip is removed first, including this same one when it is shown again.
            HideStatsTooltip();
        }

        if (tooltip == null)
        {
            return;
        }

        WindowsManager.AddToCanvas(tooltip.gameObject, UILayer.DIALOGUE);
        Vector2 viewPos = WindowsManager.ScreenPointToUIRect(WindowsManager.WorldToUIScreen(targetPosition));
        viewPos.y += tooltip.YOffset;

        // reverse orientation to prevent clipping bottom
        if (tooltip.YOffset > 0f)
        {
            // With the pivot at bottom centre the rect extends upward from the offset point, and
            // ClampTargetPosition allows for that pivot.
            tooltip.RectTransform.pivot = new Vector2(0.5f, 0);

            if (tooltip._Arrow != null)
            {
                // The arrow's y is mirrored and it is anchored to the bottom edge so it sits below
                // the upward-opening tooltip.
                tooltip._Arrow.anchoredPosition = new Vector2(tooltip._Arrow.anchoredPosition.x, -tooltip._Arrow.anchoredPosition.y);
                tooltip._Arrow.anchorMin = new Vector2(0.5f, 0);
                tooltip._Arrow.anchorMax = new Vector2(0.5f, 0);
                tooltip._Arrow.localScale = Vector3.one;
            }
        }

        tooltip.RectTransform.anchoredPosition = ClampTargetPosition(viewPos, tooltip.RectTransform);

        // arrow is expected to point to the target
        // so even if the tooltip is moved on x axis due to clamping,
        // keep the arrow in place and point correctly to the target
        if (tooltip._Arrow != null)
        {
            // E.g. a target x of 500 clamped to 400 gives xDiff 100, which moves the arrow 100
            // right within the tooltip so it stays over the target.
            float xDiff = viewPos.x - tooltip.RectTransform.anchoredPosition.x;

            Vector2 position = tooltip._Arrow.anchoredPosition;
            position.x += xDiff;

            tooltip._Arrow.anchoredPosition = position;
        }

        CURRENT_TOOLTIP = tooltip;
    }

    public static void HideStatsTooltip()
    {
        if (CURRENT_TOOLTIP != null)
        {
            WindowsManager.RemoveFromCanvas(CURRENT_TOOLTIP.gameObject);
            CURRENT_TOOLTIP = null;
        }
    }

    /// <summary>
    /// Keeps the whole rect inside the view centred on zero, allowing for the rect's pivot.
    /// </summary>
    private static Vector2 ClampTargetPosition(Vector2 targetPosition, RectTransform rectTransform)
    {
        // E.g. a 1080x1920 view with a 300x200 rect and pivot (0.5, 0) gives x in [-390, 390] and
        // y in [-960, 760], so a target of (500, 800) becomes (390, 760).
        float scaler = 0.5f;

        Vector2 returnTargetPos = Vector2.zero;
        Vector2 toolTipRect = rectTransform.sizeDelta;
        Vector2 viewRect = WindowsManager.Instance.ViewSize;
        // The view's edges are packed as (left, top, right, bottom) in coordinates centred on
        // zero.
        Vector4 tooltipStatsClampBoundsDelta = new Vector4(-(viewRect.x * scaler),
               viewRect.y * scaler, viewRect.x * scaler, -(viewRect.y * scaler));
        Vector2 pivot = rectTransform.pivot;
        // Each edge moves inward by the part of the rect on that side of the pivot.
        Vector4 tootipStatsClampBoundsDelta = new Vector4(tooltipStatsClampBoundsDelta.x + toolTipRect.x * pivot.x,
            tooltipStatsClampBoundsDelta.y - toolTipRect.y * (1f - pivot.y),
            tooltipStatsClampBoundsDelta.z - toolTipRect.x * (1f - pivot.x),
            tooltipStatsClampBoundsDelta.w + toolTipRect.y * pivot.y);

        returnTargetPos = targetPosition;
        returnTargetPos.x = Mathf.Clamp(returnTargetPos.x, tootipStatsClampBoundsDelta.x, tootipStatsClampBoundsDelta.z);
        returnTargetPos.y = Mathf.Clamp(returnTargetPos.y, tootipStatsClampBoundsDelta.w, tootipStatsClampBoundsDelta.y);

        return returnTargetPos;
    }
    #endregion // static methods
}
}
