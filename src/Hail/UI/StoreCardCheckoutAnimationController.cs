using System;
using System.Collections;
using BELNEZA.Keystone;
using UnityEngine;

namespace Hail.UI
{
    public class StoreCardCheckoutAnimationController : MonoBehaviour
    {
        [SerializeField] private Animation _GroupAnimation;
        [SerializeField] private CanvasGroup[] _Cards;
        [SerializeField] private Animation _FakeCard;
        [SerializeField] private ProgressBarController _ProgressBar;
        [SerializeField] private float _LeftOffset = 4f;
        [SerializeField] private float _OffsetAnimationTime = 0.3f;

        /// <summary>
        /// Index of the card that animates in next; Init rewrites it from the card count.
        /// </summary>
        private int _lastCardIndex = 5; //0 indexed
        private Animation[] _cardAnimations;
        private RectTransform _GroupRect;
        private Animation _lastCard;

        private int maxCards { get { return _Cards.Length; } }
        private Animation lastCard { get { return _lastCard;} }
        /// <summary>
        /// Cards still available to buy; this value drives both the hiding of placeholders and the
        /// buy sequences.
        /// </summary>
        public int CurrentCount = 10;

        private const string ANIM_GROUP_MOVE_RIGHT = "CardGroupBuy1";
        private const string ANIM_GROUP_RESET = "CardGroupBuyReset";

        private const string ANIM_FIRST_CARD_BUY_1 = "CardCheckoutBuy1";
        private const string ANIM_CARD_RESET = "CardCheckoutReset";

        private const string ANIM_LAST_CARD_INTRO = "CardCheckoutSlideIntro";

        private void Awake()
        {
            _GroupRect = _GroupAnimation.GetComponent<RectTransform>();
            _cardAnimations = new Animation[_Cards.Length];
            for (int i = 0; i < _Cards.Length; i++) {
                _cardAnimations[i] = _Cards[i].gameObject.GetComponent<Animation>();
            }
        }

        /// <summary>
        /// Sets up the group, hiding placholders based on the total card amount,
        /// if the total is more than 5, the animation is intial to scroll left 1,
        /// if the total is less than five, 
        /// The last card is set to the last card it should show in the animations next move left
        /// </summary>
        /// <param name="cardCount"></param>
        public void Setup( int cardCount )
        {
            CurrentCount = cardCount;
            Init(cardCount);
        }

        public void Init( int cardCount )
        {
            if (cardCount <= 0)
            {
                // With nothing left, the slot from the last count is kept visible but shown
                // inactive as a sold-out card.
                _Cards[_lastCardIndex].alpha = 1;

                UICharacterCardView card = _Cards[ _lastCardIndex ].gameObject.GetComponentInChildren<UICharacterCardView>();
                card.SetState( UICharacterCardView.State.INACTIVE );

                return;
            }

            for (int i = 0; i < _Cards.Length; i++)
            {
                // Uses > rather than >=, so cardCount + 1 slots stay visible (indices 0 to
                // cardCount); slot 0 is then hidden below when fewer cards remain than slots.
                if (i > cardCount)
                {// Total is less than index, hide
                    _Cards[i].alpha = 0f;
                }
                else
                {
                    _Cards[i].alpha = 1f;
                }
            }
            // For example, 3 cards with 6 slots gives index 3; 10 cards gives 5, but the branch
            // below uses 0 instead.
            int lastDisplayedIndex = Mathf.Clamp(cardCount, 0, _Cards.Length - 1);
            if (cardCount >= _Cards.Length)
            {
                _lastCardIndex = 0;
            }
            else
            {
                // Below the full stack, slot 0 is hidden, so only slots 1 to cardCount are shown.
                _Cards[0].alpha = 0f;
                _lastCardIndex = lastDisplayedIndex;
            }
            _lastCard = _cardAnimations[_lastCardIndex];
        }

        /// <summary>
        /// Flies a card to the UI bar
        /// </summary>
        private void PlayCardFly()
        {
            if (_FakeCard != null)
            {
                _FakeCard.Play(ANIM_FIRST_CARD_BUY_1);
            }
        }

        private void MoveGroupLeft()
        {
            // The group shifts only when the stack is already short. With a full stack,
            // MoveGroupRight plays instead.
            if (CurrentCount < _Cards.Length)
            {
                LeanTween.value(_GroupAnimation.gameObject, new Action<float>(UpdateGroupPosition),
                _GroupRect.anchoredPosition.x, _GroupRect.anchoredPosition.x + _LeftOffset, _OffsetAnimationTime);
            }
        }

