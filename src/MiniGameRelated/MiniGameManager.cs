/*
 * Manages the mini-game window's description, game and reward panels, and limits play to once per
 * in-game day. Each enable returns to the description panel and compares eventLastPlayedXday with
 * GameTimer's current day to unlock or lock the start button. StartMiniGame shows the game panel
 * and calls FlipCardGameCtrl.InitGame. The game later calls ShowReward, which records today as
 * played, and ClaimReward pays out the stored amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniGameRelated
{
    public class MiniGameManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject panelDescription;
        [SerializeField]
        private GameObject panelGameWindow;
        [SerializeField]
        private GameObject panelReward;

        [SerializeField]
        private Image imgBackGround;

        private FlipCardGameCtrl flipGameCtrl;

        [SerializeField]
        private Text txtRewardValue;
        [SerializeField]
        private Text txtTimeUsedValue;

        [SerializeField]
        private Button btnStartMiniGame;
        [SerializeField]
        private Text txtBtnStartMiniGame;
        [SerializeField]
        private string strStartGame;
        [SerializeField]
        private string strWaitTillTomorrow;

        [SerializeField]
        private Transform transAddCoinPos;

        [SerializeField]
        private GameEventRelated.GameSingleEventV3 eventLastPlayedXday;
        [SerializeField]
        private bool TEST_NoNeedToWait;
        private int rewardThisRound;

        private void OnEnable()
        {
            // The controller is not serialized, so it is fetched from the game window panel on the
            // first enable.
            if (flipGameCtrl == null)
            {
                flipGameCtrl = panelGameWindow.GetComponent<FlipCardGameCtrl>();
            }

            panelDescription.SetActive(true);
            panelGameWindow.SetActive(false);
            panelReward.SetActive(false);

            imgBackGround.raycastTarget = false;
            CheckAndSetIfIsValidToStartMiniGame();
        }

        private void CheckAndSetIfIsValidToStartMiniGame()
        {
            // EventState holds the in-game day of the last play. For example, a last play on day 5
            // unlocks the button on day 6, while on day 5 it stays locked unless TEST_NoNeedToWait
            // is set.
            int checkXday = eventLastPlayedXday.EventState;
            if (GameTimer.Instance.XdayInGame > checkXday || TEST_NoNeedToWait)
            {
                btnStartMiniGame.interactable = true;
                txtBtnStartMiniGame.text = strStartGame;
                rewardThisRound = 0;
            }
            else
            {
                btnStartMiniGame.interactable = false;
                txtBtnStartMiniGame.text = strWaitTillTomorrow;
            }
        }

        public void StartMiniGame()
        {
            // With raycastTarget on, the background image catches UI clicks while the game or
            // reward is shown; OnEnable turns it off again.
            imgBackGround.raycastTarget = true;
            panelGameWindow.SetActive(true);
            panelDescription.SetActive(false);
            panelReward.SetActive(false);

            flipGameCtrl.InitGame();

            SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.OpenWindow, 1f);
        }

        public void ShowReward(int reward, int time_used)
        {
            imgBackGround.raycastTarget = true;
            panelGameWindow.SetActive(false);
            panelDescription.SetActive(false);
            panelReward.SetActive(true);

            txtRewardValue.text = reward.ToString();
            rewardThisRound = reward;
            txtTimeUsedValue.text = time_used.ToString();

            // Recording the day at the end of a round is what locks the button on the next enable
            // during the same day.
            eventLastPlayedXday.SetThisEventStatus(GameTimer.Instance.XdayInGame);
        }

        public void ClaimReward()
        {
            // Pays the rewardThisRound value set by ShowReward, adding the coins at
            // transAddCoinPos's world position.
            PlayerDataManager.Instance.AddCoin(rewardThisRound, transAddCoinPos.position);
            UIRelated.MainUIManager.Instance.OnPanelSurroundingClicked(false);
        }
    }
}
