/*
 * A scroll-view row holding up to four card slots. Init restarts a coroutine that first creates a
 * slot controller from a prefab under each Slots transform. It then shows and fills one slot for
 * each non-null card in the row's Config and hides the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class LoadoutCardRowController : ScrollViewCell
    {
        public const int MAX_CARDS_PER_ROW = 4;

        public List<Transform> Slots;

        private List<LoadoutSlotController> _cardSlotControllers = new List<LoadoutSlotController>();
        
        public void Init(Config config, LoadoutSlotController.ISlotEventListener slotListener)
        {
            // Stopping first means only the latest config is applied. InternalInit has no yield
            // before its end, so StartCoroutine runs it to completion inside this call.
            StopAllCoroutines();
            StartCoroutine(InternalInit(config, slotListener));
        }

        private IEnumerator InternalInit(Config config, LoadoutSlotController.ISlotEventListener slotListener)
        {
            // With four Slots, the first call creates four controllers; later calls find the count
            // at MAX_CARDS_PER_ROW and reuse them. The prefab path comes from the config of that
            // first call.
            if (_cardSlotControllers != null && _cardSlotControllers.Count < MAX_CARDS_PER_ROW)
            {
                for (int i = 0; i < Slots.Count; i++)
                {
                    _cardSlotControllers.Add(CreateSlot(Slots[i], config.CardSlotPrefabPath));
                }
            }
            
            for (int i = 0; i < _cardSlotControllers.Count; i++)
            {
                // Slots past the end of CardConfigs, or holding a null card, are hidden. For
                // example, two cards show slots 0 and 1 and hide slots 2 and 3.
                if (i < config.CardConfigs.Count && config.CardConfigs[i] != null)
                {
                    // Each shown slot records the row's position in the list.
                    _cardSlotControllers[i].ScrollIndex = config.IndexInList;
                    _cardSlotControllers[i].gameObject.SetActive(true);
                    _cardSlotControllers[i].Init(config.CardConfigs[i], slotListener, false);
                }
                else
                {
                    _cardSlotControllers[i].gameObject.SetActive(false);
                }
            }

            yield break;
        }

        private LoadoutSlotController CreateSlot(Transform parent, string slotPrefab)
        {
            // Loads the prefab and stretches it to fill its slot transform, the same way the card
            // menu fills its container.
            LoadoutSlotController obj = UIPrefabsManager.Load<LoadoutSlotController>(slotPrefab, false);
            RectTransform objRect = obj.GetComponent<RectTransform>();

            objRect.transform.SetParent(parent, false);
            objRect.anchorMin = Vector2.zero;
            objRect.anchorMax = Vector2.one;
            objRect.sizeDelta = Vector2.zero;
            objRect.anchoredPosition = Vector2.zero;
            
            return obj;
        }
        
        /// <summary>
        /// Per-row data for the collection scroll view; the constructor marks the cell as a card
        /// row.
        /// </summary>
        public class Config : CardCollectionScrollViewController.CellConfig
        {
            public List<UserCard> CardConfigs = new List<UserCard>();
            public string CardSlotPrefabPath = "Hail/Cards/CharacterCardSlot";

            public Config()
            {
                CellType = CellTypes.CardRow;
            }
        }
    }
}
