/*
 * Shows emotes above the player and the opponent. OnEmote takes an EmoteInfo, looks up the emote
 * data by id and calls ShowEmote, which restarts that side's coroutine to show text or an icon for
 * the emote's time. A per-match limit read from game constants caps emotes: the player's panel
 * refuses with a callout once the limit is reached, and opponent emotes past it are dropped. The
 * static mute flag, reset in Awake, hides incoming opponent emotes.
 */
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Keystone;
using BELNEZA.Client.Gamedata;
using System;
using System.Collections;

namespace Hail.UI
{
public class EmoteInfo
{
    public bool IsPlayer = false;
    public string EmoteId = null;
}

public class EmoteDisplayController : MonoBehaviour
{
    public const string EMOTE_MESSAGE = "EMOTE_MESSAGE";
    /// <summary>
    /// Static, so it is shared by every instance; Awake resets it to false for each new display.
    /// </summary>
    public static bool MUTE_EMOTES = false;

    [SerializeField] private EmoteSelectController _EmotePanel = null;
    [SerializeField] private UserEmoteController _OpponentEmote = null;
    [SerializeField] private UserEmoteController _PlayerEmote = null;

    private IEnumerator _opponentRoutine = null;
    private IEnumerator _playerRoutine = null;

    private const string EMOTE_LIMIT_CONST_ID = "emote_limit_per_match";
    private const string EMOTE_LIMIT_CALLOUT = "ID_EMOTE_LIMIT_PER_MATCH_MET";
    private int _emoteLimit = 0;
    private int _playerEmoteCount = 0;
    private int _opponentEmoteCount = 0;

    private void Awake() 
    {
        _OpponentEmote.ResetAnim();
        _PlayerEmote.ResetAnim();

        MUTE_EMOTES = false;
        // Defaults to 0 when the constant is missing; then 0 >= 0 holds, so the panel always shows
        // the limit callout and every opponent emote is dropped.
        _emoteLimit = GamedataManager.Instance.Gamedata.Constants.GetIntConstant(EMOTE_LIMIT_CONST_ID, 0);
    }

    public void ShowPanel()
    {
        // With a limit of 3, the panel opens for the first three player emotes and the callout
        // shows from then on.
        if (_playerEmoteCount >= _emoteLimit)
        {
            Vector2 pos = GlobalCalloutsController.GetPresetPosition(
                GlobalCalloutsController.PresetPosition.MIDDLE);
            GlobalCalloutsController.ShowCallout(
                LocalizationManager.Instance.Localize(EMOTE_LIMIT_CALLOUT), pos, "Hail/0.0_Global/HudTextCallout");
        }
        else
        {
            _EmotePanel.ShowPanel();
        }
    }

    public void ShowEmote(bool isPlayer, PvPEmotesData emoteData)
    {
        if (isPlayer)
        {
            // Any running player emote is stopped and replaced. The count rises on every call,
            // since the player limit is checked only in ShowPanel.
            _PlayerEmote.StopAnim();
            if (_playerRoutine != null)
            {
                StopCoroutine(_playerRoutine);
                _playerRoutine = null;
            }
            _playerRoutine = EmoteRoutine(isPlayer, emoteData);
            StartCoroutine(_playerRoutine);

            _playerEmoteCount++;
        }
        else
        {
            // The limit is checked before stopping, so a dropped emote leaves the current one on
            // screen.
            if (_opponentEmoteCount >= _emoteLimit)
            {
                return;
            }

            _OpponentEmote.StopAnim();
            if (_opponentRoutine != null)
            {
                StopCoroutine(_opponentRoutine);
                _opponentRoutine = null;
            }
            // When muted, the current opponent emote is stopped but nothing new is shown and the
            // count does not rise.
            if (MUTE_EMOTES)
            {
                return;
            }
            _opponentRoutine = EmoteRoutine(isPlayer, emoteData);
            StartCoroutine(_opponentRoutine);

            _opponentEmoteCount++;
        }
    }

    public void OnEmote(object emoteObject)
    {
        // Objects that are not EmoteInfo, and ids with no emote data, are ignored.
        EmoteInfo info = emoteObject as EmoteInfo;
        if (info == null)
        {
            return;
        }
        PvPEmotesData data    =  GamedataManager.Instance.Gamedata.PvPEmotesData.FindByPK(info.EmoteId);
        if (data == null)
        {
            return;
        }
        this.ShowEmote(info.IsPlayer, data);
    }

    /// <summary>
    /// Uses the player or opponent controller by side. A text id shows text; otherwise the prefab
    /// is shown as an icon, and with neither the routine ends without showing anything. After the
    /// emote's time in scaled seconds, it hides using the same text-or-icon flag.
    /// </summary>
    private IEnumerator EmoteRoutine(bool isPlayer, PvPEmotesData emoteData)
    {
        UserEmoteController controller = _OpponentEmote;
        if (isPlayer)
        {
            controller = _PlayerEmote;
        }
        bool isTextEmote = !String.IsNullOrEmpty(emoteData.EmoteLocId);
        if (isTextEmote)
        {
            // set text
            controller.SetText(
                LocalizationManager.Instance.Localize(emoteData.EmoteLocId));
        }
        else 
        {
            if (String.IsNullOrEmpty(emoteData.EmotePrefab))
            {
                yield break;
            }
            // get and load icon
            controller.SetIcon(emoteData.EmotePrefab);
        }
        controller.ShowEmote(isTextEmote);
        yield return new WaitForSeconds(emoteData.EmoteTime);
        controller.HideEmote(isTextEmote);
    }
}
}
