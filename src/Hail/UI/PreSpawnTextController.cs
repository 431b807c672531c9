/*
 * Shows a card's level and name. While the player lacks mana for the card, it also shows a
 * current/cost mana readout, updated on each mana change until the unit is placed.
 */
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Simulation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class PreSpawnTextController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _Level;
        [SerializeField] private TextMeshProUGUI _UnitName;
        [SerializeField] private GameObject _ManaGroup;
        [SerializeField] private TextMeshProUGUI _ManaCost;

        private CardData _cardData;

        public void Init(CardData cardData)
        {
            _cardData = cardData;

            _Level.text = "Lvl. " + cardData.Level;
            _UnitName.text = cardData.GetLocalizedName();

            CheckAndUpdateManaText();
        }

        private void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener("ON_MANA_CHANGED", OnManaChanged);
        }

        private void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener("ON_MANA_CHANGED", OnManaChanged);
        }
        
        public void OnUnitPlaced()
        {
            // Stops updates while the object stays enabled; OnDisable unregisters again later.
            GameEventsManager.Instance.UnregisterListener("ON_MANA_CHANGED", OnManaChanged);
        }

        private void OnManaChanged()
        {
            CheckAndUpdateManaText();
        }

        private void CheckAndUpdateManaText()
        {
            // Negative energy is shown as 0. For example, energy 3 with cost 5 shows "3/5", and
            // energy at or above the cost hides the group. Needs Init to have run first, since it
            // reads _cardData.
            int currentMana = Mathf.Max(AISystem.Instance.CurrentState.player.energy,0);

            if (currentMana < _cardData.Model.Cost)
            {
                _ManaGroup.SetActive(true);
                _ManaCost.text = currentMana + "/" + _cardData.Model.Cost;
            }
            else
            {
                _ManaGroup.SetActive(false);
            }
        }
    }
}
