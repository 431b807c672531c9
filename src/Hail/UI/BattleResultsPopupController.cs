/*
 * Popup window that shows one finished match by filling its single history cell, at index 0, with
 * the given match info; nothing is shown when no cell is assigned.
 */
using System;
using UnityEngine;

using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

using BELNEZA;
using BELNEZA.Client;

namespace Hail.UI
{
public class BattleResultsPopupController : WindowController
{
    [SerializeField] private MatchHistoryCellController _HistoryCell = null;

    public void Init(MatchInfo matchInfo)
    {
        if (_HistoryCell != null)
        {
            MatchHistoryCellController.MatchCellInfo info = new MatchHistoryCellController.MatchCellInfo 
                { Index = 0, matchInfo = matchInfo };
            _HistoryCell.Init(info);
        }
    }
}

}
