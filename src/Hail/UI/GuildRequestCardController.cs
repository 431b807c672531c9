/*
 * Window where the player picks a common or rare card to request from guildmates. Init gathers the
 * eligible cards into rows of four for the scroll view and shows the league's request capacity.
 * Tapping a card slot opens one shared card menu attached to that slot, and tapping the same card
 * again or tapping outside hides it. Choosing request in the menu sends a donation request; on
 * success the window runs the caller's callback and closes.
 */
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
   public class GuildRequestCardController : WindowController, SimpleScrollView.ISimpleScrollViewDelegate, LoadoutSlotController.ISlotEventListener, CardMenuController.ICardMenuListener
   {
      [SerializeField]
      private TMPro.TextMeshProUGUI _LeagueText;
      [SerializeField]
      private TMPro.TextMeshProUGUI _RequestText;
      [SerializeField]
      private SimpleScrollView _CardScrollView;

      /// <summary>
      /// A single menu instance, loaded on first use and reused for every slot.
      /// </summary>
      private CardMenuController _cardMenuController;
      /// <summary>
      /// The slot whose menu is open. Null means no menu is open, and ReleaseCardMenu then does
      /// nothing.
      /// </summary>
      private LoadoutSlotController _currentSelectedSlot;
      /// <summary>
      /// Supplied through Init and run only after a request succeeds.
      /// </summary>
      private System.Action _onRequestCard;

      private List<LoadoutCardRowController.Config> _cardConfigs = new List<LoadoutCardRowController.Config>();

      protected override void Awake ()
      {
         base.Awake();
         _CardScrollView.Delegate = this;
      }

      public void Init (System.Action onRequestCard)
      {
         _onRequestCard = onRequestCard;
         SetUpRequestableCards();

         // Set up league requirements
         BELNEZA.Client.Gamedata.PvpLeagueData leagueData = GamedataManager.Instance.Gamedata.PvpLeaguesData.GetPlayerLeague();
         if (leagueData != null)
         {
            _LeagueText.text = "Request Capacity in League " + leagueData.Number;
            // The text treats index 0 as the common amount and index 1 as the rare amount, so it
            // is set only when both entries exist.
            if (leagueData.GuildRequestAmounts.Count >= 2)
            {
               _RequestText.text = leagueData.GuildRequestAmounts[0] + " Commons or " + leagueData.GuildRequestAmounts[1] + " Rares";
            }
         }
      }

      private void SetUpRequestableCards ()
      {
         List<UserCard> allCards = CardManager.Instance.GetCardCollection();
         List<UserCard> requestableCards = new List<UserCard>();

         // Only cards whose rarity value is at or below this pass the filter below.
         int maxRequestableRarity = 1; // Common and rare cards.
         for (int i = 0; i < allCards.Count; i++)
         {
            if (allCards[i].Model.Rarity > maxRequestableRarity)
            {
               continue;
            }

            requestableCards.Add(allCards[i]);
         }

         // Sort by common cards than rare
         requestableCards.Sort((UserCard cardA, UserCard cardB) => {
            return cardA.Model.Rarity.CompareTo(cardB.Model.Rarity);
         });

         int cardsPerRow = 4;
         // Example: 10 cards give CeilToInt(2.5) = 3 rows holding 4, 4 and 2 cards. The inner
         // break ends the last row early.
         int numRows = Mathf.CeilToInt(requestableCards.Count / (float)cardsPerRow);
         for (int i = 0; i < numRows; i++)
         {
            LoadoutCardRowController.Config cfg = new LoadoutCardRowController.Config();
            for (int j = 0; j < cardsPerRow; j++)
            {
               int cardIndex = i * cardsPerRow + j;
               if (cardIndex >= requestableCards.Count)
               {
                  break;
               }

               cfg.CardConfigs.Add(requestableCards[cardIndex]);
            }

            // Each row records its own position in the list, which is the count of rows added
            // before it.
            cfg.IndexInList = _cardConfigs.Count;
            _cardConfigs.Add(cfg);
         }
      }

      private CardMenuController ShowCardMenu (Transform parent, UserCard card)
      {
         if (_cardMenuController == null)
         {
            // Loaded only once; later calls only reactivate and re-anchor the same menu.
            _cardMenuController = UIPrefabsManager.Load<CardMenuController>("Hail/3.0_DeckManagement/CharacterCardMenuNoCanvas");
         }

         _cardMenuController.gameObject.SetActive(true);

         _cardMenuController.InitRequestable(card, this);
         // Parents the menu under the scroll view and then makes it follow the slot's menu
         // container, so it stays next to the card while the list scrolls.
         _cardMenuController.transform.SetParent(_CardScrollView.transform, false);
         _cardMenuController.SetTransformToFollow(parent);
         _cardMenuController.transform.localPosition = Vector3.zero;

         return _cardMenuController;
      }

      private void ReleaseCardMenu ()
      {
         if (_cardMenuController != null && _currentSelectedSlot != null)
         {
            // Moves the menu back under the window and far off screen before hiding it, so it no
            // longer follows the slot.
            _cardMenuController.transform.SetParent(transform, false);
            _cardMenuController.transform.position = new Vector3(999, 999, 999);
            _cardMenuController.gameObject.SetActive(false);
            _currentSelectedSlot = null;
         }
      }

      #region ISimpleScrollViewDelegate Functions

      public int CellCount ()
      {
         return _cardConfigs.Count;
      }

      public string GetCellPath (int index)
      {
         return "Hail/3.0_DeckManagement/CardRow";
      }

      public void SetCell (int index, ScrollViewCell cell)
      {
         (cell as LoadoutCardRowController).Init(_cardConfigs[index], this);
      }

      public Vector2 GetCellSize (int index)
      {
         return Vector2.zero;
      }

      #endregion

      #region ISlotEventListener

      public void OnClickSlot (LoadoutSlotController slot)
      {
         if (slot != null)
         {
            if (_currentSelectedSlot == null)
            {
               // select slot
               _currentSelectedSlot = slot;
               ShowCardMenu(slot.MenuContainer, slot.Card);
            }
            else
            {
               // Compares cards by ID: tapping the selected card again closes the menu, while any
               // other card moves the menu to that slot.
               if (_currentSelectedSlot.Card.ID.Equals(slot.Card.ID))
               {
                  ReleaseCardMenu();
               }
               else
               {
                  // select new slot
                  _currentSelectedSlot = slot;
                  ShowCardMenu(slot.MenuContainer, slot.Card);
               }
            }
         }
         else
         {
            // A null slot counts as a tap outside any card and closes the menu.
            ReleaseCardMenu();
         }
      }

      public void OnEquipCard (UserCard card)
      {
      }

      #endregion

      #region ICardMenuListener Functions

      public void OnClickInfo (UserCard card)
      {
         // Closes the menu before the info popup opens over the window.
         ReleaseCardMenu();

         CardInfoPopupController cardInfoPopup = WindowsManager.Open<CardInfoPopupController>("Hail/3.0_DeckManagement/3.1_CardInfo", UILayer.POPUP, false);
         if (cardInfoPopup != null)
         {
            cardInfoPopup.Init(card, null, null);
         }
      }

      public void OnClickRequest (UserCard card)
      {
         // The loading overlay is hidden whether the request fails or succeeds. On an error the
         // window stays open and nothing else happens.
         WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
         ClientManager.Instance.GuildService.AskDonation(card.ID,
            (ResponseError err, ChatMessage msg) => {
               WindowsManager.HideLoading(LoadingViewType.SERVER);

               if (err != null)
               {
                  return;
               }

               // Refresh requests timer
               if (_onRequestCard != null)
               {
                  // Runs before Close so the caller can update its request timer while this window
                  // is still open.
                  _onRequestCard();
               }

               // Close this window
               Close();
            }
         );
      }

      public void OnClick ()
      {
         ReleaseCardMenu();
      }

      #endregion
   }
}
