/*
 * Runs the jackpot pick round. The prize sequence comes from the JackpotInfo in gameData. Chests
 * spawn in shuffled order, each click reveals the next prize, and each revealed kind is counted.
 * When the tries run out, ShowRemains fills unpicked chests with random decoy prizes, greys the
 * losers and sends the winning chests toward WinMovePos targets. Each chest reports arrival
 * through AddWinMoveCompleted; after the third, the win animation plays and the result popup's
 * close button calls Quit.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MatchingGame
{
    public class MatchingGame : ExtraGame
    {
        private const string TagChestPanel = "ChestButton";

        #region ObjectConstraintVariables
        [SerializeField]
        GameObject JackpotController;
        [SerializeField]
        GameObject GuidePanel;
        [SerializeField]
        Canvas rootCanvas;
        [SerializeField]
        Text RemainCount;
        #endregion

        #region DefineVariables
        BonusGameResult info;
        private int tryIndex = 0;
        private int triesLeft = 0;
        #endregion
        
        #region ImageControl
        /// <summary>
        /// Counts per prize kind: indexes 0 to 3 stand for mini, minor, major and mega; ShowRemains
        /// caps decoys so no kind goes past 3.
        /// </summary>
        int[] prizeCount = new int[5];
        [SerializeField]
        List<GameObject> chestArray = new List<GameObject>();
        /// <summary>
        /// Chests not yet opened; ChestSelected and ShowRemains remove from it.
        /// </summary>
        List<JackpotChest> chestList = new List<JackpotChest>();
        /// <summary>
        /// Wrong picks plus decoy-filled chests; all are greyed and opened at the end.
        /// </summary>
        List<JackpotChest> loseList = new List<JackpotChest>();
        List<JackpotChest> winList = new List<JackpotChest>();

        /// <summary>
        /// "Selected" markers of lost picks, shown only after the reveal.
        /// </summary>
        List<SpriteRenderer> selectText = new List<SpriteRenderer>();

        [SerializeField]
        Sprite[] prizeSprites;
        #endregion

        #region WinAction
        [SerializeField]
        Transform[] WinMovePos;
        /// <summary>
        /// Arrivals reported by JackpotChest.Update.
        /// </summary>
        int winMoveCompleted;
        #endregion

        private void Awake()
        {
            // Gives the canvas the main camera, so it is laid out and receives clicks against that
            // camera.
            rootCanvas.worldCamera = Camera.main;
        }
        
        private void Initialize() {
            JackpotInfo jackpotData = gameData as JackpotInfo;

            info = new BonusGameResult ();
            info.jackpot = new SpinResult_Jackpot ();
            info.jackpot.type = jackpotData.type;
            info.jackpot.coin = jackpotData.coin;
            info.jackpot.data = jackpotData.data;

			tryIndex = 0;
            // One try per entry in the server's prize sequence.
            triesLeft = info.jackpot.data.Count;

			chestList.Clear ();
			loseList.Clear ();
			selectText.Clear ();
			winList.Clear ();
            winMoveCompleted = 0;

            RemainCount.text = triesLeft.ToString();

			// Put Prize In Chest! ( 12 = 4 * 3)
			List<int> arrayIndexNum = new List<int>();
            // Builds a random ordering of 0 to 11 by rejecting repeats, so every index appears
            // exactly once.
            while (arrayIndexNum.Count < 12)
			{
				int num = UnityEngine.Random.Range(0, 12);
				if (!arrayIndexNum.Contains(num))
				{
					arrayIndexNum.Add(num);
				}
			}

            // chestArray must hold no more than 12 chests, because it is indexed through the
            // 12-entry ordering; chestList therefore ends up in shuffled order.
            for (int i = 0; i < chestArray.Count; i++)
			{
                chestArray[arrayIndexNum[i]].transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				// Staggers the appearance: the chest at position 3 appears after 0.15 seconds.
				StartCoroutine(delaySpwan(i * 0.05f, chestArray[arrayIndexNum[i]]));
			}

			for(int i = 0 ; i < prizeCount.Length ; i++) {
				prizeCount [i] = 0;
			}
        }


        public void Play() {
            // delaySpwan adds each chest to chestList before its first wait, so chestList is
            // complete by the time the loop below runs.
            Initialize();

            GuidePanel.SetActive (true);
            
            foreach (JackpotChest chest in chestList) {
                chest.Play ();
            }
        }

        #region PublicMehthods

        public override void StartGame(System.Action callback, object _param)
        {
            base.StartGame(callback, _param);
			JackpotController.SetActive (true);

            Play ();
		}

        public override void QuitGame()
        {
            base.QuitGame();
            JackpotController.SetActive(false);
        }

        public void Quit() {
            foreach(GameObject _chest in chestArray)
            {
                _chest.SetActive(false);
                _chest.transform.FindChild("Selected").gameObject.SetActive(false);
                _chest.GetComponent<JackpotChest>().JackPotMoveEnd();

            }
            QuitGame();
        }


        public void CloseButtonClicked()
        {
            Quit();
        }

        #endregion

        #region cellcontrolMethods

        public void ChestSelected(JackpotChest _cell) {
            // Example: with data [mini, major, mini] and type mini, the first and third picks go
            // to winList and the second to loseList.
            if (triesLeft > 0 && tryIndex < info.jackpot.data.Count) {
                string prize;
                int chestIndex = chestList.IndexOf(_cell);

                chestList.RemoveAt(chestIndex);
                prize = info.jackpot.data[tryIndex++];

                // An unknown prize string is not counted, and PrizeToPrizeSprite returns null for
                // it.
                switch (prize)
                {
                    case "mini":
                        prizeCount[0]++;
                        break;
                    case "minor":
                        prizeCount[1]++;
                        break;
                    case "major":
                        prizeCount[2]++;
                        break;
                    case "mega":
                        prizeCount[3]++;
                        break;
                }

                _cell.ShowPrize (PrizeToPrizeSprite (prize), Color.white);

                if (!prize.Equals(info.jackpot.type)) {
                    loseList.Add(_cell);
                    selectText.Add(_cell.transform.FindChild("Selected").GetComponent<SpriteRenderer>());
                }
                else
                {
                    winList.Add(_cell);
                }
                
                triesLeft--;

                if (triesLeft <= 0) {
                    StartCoroutine(ShowRemains());
                }
					
                RemainCount.text = triesLeft.ToString();
            }
        }


        /// <summary>
        /// Locks the remaining chests and assigns each one a random decoy.
        /// </summary>
        IEnumerator ShowRemains() {
			GuidePanel.SetActive(false);

			foreach (JackpotChest cell in chestList) {
				cell.Stop ();
            }

			yield return new WaitForSeconds(1);

            while (chestList.Count > 0)
            {
                int cellIndex = Random.Range(0, chestList.Count);
                int index = 0;
                // Re-rolls among the four kinds until one has been used at most twice, so with the
                // real picks no kind is shown more than three times.
                do
                {
                    index = UnityEngine.Random.Range(0, 4);
                } while (prizeCount[index] > 2);

                prizeCount[index]++;
                
                // The decoy is set hidden and the chest greyed; the image appears only in the
                // loseList pass below.
                chestList[cellIndex].PrizeImageSet(prizeSprites[index]);
                chestList[cellIndex].PrizeSetActive(false);
                chestList[cellIndex].ChestGrayAnimation();
                loseList.Add(chestList[cellIndex]);
                chestList.RemoveAt(cellIndex);
            }
			yield return new WaitForSeconds(1f);

			foreach (JackpotChest cell in loseList) {
                // Lost picks and decoys are shown greyed and opened without sound.
                cell.SetPrizeColor(OverlayColorGray);
                cell.PrizeSetActive(true);
                cell.ChestOpen(false); 
			}

			foreach (SpriteRenderer text in selectText) {
				text.gameObject.SetActive (true);
			}

			yield return new WaitForSeconds(1f);
            if (WinMovePos != null)
            {
                // Pairs winList[i] with WinMovePos[i]; each chest reports back when it arrives.
                for(int i = 0; i < WinMovePos.Length; i++)
                {
                    winList[i].JackPotMoveStart(WinMovePos[i]);
                }
            }
        }

        /// <summary>
        /// Maps the four prize names to sprite indexes 0 to 3 and returns null for anything else.
        /// </summary>
        private Sprite PrizeToPrizeSprite(string type) {
            Sprite _sprite = null;

            switch (type) {

                case "mini":
                    _sprite = prizeSprites[0];
                    break;
                case "minor":
                    _sprite = prizeSprites[1];
                    break;
                case "major":
                    _sprite = prizeSprites[2];
                    break;
                case "mega":
                    _sprite = prizeSprites[3];
                    break;
            }
            return _sprite;
        }
		#endregion

        static readonly Color OverlayColorGray = new Color32(100, 100, 100, 255);

        IEnumerator delaySpwan(float delayTime, GameObject chest) {
            // Added before the wait, so the chest is counted in chestList immediately.
            chestList.Add(chest.GetComponent<JackpotChest>());
            yield return new WaitForSeconds(delayTime);
            chest.transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            chest.SetActive(true);
        }

        #region ResultPanel
        private void ShowResultPanel()
        {
            GameObject popObj = PopupManager.Instance.PopupResultShow("Pop_ResultRenew", 0.6f);
            PopUp_ResultRenew popup = popObj.GetComponent<PopUp_ResultRenew>();

            popup.ShowSlotResult(info.jackpot.type, info.jackpot.coin);

            popup.AddCloseListener(() => { Quit(); });
        }
        #endregion

        #region MoveActionMethods
        /// <summary>
        /// The result sequence continues only after three arrivals.
        /// </summary>
        public void AddWinMoveCompleted()
        {
            winMoveCompleted++;
            if(winMoveCompleted >= 3)
            {
                StartCoroutine(winMoveAction());
            }
        }

        IEnumerator winMoveAction()
        {
            foreach (JackpotChest chest in winList)
            {
                chest.WinAction();
            }
            yield return new WaitForSeconds(1f);
            ShowResultPanel();
        }
        #endregion

    }
}
