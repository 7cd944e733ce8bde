/*
 * Runs a timed memory game over a fixed set of cards. InitGame, which MiniGameManager calls, turns
 * every card face-up and assigns shuffled pair IDs. Update then counts down a 6-second preview and
 * flips the cards back, and the 60-second clock starts once every card reports that it is back.
 * During play, any card that starts to flip freezes the board. The first face-up card is held, and
 * the second either clears both on a match or flips both back. Clearing all pairs or running out
 * of time ends the game, and either way the reward goes to MiniGameManager.ShowReward.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniGameRelated
{
    public class FlipCardGameCtrl : MonoBehaviour
    {
        [SerializeField]
        private FlipCardSingleCtrl[] myCardList;
        [SerializeField]
        private Sprite[] myCardImageList;

        private enum GamePhase
        {
            Inactive,
            FlippingFront,
            Showing,
            FlippingBack,
            Playing,
            Passing,
            Ended,
        }
        /// <summary>
        /// Update acts only in Showing and Playing, and the card handlers act only in FlippingBack
        /// and Playing, so in any other phase clicks and timers are ignored.
        /// </summary>
        private GamePhase myGamePhase;

        private float showingTimer;
        private float showingTimeMax = 6;
        private float totalGameTimer;
        private float totalGameTimeMax = 60;

        /// <summary>
        /// backCardNum counts cards that finished flipping back during FlippingBack.
        /// clearedCoupleNum counts matched pairs and feeds the reward.
        /// </summary>
        private int backCardNum;
        private int clearedCoupleNum;

        [SerializeField]
        private Text myTimerText;

        //text
        [SerializeField]
        private string readyText;
        [SerializeField]
        private string startText;
        [SerializeField]
        private string gamePassText;
        [SerializeField]
        private string gameEndText;

        /// <summary>
        /// Holds the cards that are currently face-up in play. When both are null, no card is open
        /// and the board may be reopened.
        /// </summary>
        private FlipCardSingleCtrl FirstOpenCard;
        private FlipCardSingleCtrl SecondOpenCard;

        [SerializeField]
        private MiniGameManager myMiniGameManager;

        [SerializeField]
        private Text txtEndGame;

        // Start is called before the first frame update
        void Start()
        {
            // Each card's three events are subscribed once here, and OnDestroy removes the same
            // handlers.
            for (int i = 0; i < myCardList.Length; i++)
            {
                myCardList[i].onCardStartingFlippingToFrontHandler += OnCardStartFlippingToFront;
                myCardList[i].onCardFlippedToFrontHandler += OnCardFlipToFront;
                myCardList[i].onCardFlippedToBackHandler += OnCardFlipToBack;
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < myCardList.Length; i++)
            {
                myCardList[i].onCardStartingFlippingToFrontHandler -= OnCardStartFlippingToFront;
                myCardList[i].onCardFlippedToFrontHandler -= OnCardFlipToFront;
                myCardList[i].onCardFlippedToBackHandler -= OnCardFlipToBack;
            }
        }

        public void InitGame() //from minigameManager
        {
            // Showing is set first, so the face-up events raised by these flips are ignored by
            // OnCardFlipToFront, and Update's countdown begins on the next frame.
            myGamePhase = GamePhase.Showing;
            foreach (FlipCardSingleCtrl item in myCardList)
            {
                // Each card is reset to Back, which also lazily caches its Animator and Button,
                // and is then flipped face-up silently, so the preview plays without flip sounds.
                item.SetHasFlipSound(false);
                item.SetToDefaultBackSide();
                item.Flip();
            }

            showingTimer = showingTimeMax;

            ShowTextOnTimer(readyText);
            // Cards must stay unclickable during the preview. IDs and sprites are assigned in the
            // same frame the flips begin.
            FreezeAllCards();
            RandomAssignCardID();

            // Counters and open-card slots are reset so a replay does not carry over the previous
            // round's counts or open cards.
            backCardNum = 0;
            clearedCoupleNum = 0;
            FirstOpenCard = null;
            SecondOpenCard = null;
        }

        private void Update()
        {
            if (myGamePhase == GamePhase.Showing)
            {
                showingTimer -= Time.deltaTime;
                ShowTimer(showingTimer);
                // When the preview ends, every card is flipped back and flip sound is turned on
                // for play. Playing begins only after OnCardFlipToBack has counted every card
                // home.
                if (showingTimer <= 0)
                {
                    myGamePhase = GamePhase.FlippingBack;

                    foreach (FlipCardSingleCtrl item in myCardList)
                    {
                        item.Flip();
                        item.SetHasFlipSound(true);
                    }

                    ShowTextOnTimer(startText);
                }
            }
            else if (myGamePhase == GamePhase.Playing)
            {
                totalGameTimer -= Time.deltaTime;
                // TimeUpEndGame leaves the Playing phase, so it runs only once.
                if(totalGameTimer <= 0)
                {
                    TimeUpEndGame();
                }
                ShowTimer(totalGameTimer);
            }
        }


        /// <summary>
        /// Runs as soon as any card starts flipping up, so no second click can land while the
        /// animation plays.
        /// </summary>
        private void OnCardStartFlippingToFront(object sender, System.EventArgs e)
        {
            FreezeAllCards();
        }

        private void OnCardFlipToFront(object sender, System.EventArgs e)
        {
            // Example: clicking A (ID 2) freezes the board; when A is face-up it becomes
            // FirstOpenCard and the board reopens. A itself stays disabled because only Back cards
            // are re-enabled. If B also has ID 2, both are cleared. If B has ID 3, both flip back
            // and the board stays frozen until OnCardFlipToBack has emptied both slots.
            if (myGamePhase == GamePhase.Playing)
            {
                FlipCardSingleCtrl curCard = sender as FlipCardSingleCtrl;

                if (FirstOpenCard == null)
                {
                    FirstOpenCard = curCard;
                    ResumeRemainingCards();
                    return; // just for better reading :D
                }

                else if (SecondOpenCard == null)
                {
                    SecondOpenCard = curCard;
                    if (FirstOpenCard.myFrontID == SecondOpenCard.myFrontID)
                    {
                        FirstOpenCard.ClearCard();
                        SecondOpenCard.ClearCard();

                        clearedCoupleNum++;

                        // CheckIfPassAll counts Clearing cards as cleared, so the game can pass
                        // before the last clear animation finishes.
                        if (CheckIfPassAll())
                        {
                            PassGame();
                        }
                        else
                        {
                            ResumeRemainingCards();
                        }

                        // On a match the slots are emptied right away. On a mismatch each slot is
                        // emptied only when its card finishes flipping back.
                        FirstOpenCard = null;
                        SecondOpenCard = null;
                        SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.OnUnpackDone, 1f);
                    }
                    else
                    {
                        FirstOpenCard.Flip();
                        SecondOpenCard.Flip();
                        SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.InsufficientFund, 1f);
                    }
                }
            }
        }

        private void OnCardFlipToBack(object sender, System.EventArgs e)
        {
            // During FlippingBack each returning card is counted, and play starts only when the
            // count reaches the card total, for example 12 of 12.
            if (myGamePhase == GamePhase.FlippingBack)
            {
                backCardNum++;
                if (backCardNum == myCardList.Length)
                {
                    myGamePhase = GamePhase.Playing;
                    totalGameTimer = totalGameTimeMax;
                    ResumeRemainingCards();
                }
            }

            else if(myGamePhase == GamePhase.Playing)
            {
                FlipCardSingleCtrl curCard = sender as FlipCardSingleCtrl;

                // Whichever mismatched card finishes last reopens the board, because it is the one
                // that finds the other slot already empty.
                if(curCard == FirstOpenCard)
                {
                    FirstOpenCard = null;
                    if(SecondOpenCard == null)
                    {
                        ResumeRemainingCards();
                    }
                }
                else if(curCard == SecondOpenCard)
                {
                    SecondOpenCard = null;
                    if (FirstOpenCard == null)
                    {
                        ResumeRemainingCards();
                    }
                }
            }
        }

        private void FreezeAllCards()
        {
            for (int i = 0; i < myCardList.Length; i++)
            {
                myCardList[i].SetCardInteractable(false);
            }
        }

        /// <summary>
        /// Cards that are not in the Back phase ignore the enable, so face-up, clearing and hidden
        /// cards stay disabled.
        /// </summary>
        private void ResumeRemainingCards()
        {
            for (int i = 0; i < myCardList.Length; i++)
            {
                myCardList[i].SetCardInteractable(true);
            }
        }

        //https://wiki.unity3d.com/index.php/Randomize_array
        private void RandomAssignCardID()
        {
            // This is a Fisher–Yates shuffle of 0..n-1. The integer form of Random.Range excludes
            // its upper bound, so tempIndex lies in [i, n-1].
            int cardNum = myCardList.Length;
            int[] shuffledIndices = new int[cardNum];
            for (int i = 0; i < cardNum; i++)
                shuffledIndices[i] = i;

            for (int i = 0; i < cardNum; i++)
            {
                int tempIndex = Random.Range(i, cardNum);
                int tempElement = shuffledIndices[tempIndex];
                int currentElement = shuffledIndices[i];

                shuffledIndices[i] = tempElement;
                shuffledIndices[tempIndex] = currentElement;
            }

            for (int i = 0; i < cardNum; i++)
            {
                // Maps shuffled index k to pair ID round(k/2 - 0.25): 0→0, 1→0, 2→1, 3→1, so each
                // ID lands on two cards. This needs an even card count and at least n/2 sprites in
                // myCardImageList.
                int cardID = Mathf.RoundToInt(shuffledIndices[i] *0.5f - 0.25f );
                myCardList[i].myFrontID = cardID;
                myCardList[i].myFrontImg.sprite = myCardImageList[cardID];
            }
        }

        private bool CheckIfPassAll()
        {
            for (int i = 0; i < myCardList.Length; i++)
            {
                if(myCardList[i].CheckIfCleared() == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both values are truncated before subtracting; for example, 60 - (int)23.7 = 37 seconds
        /// used.
        /// </summary>
        private void PassGame()
        {
            Debug.Log("Pass Game!");
            myGamePhase = GamePhase.Passing;
            txtEndGame.text = gamePassText;

            int costTime = (int)totalGameTimeMax - (int)totalGameTimer;
            myMiniGameManager.ShowReward(CalFinalReward(), costTime);
        }

        /// <summary>
        /// On time-up the board is frozen and the full 60 seconds are reported as time used.
        /// </summary>
        private void TimeUpEndGame()
        {
            FreezeAllCards();
            myGamePhase = GamePhase.Ended;
            txtEndGame.text = gameEndText;
            myMiniGameManager.ShowReward(CalFinalReward(), (int)totalGameTimeMax);
        }

        private void ShowTimer(float time_float)
        {
            myTimerText.text = ((int)time_float).ToString();
        }

        private void ShowTextOnTimer(string text_to_show)
        {
            myTimerText.text = text_to_show;
        }

        /// <summary>
        /// The reward is 50, plus 10 per cleared pair, plus 4 per whole second left; for example, 6
        /// pairs with 23.7s left gives 50+60+92 = 202. A leftover time between -1 and 0 truncates
        /// to 0.
        /// </summary>
        private int CalFinalReward()
        {
            return 50 + clearedCoupleNum * 10 + 4 * ((int)totalGameTimer);
        }
    }
}
