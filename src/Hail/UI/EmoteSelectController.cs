/*
 * Builds the emote picker panel from game data and turns a picked emote into a send or a local
 * event. Awake creates one button per emote entry: icon buttons when an emote has a prefab, text
 * buttons otherwise. Icon buttons go into one row, and text buttons are split across two rows.
 * Each button reports its list index back to OnClickEmote, which looks the entry up again in
 * _emoteDataList. The panel only accepts raycasts between the end of its intro animation and the
 * next close, mute, unmute or emote click. Mute and unmute set a static flag on
 * EmoteDisplayController and swap which of the two buttons is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;

namespace Hail.UI {
    public class EmoteSelectController : MonoBehaviour {

        private const string ANIM_IN    = "EmoteTabIn";
		private const string ANIM_OUT   = "EmoteTabOut";

        [SerializeField]
        private Animation _PanelAnim;

        [SerializeField]
        private CanvasGroup _PanelCanvasGroup;

        [SerializeField]
        private GameObject _MuteButton;

        [SerializeField]
        private GameObject _UnmuteButton;

        [SerializeField]
        private Transform _IconsRow;

        [SerializeField]
        private Transform _TextRow1;

        [SerializeField]
        private Transform _TextRow2;

        /// <summary>
        /// Emote entries in game data order; a button's index is its position in this list, so
        /// OnClickEmote can map it back to the entry.
        /// </summary>
        private List<PvPEmotesData> _emoteDataList;
		
		private void Awake() {
            // Sampling the intro at time zero puts the panel into the first frame of its intro
            // pose before it is ever shown.
            _PanelAnim.SampleAtTime(ANIM_IN, 0.0f);

            // prevent interaction while the panel is hidden
            _PanelCanvasGroup.blocksRaycasts = false;

            if (GamedataManager.Instance == null) {
                return;
            }
            // If either the data manager or the item list is missing, no buttons are built and
            // _emoteDataList may stay null, which OnClickEmote checks for.
            _emoteDataList = GamedataManager.Instance.Gamedata.PvPEmotesData.Items;

            if (_emoteDataList == null) {
                return;
            }

            List<GameObject> iconEmotes = new List<GameObject>();
            List<GameObject> textEmotes = new List<GameObject>();

            for (int i = 0; i < _emoteDataList.Count; ++i) {
                PvPEmotesData emote = _emoteDataList[i];

                // An emote with a prefab counts as an icon emote even if it also has a
                // localisation id; the text button is used only when there is no prefab.
                string prefabLoc = string.Empty;
                if (!string.IsNullOrEmpty(emote.EmotePrefab)) {
                    prefabLoc = "Hail/1.0_Battle/Emotes/BtnEmoteIcon";
                } else if (!string.IsNullOrEmpty(emote.EmoteLocId)) {
                    prefabLoc = "Hail/1.0_Battle/Emotes/BtnEmoteText";
                }

                GameObject prefab = UIPrefabsManager.Load(prefabLoc, absolutePath: false, instantiate: true);
                if (prefab == null) {
                    continue;
                }

                // The chosen prefab path, not the emote data, decides the row, so anything that is
                // not an icon button is grouped with the text buttons.
                if (prefabLoc.Equals("Hail/1.0_Battle/Emotes/BtnEmoteIcon")) {
                    iconEmotes.Add(prefab);
                }
                else {
                    textEmotes.Add(prefab);
                }
                
                EmoteButtonController emoteButton = prefab.GetComponent<EmoteButtonController>();
                if (emoteButton == null) {
                    continue;
                }

                // Passing the loop index i, not the emote Id, ties the button to this list slot.
                emoteButton.Init(i, emote, OnClickEmote);
            }

            // add button prefabs to row parents
            for (int i = 0; i < iconEmotes.Count; ++i) {
                iconEmotes[i].transform.SetParent(_IconsRow, false);
            }
            // Text buttons are split by integer half: with 5 text emotes, 5 / 2 = 2, so indices 0
            // and 1 go to _TextRow1 and indices 2 to 4 go to _TextRow2.
            for (int i = 0; i < textEmotes.Count; ++i) {
                // assumes two rows
                if (i < textEmotes.Count / 2) {
                    textEmotes[i].transform.SetParent(_TextRow1, false);
                }
                else {
                    textEmotes[i].transform.SetParent(_TextRow2, false);
                }
            }
        }

        /// <summary>
        /// Raycasts are turned on only in the completion callback, so taps during the intro
        /// animation are ignored.
        /// </summary>
        public void ShowPanel() {
            StartCoroutine(_PanelAnim.PlayWithCallback(ANIM_IN, () => {
                _PanelCanvasGroup.blocksRaycasts = true;
            }));
        }

        /// <summary>
        /// Raycasts are blocked before the outro starts, so the panel cannot be clicked while it
        /// animates out.
        /// </summary>
        public void OnClickClose() {
            _PanelCanvasGroup.blocksRaycasts = false;
            _PanelAnim.Play(ANIM_OUT);
        }

        /// <summary>
        /// Closes the panel first, then sets the shared static mute flag read by
        /// EmoteDisplayController and shows the unmute button in place of the mute button.
        /// </summary>
        public void OnClickMute() {
            OnClickClose();

            EmoteDisplayController.MUTE_EMOTES = true;
            _MuteButton.SetActive(false);
            _UnmuteButton.SetActive(true);
        }

        public void OnClickUnmute() {
            OnClickClose();

            EmoteDisplayController.MUTE_EMOTES = false;
            _MuteButton.SetActive(true);
            _UnmuteButton.SetActive(false);
        }

        /// <summary>
        /// Closes the panel the same way OnClickClose does, even when the index turns out to be
        /// invalid.
        /// </summary>
        private void OnClickEmote(int index) {
            _PanelCanvasGroup.blocksRaycasts = false;
            _PanelAnim.Play(ANIM_OUT);

            // Guards against a null list and indices past its end before reading the entry.
            if (_emoteDataList == null || index >= _emoteDataList.Count) {
                return;
            }

            // In PvP the emote Id goes to the PvP service; in other game types it is broadcast
            // locally as an EMOTE_MESSAGE event marked as coming from the player.
            if (HailGame.Instance.GameType == HailGame.GameTypes.PVP) {
                ClientManager.Instance.HailPVPService.SendEmote(_emoteDataList[index].Id);
            }
            else {
                EmoteInfo eventEmote = new EmoteInfo();
                eventEmote.EmoteId = _emoteDataList[index].Id;
                eventEmote.IsPlayer = true;

                BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("EMOTE_MESSAGE", eventEmote);
            }
        }
    }
}
