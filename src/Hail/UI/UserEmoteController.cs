/*
 * Drives one player's emote bubble, which has separate text and icon parts. Each part has its own
 * intro and outro animation. SetIcon replaces the shown icon with a fresh instance from the emote
 * prefab folder, and ResetAnim returns both parts to the first frame of their intros.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using BELNEZA.Keystone;

namespace Hail.UI {
    public class UserEmoteController : MonoBehaviour {

        private const string TEXT_ANIM_IN   = "EmotesTextIntro";
        private const string TEXT_ANIM_OUT  = "EmotesTextOutro";

        private const string ICON_ANIM_IN   = "EmotesAnimIntro";
        private const string ICON_ANIM_OUT  = "EmotesAnimOutro";

        [SerializeField]
        private Animation _TextAnim;

        [SerializeField]
        private Animation _IconAnim;

        [SerializeField]
        private TextMeshProUGUI _Text;

        [SerializeField]
        private Transform _IconGroup;

        private GameObject _iconPrefab;

        /// <summary>
        /// Sampling both intros at time zero puts the text and icon parts back into their starting
        /// pose.
        /// </summary>
        public void ResetAnim() {
            _TextAnim.SampleAtTime(TEXT_ANIM_IN, 0.0f);
            _IconAnim.SampleAtTime(ICON_ANIM_IN, 0.0f);
        }

        public void StopAnim() {
            _TextAnim.Stop();
            _IconAnim.Stop();
            ResetAnim();
        }

        public void SetText(string text) {
            if (_Text != null) {
                _Text.text = text;
            }
        }

        /// <summary>
        /// Destroys the previous icon instance before loading the new one, so at most one icon
        /// object from this method stays under _IconGroup. Passing false to SetParent makes the
        /// icon keep its local layout under the group.
        /// </summary>
        public void SetIcon(string prefab) {
            if (_iconPrefab != null) {
                Destroy(_iconPrefab);
            }
            _iconPrefab = UIPrefabsManager.Load("Hail/1.0_Battle/Emotes/" + prefab, absolutePath: false, instantiate: true);
            _iconPrefab.transform.SetParent(_IconGroup, false);
        }

        /// <summary>
        /// isText picks which part animates; the other part is left as it is.
        /// </summary>
        public void ShowEmote(bool isText) {
            if (isText) {
                _TextAnim.Play(TEXT_ANIM_IN);
            }
            else {
                _IconAnim.Play(ICON_ANIM_IN);
            }
        }

        public void HideEmote(bool isText) {
            if (isText) {
                _TextAnim.Play(TEXT_ANIM_OUT);
            }
            else {
                _IconAnim.Play(ICON_ANIM_OUT);
            }
        }
    }
}