        private void MoveGroupRight(Action callback)
        {
            if (_GroupAnimation != null)
            {
                StartCoroutine( _GroupAnimation.PlayWithCallback( ANIM_GROUP_MOVE_RIGHT, ()=>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                } ) ) ;
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void AnimateLastCardIn(Action callback)
        {
            if (lastCard != null)
            {
                StartCoroutine( lastCard.PlayWithCallback( ANIM_LAST_CARD_INTRO, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }) );
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Plays an animation sequence to
        /// 1. Fly the top card into the banner
        /// 2. Move the next card into view
        /// 3. If there are any cards left, animation new card 
        /// </summary>
        public void PlayBuy1Sequence()
        {
            if (CurrentCount <= 0)
            {
                return;
            }
            // Decrement first so the checks below and Init see the count after this purchase.
            CurrentCount--;
            PlayCardFly();      //fly one off the top
            MoveGroupLeft();    //move group left
            _Cards[ 0 ].alpha = 0f;
            // Both ends are hidden before Init runs again and restores the alpha for the new
            // count.
            _Cards[ _lastCardIndex ].alpha = 0f;

            if (CurrentCount >= _Cards.Length)
            {//Still have more cards, play callout animation
                MoveGroupRight(() => {
                    AnimateLastCardIn(()=> {
                        // Init runs only once both animations have finished, so the stack is not
                        // rebuilt in the middle of the slide.
                        Init( CurrentCount );
                    });
                });
            }
            else
            {//We have reached the end
                Init(CurrentCount);
            }
        }

        public void UpdateGroupPosition(float newX

            )
        {
            Vector2 newPos = _GroupRect.anchoredPosition;
            newPos.x = newX;
            _GroupRect.anchoredPosition = newPos;
        }

        /// <summary>
        /// This is required due to how the cards are managed. In early drops, the Card Animation System was meant to be reused
        /// and moved around in the prefab by the user. This is a legacy implementation that needs to be handled by code when the art comes in
        /// </summary>
        /// <param name="cardAmount"></param>
        public void SetGroupPosition(int cardAmount)
        {
            Vector2 newPos = _GroupRect.anchoredPosition;
            // Moves right by one offset for each missing card. For example, 6 slots, 4 cards and
            // an offset of 4 move it 8 units; counts at or above the slot count move it 0.
            newPos.x += _LeftOffset * Mathf.Clamp(maxCards - cardAmount, 0, maxCards);
            _GroupRect.anchoredPosition = newPos;
        }

        /// <summary>
        /// Plays the entire group to move to buy all
        /// </summary>
        public void PlayBuyAll()
        {
            PlayBuyAllSequence();
        }

        public void PlayBuyAllSequence( Action onComplete = null )
        {
            StartCoroutine( PlayBuyAllRoutine( onComplete ) );
        }

        private IEnumerator PlayBuyAllRoutine( Action onComplete )
        {
            //reset
            _GroupAnimation.Play( ANIM_GROUP_RESET );
            _Cards[0].alpha = 1f;
            // Slot 0 is drawn on top and the fake card at the back while every card flies away.
            _Cards[0].transform.SetAsLastSibling();
            _FakeCard.transform.SetAsFirstSibling();
            _FakeCard.GetComponent<CanvasGroup>().alpha = 1f;
            _FakeCard.Play(ANIM_CARD_RESET);

            UICharacterCardView cardView = _FakeCard.gameObject.GetComponentInChildren<UICharacterCardView>();
            cardView.SetState( UICharacterCardView.State.INACTIVE );

            for (int i = 0; i < _cardAnimations.Length; i++)
            {
                _cardAnimations[i].Play(ANIM_FIRST_CARD_BUY_1);

                // Each tween starts from the position at the time it is called, while the earlier
                // 0.3-second tweens are still moving it 0.2 seconds apart.
                LeanTween.value(_GroupAnimation.gameObject, new Action<float>(UpdateGroupPosition),
                _GroupRect.anchoredPosition.x, _GroupRect.anchoredPosition.x + _LeftOffset, _OffsetAnimationTime);

                yield return new WaitForSeconds(0.2f);
            }

            LeanTween.value(_GroupAnimation.gameObject, new Action<float>(UpdateGroupPosition),
                _GroupRect.anchoredPosition.x, _GroupRect.anchoredPosition.x + _LeftOffset, _OffsetAnimationTime);


            // onComplete runs right after the last tween starts, not once it ends.
            CurrentCount = 0;
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }
    }
}
