/*
 * Fills a container with reward widgets in a fixed order: an optional replay button for replay
 * games, then one widget per reward except star chests, then a chest-slots-full notice. The replay
 * button clones the current game's data and first switches to a transition mode, whose ready
 * callback starts Hail mode with the clone. If there is no game data, a callout reports instead
 * that the replay is not available.
 */
using System;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
    public class RewardGroupController : UIMonoBehaviour
    {
        [SerializeField] GameObject _ResultsLabel;
        [SerializeField] Transform _Container;

        public void Init(HailGame.GameTypes gameType, List<IConsumable> rewards, bool showChestFull)
        {
            if (_ResultsLabel != null)
            {
                // The label depends on the raw reward count, before star chests are skipped, so a
                // list holding only star chests still shows the label.
                _ResultsLabel.SetActive(rewards != null && rewards.Count > 0);
            }

            // The replay widget is added before the empty-list early return, so it appears even
            // when there are no rewards.
            if (gameType == HailGame.GameTypes.REPLAY)
            {
                var replayController = UIPrefabsManager.Load<RewardWidgetController>("Hail/1.0_Battle/RewardWidget");
                replayController.Init(new RewardWidgetController.ViewConfig
                {
                    IconPath ="icon_button_play",
                    MainText = LocalizationProvider.Localize("ID_GLOBAL_REPLAY"),
                    OnClick = OnClickReplay
                });
                replayController.transform.SetParent(_Container, false);
            }

            // This return also skips the chest-full notice, so that notice only appears when at
            // least one reward exists.
            if (rewards == null || rewards.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                // Rewards whose ID contains "star_chest_" get no widget of their own.
                if (rewards[i].GetID().Contains("star_chest_"))
                {
                    continue;
                }
                var rewardController = UIPrefabsManager.Load<RewardWidgetController>("Hail/1.0_Battle/RewardWidget");
                rewardController.Init(rewards[i]);
                rewardController.transform.SetParent(_Container, false);
            }

            if (showChestFull)
            {
                var rewardController = UIPrefabsManager.Load<RewardWidgetController>("Hail/1.0_Battle/RewardWidget");
                rewardController.Init(new RewardWidgetController.ViewConfig
                {
                    IconPath = "icon_chestfull",
                    MainText = LocalizationProvider.Localize("ID_GLOBAL_CHEST_SLOTS_FULL")
                });
                rewardController.transform.SetParent(_Container, false);
            }
        }

        void OnClickReplay()
        {
            HailMode.HailData replayData = HailGame.Instance.GameData;
            HailMode.HailData clonedData = null;
            if(replayData != null) {
                clonedData = replayData.Clone();
                // Replay commands are rebuilt on the clone, which is passed by ref so the call can
                // replace the instance that later goes to the mode.
                HailReplayManager.CreateCommandsFromList(ref clonedData, clonedData.ReplayCommands);
            }
            if (clonedData != null)
            {
                Action onReady = () =>
                {
                    GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMode, clonedData);
                };
                var transitionConfig = new TransitionMode.Config {OnReady = onReady};
                // The transition mode runs first, and its OnReady callback switches to Hail mode
                // with the cloned data.
                GameModeManager.Instance.SetMode(GameModeManager.GameModeType.TransitionMode, transitionConfig);

            }
            else
            {
                GlobalCalloutsController.ShowCallout(
                    LocalizationProvider.Localize("ID_ERROR_REPLAY_NOT_AVAILABLE"),
                    gameObject.transform.position, "Hail/0.0_Global/HudTextCallout", null);
            }
        }
    }
}
