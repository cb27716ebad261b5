/*
 * Runs a pick-one chest bonus round. showChestsWindow sets coin values from the current bet,
 * resets the chests and animates the window in, and chestSelected accepts one click per round. The
 * clicked chest draws a prize type from a shared pool, reveals it and claims it. The other chests
 * are then revealed from the same pool without paying. After the last unpicked chest is revealed,
 * every chest closes and the window scales out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class ChestsController : MonoBehaviour {
		
		private int[] COIN_VALUES = { 100, 300, 500, 800 };
		/// <summary>
		/// Remaining count per prize type, indexed by type: 1 and 2 are free spins, 3 is nothing, 4
		/// is coins. Draws use the range 1 to 4, so index 0 is never drawn. Each draw consumes a
		/// count, so a round gives at most one each of types 1 to 3 and three coin prizes.
		/// </summary>
		private int[] winTypeDistribution = { 0, 1, 1, 1, 3};
		/// <summary>
		/// One count per coin tier, so coin chests in one round show different amounts.
		/// </summary>
		private int[] winCoinsDistribution = { 1, 1, 1, 1};

		public RectTransform[] chests;
		public Image[] rewardImg;
		public Sprite[] rewardBackgroundSprites;
		public ParticleSystem winChestParticle;

		private Transform thisTransform;
		private int selectedChestID;
		private bool canOpenChest = true;
		public AudioSource openSound;
		public AudioSource loseSound;

	    public GameObject chestWindow;
		public GameObject background;

		/// <summary>
		/// Set by a coin reveal in openChest and read by claimWinById.
		/// </summary>
		private int coinId;

		void Awake() {
			thisTransform = transform;
		}

		void Start() {
			background.transform.localScale = new Vector3(0, 0, 0);
			chestWindow.transform.localScale = new Vector3 (0f, 0f, 0f);
		}

		public void showChestsWindow() {
			canOpenChest = true;

			assignCoinValues();

			for (int i = 0; i < chests.Length; i++) {
				chests[i].localScale = Vector3.one;
				chests[i].localPosition = new Vector3(0, 117, 0);
				rewardImg[i].rectTransform.localScale = Vector3.one;
			}

			StartCoroutine("showWindowDelayed");
		}

		/// <summary>
		/// Bet below 50 uses the base values, 50 to 99 uses 1.5 times, 100 to 499 twice, and 500 or
		/// more four times; a bet of 120 gives 200, 600, 1000, 1600.
		/// </summary>
		private void assignCoinValues() {
			if (PlayerController.Data.currentBet < 50) {
				COIN_VALUES = new int[4] { 100, 300, 500, 800 };
			} else if (PlayerController.Data.currentBet >= 50 && PlayerController.Data.currentBet < 100) {
				COIN_VALUES = new int[4] { 150, 450, 750, 1200 };
			} else if (PlayerController.Data.currentBet >= 100 && PlayerController.Data.currentBet < 500) {
				COIN_VALUES = new int[4] { 200, 600, 1000, 1600 };
			} else if (PlayerController.Data.currentBet >= 500) {
				COIN_VALUES = new int[4] { 400, 1200, 2000, 3200 };
			}
		}

		/// <summary>
		/// The paytable window is checked again before the main window grows. At the end, both
		/// prize pools are refilled, since the previous round's draws used them up.
		/// </summary>
		private IEnumerator showWindowDelayed() {
			yield return new WaitForSeconds (1.65f);
			while (GameController.Game.paytablePaylinesWindow.activeInHierarchy) {
				yield return new WaitForEndOfFrame ();
			}
			thisTransform.position = new Vector3(0, 0, 0);
			yield return new WaitForSeconds(0.05f);
			background.transform.DOScaleX (1, 0.05f).SetEase(Ease.Linear);
			background.transform.DOScaleY (1, 0.05f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.05f);

			while (GameController.Game.paytablePaylinesWindow.activeInHierarchy) {
				yield return new WaitForEndOfFrame ();
			}
			chestWindow.transform.DOScaleX (1, 0.3f).SetEase(Ease.Linear);
			chestWindow.transform.DOScaleY (1, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
				thisTransform.position = new Vector3(0, 0, 0);
			});

			winTypeDistribution = new int[] { 0, 1, 1, 1, 3 };
			winCoinsDistribution = new int[] { 1, 1, 1, 1 };
		}

		public void hideChestsWindow() {
			// The object is moved aside and the game state changed only once the shrink completes:
			// to taking the win if currentWin is above zero, otherwise idle.
			GameController.Game.gameBarsController.BONUS_GAME = false;

			background.transform.DOScaleX (0, 0.05f).SetEase(Ease.Linear);
			background.transform.DOScaleY (0, 0.05f).SetEase(Ease.Linear);

			chestWindow.transform.DOScaleX (0, 0.2f).SetEase(Ease.Linear);
			chestWindow.transform.DOScaleY (0, 0.2f).SetEase(Ease.Linear).OnComplete(() => {
				thisTransform.position = new Vector3(-6.6667f, 0, 0);

				if(PlayerController.Data.currentWin > 0)
					GameController.changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
				else
					GameController.changeGameState(GameState.IDLE);
			});
		}

		/// <summary>
		/// Redraws until it lands on a nonzero count, so every index with a count left is equally
		/// likely. A fresh type pool gives each of types 1 to 4 a 1 in 4 chance; the counts only
		/// cap repeats.
		/// </summary>
		private int getRandomWin(int[] winDistribution, int bottom, int top) {
			int rand = GameController.random.Next(bottom, top);
			while (winDistribution[rand] == 0) {
				rand = GameController.random.Next(bottom, top);
			}
			winDistribution [rand]--;
			return rand;
		}

		private IEnumerator openChest(int chestID, bool clickedChest) {
			GameController.canPause = false;

			int randWinType = getRandomWin (winTypeDistribution, 1, 5);

			if(clickedChest || selectedChestID != chestID) {
				openSound.Play();

				// The clicked chest rises higher and enlarges its reward, while the others shrink
				// to 0.8 and rise less.
				if(clickedChest) {
					chests[chestID].DOLocalMoveY(272, 0.2f).SetEase(Ease.InBounce);
					rewardImg[chestID].rectTransform.DOScale(1.35f, 0.15f).SetEase(Ease.Linear);
				}
				else {
					chests[chestID].DOScale(0.8f, 0.2f).SetEase(Ease.InBounce);
					chests[chestID].DOLocalMoveY(220, 0.2f).SetEase(Ease.InBounce);
				}

				switch(randWinType) {
					case 1: {
						rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = "3";
						rewardImg[chestID].sprite = rewardBackgroundSprites[2];
						break;
					}
					case 2: {
						rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = "5";
						rewardImg[chestID].sprite = rewardBackgroundSprites[2];
						break;
					}
					case 3: {
						rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = string.Empty;
						rewardImg[chestID].sprite = rewardBackgroundSprites[0];
						break;
					}
					case 4: {
						coinId = getRandomWin(winCoinsDistribution, 0, 4);
						rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = COIN_VALUES[coinId] + string.Empty;
						rewardImg[chestID].sprite = rewardBackgroundSprites[1];
						break;
					}
				}

				yield return new WaitForSeconds(0.2f);
			}

			if(clickedChest) {
				if (claimWinById(randWinType) == true) {
				}

				// openRest starts only after the claim, so the reveals of the other chests cannot
				// change coinId before the clicked chest is paid.
				yield return new WaitForSeconds(0.8f);
				StartCoroutine(openRest());
			}
			else {
				// Only the highest index other than the selected one ends the round: with four
				// chests and chest 3 picked, chest 2 closes everything, otherwise chest 3.
				if(chestID == (selectedChestID == (chests.Length - 1) ? (chests.Length - 2) : (chests.Length - 1))) {
					yield return new WaitForSeconds(1.4f);
					closeAllChests();

					yield return new WaitForSeconds(0.5f);
					hideChestsWindow();
				}
			}
		}

		/// <summary>
		/// Reveals start one frame apart, so they run at the same time but staggered.
		/// </summary>
		private IEnumerator openRest() {
			for (int i = 0; i < chests.Length; i++) {
				if(selectedChestID != i) {
					StartCoroutine(openChest(i, false));
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator closeChest(int chestID) {
			// Restarts the tween three times, 0.08 seconds apart, back to scale 1 and the closed
			// height 117.
			for (int i = 2; i >= 0; i--) {
				openSound.Play();
				chests[chestID].DOScale(1, 0.1f).SetEase(Ease.InBounce);
				chests[chestID].DOLocalMoveY(117, 0.1f).SetEase(Ease.InBounce);
				yield return new WaitForSeconds(0.08f);
			}
		}

		private void closeAllChests() {
			for (int i = 0; i < chests.Length; i++) {
				if(i == selectedChestID) {
					chests[selectedChestID].transform.DOScale(1, 0.2f).SetEase(Ease.Linear);
				}
				StartCoroutine("closeChest", i);
			}
		}

		/// <summary>
		/// Returns whether the type won anything; type 4 pays the amount that coinId selects.
		/// </summary>
		private bool claimWinById(int winID) {
			switch(winID) {
			case 1: {
				GameController.Game.setNumberOfFreeSpins (3);
				return true;
			}
			case 2: {
				GameController.Game.setNumberOfFreeSpins (5);
				return true;
			}
			case 3: {
				loseSound.Play();
				return false;
			}
			case 4: {
					Log.l("Win: " + COIN_VALUES[coinId]);
					GameController.Game.chestsAddCoins(COIN_VALUES [coinId]);
				return true;
			}
			default:
				return false;
			}
		}

		/// <summary>
		/// Lets only the first click of a round through until showChestsWindow resets canOpenChest.
		/// </summary>
		private void openSelected(int chestID) {
			if (canOpenChest == true) {
				selectedChestID = chestID;
				canOpenChest = false;
				StartCoroutine (openChest (chestID, true));
			}
		}

		public void chestSelected(int i) {
			openSelected(i);
		}

}
