/*
 * Shows one news post's localized title and message in a scroll area. The scroll goes back to the
 * top when a post is loaded and again when the messaging popup intro completes.
 */
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class NewsViewController : UIMonoBehaviour
    {
        [SerializeField] private ScrollRect _Scroll;
        [SerializeField] private TextMeshProUGUI _Title;
        [SerializeField] private TextMeshProUGUI _Message;

        public void Init(NewsData data)
        {
            if (_Title != null)
            {
                _Title.text = LocalizationProvider.Localize(data.Title);
            }
            if (_Message != null)
            {
                _Message.text = LocalizationProvider.Localize(data.Message);
            }

            ResetScroll();
        }

        private void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener("ON_MESSAGING_POPUP_INTRO_COMPLETE", ResetScroll);
        }

        private void OnDisable()
        {
            // This disable is undone by ResetScroll, which turns the ScrollRect back on.
            _Scroll.enabled = false;
            GameEventsManager.Instance.UnregisterListener("ON_MESSAGING_POPUP_INTRO_COMPLETE", ResetScroll);
        }

        private void ResetScroll()
        {
            _Scroll.enabled = true;

            if (_Scroll != null)
            {
                // A normalized position of (1, 1) puts the content at its top-left.
                _Scroll.normalizedPosition = Vector2.one;
            }
        }
    }
}
