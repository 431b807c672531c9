/*
 * Keeps a player's mana count and mana-bar interval in step with the battle simulation and pushes
 * both to the HUD. Init takes starting mana and the ticks-per-mana interval from battle mode data,
 * else the simulation's data provider, else client constants. It then registers for AI events and
 * posts a first update. After that, OnAIEvent copies the owner's slot energy on energy-generation
 * events and replaces the interval on escalation events. Every change goes out through
 * SendManaUpdate as a MANA_UPDATE HUD event. ManaThreshold is static, so the interval is shared by
 * every controller.
 */
using UnityEngine;

using BELNEZA.Simulation;
using Hail.UI;

namespace Hail
{
    public class ManaController : MonoBehaviour, IAIEventListener
    {
        int _mana = 0;
        public int Mana { get { return _mana; } }
        private int _prevMana;

        internal const int MAX_MANA = 10;
        /// <summary>
        /// Static, so the last Init or ENERGY_ESCALATION event sets it for all players at once.
        /// </summary>
        public static float ManaThreshold { get; private set; } // how many ticks needed to gain mana

        int _manaFillTime;
        float _initialThreshold;
        float _manaBarTimer;

        bool _init = false;

        HailPlayer _owner;

        public void Init(HailPlayer owner)
        {
            if (HailGame.Instance != null && HailGame.Instance.BattleModeData != null)
            {
                _mana = HailGame.Instance.BattleModeData.InitialMana;
            }
            else if (BELNEZA.Simulation.AISystem.Instance != null)
            {
                 _mana = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetInitialManaForPlayer();
            }
            else
            {
                 _mana = BELNEZA.Client.GamedataManager.Instance.Gamedata.Constants.GetConstantIntByID("initial_mana");
            }
           
            // Reads ManaThreshold before this Init assigns it below, so it sees the value left by
            // any earlier Init, or 0 on the first one.
            _manaBarTimer = _mana * ManaThreshold;

            _owner = owner;
             
            // Subscribes to every AI event type; OnAIEvent itself picks out the two energy events
            // it handles.
            AIEventManager.Instance.RegisterForAllEvents(this);

            if (HailGame.Instance != null && HailGame.Instance.BattleModeData != null)
            {
                ManaThreshold = HailGame.Instance.BattleModeData.ManaInterval;
            }
            else if (BELNEZA.Simulation.AISystem.Instance != null)
            {
                ManaThreshold = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetManaInterval();
            }
            else
            {
                ManaThreshold = BELNEZA.Client.GamedataManager.Instance.Gamedata.Constants.GetConstantIntByID("mana_threshold");
            }

            // A zero interval from any source falls back to 3 ticks per mana, so a missing
            // constant still gives a usable bar.
            if(ManaThreshold == 0.0f)
            {
				ManaThreshold = 3f;
            }
            _initialThreshold = ManaThreshold;

            // Must run after _owner is assigned, since SendManaUpdate reads _owner.Owner.
            SendManaUpdate();     
            _init = true;
        }

        public void StartEscalation()
        {
            BELNEZA.Client.Gamedata.BattleModesData battleModeData = BELNEZA.Client.GamedataManager.Instance.Gamedata.BattleModes.FindByPK(HailGame.Instance.BattleModeType);
            
            SendManaUpdate();
        }

        #region IAIEventListener implementation

        public void OnAIEvent(AIEvent e)
        {
            if(e.EventType == AIEvent.AIEventTypes.ENERGY_GENERATION)
			{
                AISystem.State state = e.Arg as AISystem.State;
                // Events whose Arg is not an AISystem.State are ignored and change nothing.
                if (state == null)
                    return;

                _prevMana = _mana;
                // Takes the simulation's displayEnergy for this player's slot rather than counting
                // mana locally.
                _mana = state.GetAIPlayerForSlot(_owner.Slot).displayEnergy;
				// Posts only on a real change, so repeated generation ticks at the same value send
				// no HUD events.
				if(_mana != _prevMana)
				{
					SendManaUpdate();
				}   
			}
            else if (e.EventType == AIEvent.AIEventTypes.ENERGY_ESCALATION)
            {
                // Unboxes Arg as an int; any other payload type throws InvalidCastException here.
                ManaThreshold = (int)e.Arg;
                SendManaUpdate();
            }
        }

		#endregion

        // send ticks until next point has been reached
        private void SendManaUpdate()
        {
            BattleHudManaBarController.UpdateConfig battleBarConfig = new BattleHudManaBarController.UpdateConfig();
            battleBarConfig.owner = _owner.Owner;
            battleBarConfig.currentMana = _mana;
            // Read from the static property, so it carries the latest shared interval.
            battleBarConfig.ticksPerMana = ManaController.ManaThreshold;

            EventManager.Instance.Post(new BattleHudEvent(BattleHudEvent.EventTypes.MANA_UPDATE, battleBarConfig, this));
        }
    }
}
