/*
 * Fills one quest leaderboard row. The base player-cell setup runs first, then guild management is
 * switched off, the count label is localized from the count type and the count is shown as a plain
 * number.
 */
using BELNEZA.Client.Service;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class QuestLeaderboardCellController : PlayerCellController
    {
        [SerializeField]
        Image _RewardIcon;

        [SerializeField]
        TextMeshProUGUI _CountType;

        [SerializeField]
        TextMeshProUGUI _Count;

        public void Init(GuildLeaderboard playerInfo, string countType, int count)
        {
            Init(playerInfo, false);
            // Set after the base Init, so this value holds whatever that call set.
            _allowGuildManagement = false;
            _CountType.text = LocalizationProvider.Localize("ID_QUEST_COUNTER_" + countType);
            _Count.text = count.ToString();
        }
    }
}
