/*
 * Shows a single notification banner. PlayNotification puts the icon sprite and text in place,
 * then plays the notifier animation as a coroutine and calls the completion callback when it ends.
 * Start samples the animation at time zero so the banner sits at its first frame before any play.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;
using Hail;
using Hail.UI;
using BELNEZA.Keystone;

namespace Hail
{
public class GlobalNotifierController : MonoBehaviour
{
    #region variables
    private const string ANIM_NOTIFY = "Global_NotifierTop";

    [SerializeField]
    private Animation _NotifierAnim;

    [SerializeField]
    private Image _NotifierIcon;

    [SerializeField]
    private TextMeshProUGUI _NotifierText;
    #endregion  // variables

    #region unity methods
    private void Start()
    {
        _NotifierAnim.SampleAtTime(ANIM_NOTIFY, 0);
    }
    #endregion // unity methods

    #region methods
    public void PlayNotification(NotificationInfo notification, Action onComplete)
    {
        _NotifierIcon.sprite = UIPrefabsManager.LoadSprite(notification.Icon);
        _NotifierText.text = notification.Text;

        StartCoroutine(_NotifierAnim.PlayWithCallback(ANIM_NOTIFY, () =>
        {
            // A null onComplete is allowed; the animation still plays to its end.
            if(onComplete != null)
            {
                onComplete();
            }
        }));
    }

	#endregion 	//methods
}
}
