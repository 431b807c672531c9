/*
 * Runs the matchmaking wait window. Init plays search music, shows the league icon and three
 * random tips, and sends a match request with the equipped towers, abilities and cards. When the
 * server acknowledges the request, an estimated wait may be shown and a max-wait coroutine starts;
 * if it runs out, an alert appears and the search is cancelled. The request's result callback
 * stops that coroutine, then either cancels on error or hands the response to the match-found
 * callback. Cancelling sends a cancel request, runs the cancel callback, restores level music and
 * closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using UI;
using UnityEngine;

namespace Hail.UI
{
    public class SearchOpponentController : WindowController
    {
        [SerializeField] UnityEngine.UI.Image _LeagueIcon;
        [SerializeField] TMPro.TextMeshProUGUI _TipText;
        [SerializeField] TMPro.TextMeshProUGUI _WaitTime;
        private string[] _tips;
        /// <summary>
        /// The number of tips drawn. The tip array is sized from this value.
        /// </summary>
        private int _tipsAmount = 3;
        private int _currentTip;
        /// <summary>
        /// Only a default. Init replaces it with the "match_making_wait_seconds" constant, which
        /// itself falls back to 30.
        /// </summary>
        private int _maxWaitSeconds = 30;

        System.Action<HailMatchFoundResponse> _onMatchFound;
        System.Action _onCancel;

        public void Init(PvpLeagueData leagueData, System.Action<HailMatchFoundResponse> onMatchFound, System.Action onCancel)
        {
            AudioManager.Instance.PlayMusic("AudioEvent_menu_findmatch.prefab", 1f);
            _onMatchFound = onMatchFound;
            _onCancel = onCancel;
            _LeagueIcon.sprite = Hail.UI.UIPrefabsManager.LoadSprite("Hail/CommonIcons/Leagues/" + leagueData.Id);
            SetupTips();
            _WaitTime.gameObject.SetActive(false);
            _maxWaitSeconds = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("match_making_wait_seconds", 30);

            ClientManager.Instance.HailPVPService.SendMatchRequest((err, response) =>
            {
                // Stops the max-wait coroutine first, so the timeout alert cannot fire after a
                // result has arrived.
                StopAllCoroutines();
                if (err != null)
                {
                    OnClickCancel();
                    return;
                }
                if (_onMatchFound != null)
                {
                    _onMatchFound(response);
                }

            }, CardManager.Instance.GetEquippedTowers(), CardManager.Instance.GetEquippedAbilities(), CardManager.Instance.GetEquippedCards(), (requestInfo) => {
                // start countdown.
                if (requestInfo != null && requestInfo.wait_time > 0)
                {
                    _WaitTime.gameObject.SetActive(true);
                    // wait_time is read as seconds.
                    System.TimeSpan span = System.TimeSpan.FromSeconds(requestInfo.wait_time);
                    string time = span.GetFormattedTime(2);
                    _WaitTime.text = string.Format(LocalizationProvider.Localize("ID_ESTIMATED_WAIT_TIME"), time);
                }


                // The max-wait timer starts only once the request is acknowledged, even when no
                // positive wait_time came with it.
                StartCoroutine(MaxWaitTimerRoutine());
            });
        }

        IEnumerator MaxWaitTimerRoutine()
        {
            // With the default of 30, the alert appears 30 seconds after acknowledgement unless a
            // result arrives first.
            yield return new WaitForSeconds(_maxWaitSeconds);
            var alertConfig = new Alert.Config
            {
                Title = LocalizationManager.Instance.Localize("ID_ERROR_FIND_MATCH_TITLE"),
                Message = LocalizationManager.Instance.Localize("ID_ERROR_FIND_MATCH_MESSAGE"),
                UILayer = UILayer.POPUP
            };
            Alert.Show(alertConfig);
            OnClickCancel();
        }

        public void OnDestroy()
        {
            _LeagueIcon.sprite = null;
        }

        void SetupTips()
        {
            _tips = new string[_tipsAmount];
            // Candidate tips are localization entries whose ID starts with the tooltip prefix
            // constant.
            List<LocalizationData> tips = GamedataProvider.Gamedata.Localization.Items.FindAll(
                loc => loc.ID.StartsWith(GamedataProvider.Gamedata.Constants.GetStringConstant("tooltip_id_prefix"))
              );
            if (tips.Count >= _tipsAmount)
            {
                for (int i = 0; i < _tips.Length; i++)
                {
                    // The integer Random.Range excludes its upper bound, so the index lies in
                    // 0..Count-2. With 5 candidates, the first pick is 0..3. Each picked entry is
                    // removed, so no tip repeats.
                    int index = UnityEngine.Random.Range(0, tips.Count - 1);
                    _tips[i] = LocalizationProvider.Localize(tips[index].ID);
                    tips.RemoveAt(index);
                }
            }
            else
            {
                // Used when fewer than three prefixed tips exist. It draws the same way from the
                // battle loading-screen tooltips.
                List<LocalizationData> loadingScreenTips = GamedataProvider.Gamedata.Localization.Items.FindAll(
                loc => loc.ID.StartsWith(GamedataProvider.Gamedata.Constants.GetNormalBattleLoadingTooltip())
              );
                for (int i = 0; i < _tips.Length; i++)
                {
                    int index = UnityEngine.Random.Range(0, loadingScreenTips.Count - 1);
                    _tips[i] = LocalizationProvider.Localize(loadingScreenTips[index].ID);
                    loadingScreenTips.RemoveAt(index);
                }
            }

            UpdateTip();
        }

        public void NextTip()
        {
            // Wraps from the last tip back to the first. PreviousTip wraps the other way, from the
            // first tip to the last.
            if (_currentTip + 1 >= _tips.Length)
            {
                _currentTip = 0;
            }
            else
            {
                _currentTip++;
            }

            UpdateTip();
        }

        public void PreviousTip()
        {
            if (_currentTip - 1 < 0)
            {
                _currentTip = _tips.Length - 1;
            }
            else
            {
                _currentTip--;
            }

            UpdateTip();
        }

        private void UpdateTip()
        {
            if (_TipText != null)
            {
                _TipText.text = _tips[_currentTip];
            }
        }

        public void OnClickCancel()
        {
            StopAllCoroutines();
            // The cancel request's result is ignored, and the window closes right away.
            ClientManager.Instance.HailPVPService.SendMatchRequestCancel(delegate () { });
            if (_onCancel != null)
            {
                _onCancel();
            }
            AudioManager.Instance.PlayCurrentLevelMusic();
            Close();
        }
    }
}
