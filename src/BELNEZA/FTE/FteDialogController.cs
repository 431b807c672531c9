/*
 * Drives the tutorial speech panel: a presenter portrait plus a title and message box, each with
 * its own legacy Animation. Init fills localized text, replays the presenter entrance only when
 * the portrait id changes, always replays the dialog entrance, and sets HasDialog. Clicks run the
 * continue callback stored by Init. EndDialog snaps both parts to the end of their exit clips and
 * resets the speaker, so the next Init replays the presenter entrance. ToggleHitBox shows or hides
 * a child named ButtonHitBox.
 */
using System;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BELNEZA.FTE
{
    public class FteDialogController : MonoBehaviour
    {
        private const string ANIM_PRESENTER_IN = "FTEPresenterIn";
        private const string ANIM_PRESENTER_OUT = "FTEPresenterOut";
        private const string ANIM_DIALOG_IN = "FTEDialogueIn";
        private const string ANIM_DIALOG_OUT = "FTEDialogueOut";

        [SerializeField]
        private Image _Presenter;

        [SerializeField]
        private TextMeshProUGUI _Title;

        [SerializeField]
        private TextMeshProUGUI _Message;

        [SerializeField]
        private Animation _PresenterAnim;

        [SerializeField]
        private Animation _DialogAnim;

        public bool HasDialog { get; private set; }

        private Action _onContinue;

        private Transform _hitBox;

        private string _currentSpeaker = string.Empty;

        private void Awake()
        {
            // May be null if no such child exists; ToggleHitBox checks for that.
            _hitBox = transform.Find("ButtonHitBox");
            // Both parts are posed at the first frame of their entrance clips before any dialog
            // has been shown.
            _PresenterAnim.SampleAtTime(ANIM_PRESENTER_IN, 0);
            _DialogAnim.SampleAtTime(ANIM_DIALOG_IN, 0);
        }

        /// <summary>
        /// A null data leaves the previous text, callback and HasDialog untouched.
        /// </summary>
        public void Init(FTEData data, Action onContinue)
        {
            if (data == null)
            {
                return;
            }
            _onContinue = onContinue;
            _Title.text = LocalizationManager.Instance.Localize(data.SpeakerId);
            _Message.text = LocalizationManager.Instance.Localize(data.DialogueId);

            // The same portrait id keeps the presenter on screen without replaying its entrance,
            // so two lines in a row from one portrait animate only the dialog box. A null portrait
            // id is stored as empty, and because empty never equals null, consecutive null
            // portraits each replay the entrance.
            if (!_currentSpeaker.Equals(data.PortraitId))
            {
                _PresenterAnim.Stop();
                _PresenterAnim.Play(ANIM_PRESENTER_IN);
                _currentSpeaker = data.PortraitId;
                if (_currentSpeaker == null)
                {
                    _currentSpeaker = string.Empty;
                }
            }

            // Stop before Play restarts the entrance from its beginning, even if it was mid-play.
            _DialogAnim.Stop();
            _DialogAnim.Play(ANIM_DIALOG_IN);

            HasDialog = true;
        }

        public void OnClick()
        {
            // Without a callback from Init, clicks do nothing and play no sound.
            if (_onContinue != null)
            {
                AudioManager.Instance.PlayFromAudioBank("ui_click");
                _onContinue();
            }
        }

        public void EndDialog()
        {
            _PresenterAnim.Stop();
            // Sampling each exit clip at its full length jumps straight to the end pose without
            // visible playback.
            _PresenterAnim.SampleAtTime(ANIM_PRESENTER_OUT, _PresenterAnim[ANIM_PRESENTER_OUT].length);
            _DialogAnim.Stop();
            _DialogAnim.SampleAtTime(ANIM_DIALOG_OUT, _DialogAnim[ANIM_DIALOG_OUT].length);
            HasDialog = false;
            // Cleared so that the next Init always replays the presenter entrance.
            _currentSpeaker = string.Empty;
        }

        public void ToggleHitBox(bool on)
        {
            if (_hitBox == null)
            {
                return;
            }
            _hitBox.gameObject.SetActive(on);
        }
    }
}
