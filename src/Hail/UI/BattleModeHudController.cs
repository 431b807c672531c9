/*
 * Battle HUD for live play, built on the base HUD controller. Each override runs the base behavior
 * first, then forwards to the mana bar, loadout or spawn child controller, skipping any that are
 * unassigned. Init wires the children together: the loadout gets the spawn controller and a
 * selection callback, and the mana bar gets a tick callback that pushes current mana into the
 * loadout. Mana and ability timer updates apply only to the local player.
 */
using UnityEngine;

using static GameplayCommon;


namespace Hail.UI
{
    public class BattleModeHudController : BattleHudController
    {
        [SerializeField]
        GameObject _TrayObject;
        [SerializeField]
        BattleHudManaBarController _ManaBarController;
        [SerializeField]
        BattleHudLoadoutController _LoadoutController;
        [SerializeField]
        BattleHudSpawnController _SpawnController;

        [SerializeField]
        UserInfoController _OpponentInfo;

        public override void Init(Setup setup)
        {
            base.Init(setup);

            // Replays hide the card tray.
            if (HailGame.Instance.GameType == HailGame.GameTypes.REPLAY && _TrayObject != null)
                _TrayObject.SetActive(false);

            if (_ManaBarController != null)
                _ManaBarController.Init(HailGame.PlayerTags.PLAYER, setup.StartMana, setup.MaxMana, setup.ManaFillTime / 30f, TimeTick);

            if (_LoadoutController != null)
                _LoadoutController.Init(HailGame.PlayerTags.PLAYER, _SpawnController, setup.LoadoutTraySize, OnCardSelectionChange, () => { _LoadoutController.OnManaUpdate(setup.StartMana); }, true);

            _OpponentInfo.Init(OpponentConfig);
        }

        void TimeTick()
        {
            if (_LoadoutController != null)
            {
                _LoadoutController.OnManaUpdate(_ManaBarController.currentMana);
            }
        }

        public override void UpdateMana(BattleHudManaBarController.UpdateConfig config)
        {
            base.UpdateMana(config);

            if (config != null && config.owner == HailGame.PlayerTags.PLAYER && _ManaBarController != null)
                _ManaBarController.UpdateManaBar(config);
        }


        public override void UpdateLoadout()
        {
            base.UpdateLoadout();

            if (_LoadoutController != null)
                _LoadoutController.OnLoadoutUpdate();
        }

        /// <summary>
        /// Each change of selected card previews that card's mana cost on the bar.
        /// </summary>
        private void OnCardSelectionChange()
        {
            if(_ManaBarController != null)
            {
                var cost = _LoadoutController.CurrentManaCost;
                _ManaBarController.ShowManaPreview(cost);
            }
        }

        public override void AddNextCardToLoadoutQueue(HailGame.PlayerTags owner, CardData card, float cooldownSeconds)
        {
            base.AddNextCardToLoadoutQueue(owner, card, cooldownSeconds);

            if (_LoadoutController != null)
                _LoadoutController.AddNextCardToQueue(card, cooldownSeconds);
        }

        public override void IncreaseDropZone(bool left)
        {
            base.IncreaseDropZone(left);

            if (_SpawnController != null)
                _SpawnController.IncreaseDropZone(left);
        }

        public override void DecreaseAbilityTimer(HailGame.PlayerTags player, int ticks)
        {
            base.DecreaseAbilityTimer(player, ticks);

            if (player == HailGame.PlayerTags.PLAYER && _LoadoutController != null && _LoadoutController.AbilityCard != null)
                _LoadoutController.AbilityCard.DecreaseTimer(ticks);
        }

        protected override void OnIntroSequenceComplete()
        {
            base.OnIntroSequenceComplete();

            _LoadoutController.PlayIntro();
        }

        public override void CleanUpSpawn(string unitId)
        {
            base.CleanUpSpawn(unitId);

            if (_SpawnController != null)
                _SpawnController.CleanUpSpawn(unitId);
        }

        /// <summary>
        /// Debug helpers that write directly into the loadout's card slots and next-card queue.
        /// </summary>
        public void DebugSetCardSlot(int index, CardData data)
        {
            _LoadoutController.DebugSetCardSlot(index, data);
        }

        public void DebugSetNextCard(CardData data)
        {
            _LoadoutController.DebugSetNextCard(data);
        }
    }
}
