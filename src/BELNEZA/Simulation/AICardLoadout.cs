using System.Collections;
using System.Collections.Generic;
namespace BELNEZA.Simulation {
	public class AICardLoadout {//4 in hand, 8 to cycle
		public const int MAX_CARD_COUNT = 8;
		public const int MAX_TRAY_COUNT = 4;
		#if UNITY_WEBGL
		public List<AICardData> Cards{get;private set;}
		#else
		public List<AICardData> Cards{get;private set;}
		#endif

		public AICardLoadout() {
			Cards = new List<AICardData>();
			Tray = new AICardData[MAX_TRAY_COUNT];
			Deck= new Queue<AICardData>();
		}

		public Queue<AICardData> Deck{get;set;}
		public AICardData[] Tray{get;set;}//1 slot is left for NEXT card
		public AICardData NextCard{get;set;}
		public AICardData SpecialCard{get; private set;}
		public void Init(List<AICardData> cards, List<AICardData> abilityCards, bool randomize = true) {
			if(abilityCards.Count > 0) {
				SpecialCard = abilityCards[0];
			}

			Cards.AddRange(cards);
			NextCard = GenerateTray(Deck, Cards, Tray, randomize);
		}

		public AICardData GenerateTray(Queue<AICardData> deck, List<AICardData> cards, AICardData[] tray, bool randomize = true) {
			List<AICardData> localCards = new List<AICardData>();
			localCards.AddRange(cards);

			if(randomize) {
				localCards.Sort(delegate(AICardData x, AICardData y) {
					return x.Model.ID.CompareTo(y.Model.ID);
				});
			}

			for(int i = 0; i < MAX_CARD_COUNT; ++i) {
				if(localCards.Count <= 0) {
					break;
				}

				if(randomize) {
					int r = AISystem.Instance.SeededRand.Next(0, localCards.Count);
					deck.Enqueue(localCards[r]);
					localCards.RemoveAt(r);
				} else {
					if(i >= localCards.Count) {
						break;
					}
					deck.Enqueue(localCards[i]);
				}
			}

			for(int i = 0; i < MAX_TRAY_COUNT; ++i) {
				if(deck.Count <= 0) {
					break;
				}
				tray[i] = deck.Dequeue();
			}
			if(deck.Count <= 0) {
				return(cards[0]);
			}
			return deck.Dequeue();
		}
		public AICardData LoadCard(Queue<AICardData> deck, AICardData[] tray, AICardData nextCard) {
			if(deck == null || deck.Count <= 0 || tray == null) {
				return null;
			}
			for(int i = 0; i < tray.Length; ++i) {
				if(tray[i] == null) {
					tray[i] = nextCard;
					break;
				}
			}
			return deck.Dequeue();
		}

		public bool CanUseCard (int selected, int mana) {
			if(selected < 0 || selected > Tray.Length - 1) {
				return false;
			}
			return Tray[selected].Model.Cost <= mana + 1;
		}

		public void UseCard(string cardID) {
			bool used = false;
			for(int i = 0; i < Tray.Length; ++i){
				AICardData card = Tray[i];
				if(card == null){
					continue;
				}
				if(card.Model.ID != cardID) {
					continue;
				}
				used = true;
				UseCard(i);
				break;
			}

			if(!used) {
				AIDebug.LogError("Used card " + cardID + " that is not in Tray!");
				for(int i = 0; i < Tray.Length; ++i) {
					AIDebug.LogError("    T [" + i + "] " + (Tray[i] != null ? Tray[i].Model.ID : "NULL"));
				}
				for(int i = 0; i < Cards.Count; ++i) {
					AIDebug.LogError("    C [" + i + "] " + (Cards[i] != null ? Cards[i].Model.ID : "NULL"));
				}
			}
		}

		public void UseCard(int index) {
			Deck.Enqueue(Tray[index]);
			Tray[index] = null;
		}

		public AICardData GetCardFromTray(int index) {
			if(index < 0 || index >= Tray.Length) {
				return null;
			}

			return(Tray[index]);
		}
	}
}
