/*
 * Shows a daily reward board with one chest per day of a run. showDailyRewardWindow animates the
 * window in, reveals the chests of earlier days without paying and dims those after today. Only
 * today's chest, index daysInRow minus one, accepts a click. Opening it shows and pays its coin
 * value and plays a particle. On the first day a dialog follows; on later days the window hides.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class DailyRewardViewController : MonoBehaviour
    {
        /// <summary>
        /// Every entry is 4, the only type openChest handles, so each chest shows its COIN_VALUES
        /// entry.
        /// </summary>
        private int[] REWARDS = { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 };
        /// <summary>
        /// Coins per day index; day 3 (index 2) pays 500.
        /// </summary>
        private int[] COIN_VALUES = {100, 300, 500, 700, 900, 1100, 1300, 1500, 1700, 1800, 1900, 2000, 2100, 2300, 2500};

	    private Transform thisTransform;
		public RectTransform[] chests;
		public RectTransform dialog;
		public Image[] rewardImg;
		public Sprite[] rewardBackgroundSprites;
		public ParticleSystem winChestParticle;
		public AudioSource openSound;
		public AudioSource loseSound;

		Color dimColor = new Color (0.5882353f, 0.5882353f, 0.5882353f);
		Color normalColor = new Color (1f, 1f, 1f);

		public GameObject chestWindow;
		public GameObject background;

		private int coinId;
		private int selectedChestID;
		private bool canOpenChest = true;

		void Awake() {
			thisTransform = transform;
			// The dialog starts hidden and every chest starts at the closed height 117.
			dialog.localScale = Vector2.zero;
			for(int i = 0; i < chests.Length; i++)
				chests[i].localPosition = new Vector3(0, 117, 0);
			winChestParticle.Stop();
		}

		public void OnDialogClicked() {
			dialog.DOScale(0f, 0.2f);
			hideChestsWindow();
		}

		void Start() {
			background.transform.localScale = new Vector3(0, 0, 0);
			chestWindow.transform.localScale = new Vector3 (0f, 0f, 0f);
		}

		void refreshGraphics() {
		}

		void setAllClosed() {
			for(int i = 0; i < chests.Length; i++)
				chests[i].localPosition = new Vector3(0, 117, 0);
		}

		/// <summary>
		/// Besides the chest itself, tints the image at child 3 of its parent and that image's
		/// first text, so the whole slot dims or lights together.
		/// </summary>
		void setChestColor(GameObject chest, Color color) {
			chest.GetComponent<RectTransform> ().localScale = Vector3.one;
			chest.GetComponent<Image> ().color = color;
			chest.transform.parent.GetChild (3).GetComponent<Image> ().color = color;
			chest.transform.parent.GetChild (3).GetChild (0).GetComponent<Text> ().color = color;
		}

		public void showDailyRewardWindow() {
			canOpenChest = true;

			refreshGraphics();
			setAllClosed();

			StartCoroutine("showWindowDelayed");

			// Open rewards before today
			for (int i = 0; i < PlayerController.Data.daysInRow - 1; i++) {
				// With daysInRow 3, chests 0 and 1 open here, chest 2 waits for the click, and 3
				// to 14 are dimmed below.
				StartCoroutine(openChest(i, false));
			}

			// Dim rewards after today
			for (int i = PlayerController.Data.daysInRow; i < 15; i++) {
				setChestColor (chests[i].gameObject, dimColor);
			}
		}

		private IEnumerator showWindowDelayed() {
			yield return new WaitForSeconds(0.2f);
			thisTransform.position = new Vector3(0, 0, 0);
			yield return new WaitForSeconds(0.05f);
			background.transform.DOScaleX (1, 0.05f).SetEase(Ease.Linear);
			background.transform.DOScaleY (1, 0.05f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.05f);

			chestWindow.transform.DOScaleX (1, 0.3f).SetEase(Ease.Linear);
			chestWindow.transform.DOScaleY (1, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
				thisTransform.position = new Vector3(0, 0, 0);
			});
		}

		/// <summary>
		/// After the shrink it also sets the game state, and it stops the win particle so it does
		/// not play on after the board is hidden.
		/// </summary>
		public void hideChestsWindow() {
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

			winChestParticle.Stop();
		}

		/// <summary>
		/// award is true only for today's clicked chest, which rises to 260 and is paid; past
		/// chests shrink to 0.8 at height 220 and only show their value.
		/// </summary>
		private IEnumerator openChest(int chestID, bool award) {
			yield return new WaitForSeconds(0.1f);

			if(award) {
				openSound.Play();

				chests[chestID].DOLocalMoveY(260, 0.2f).SetEase(Ease.InBounce);

				yield return new WaitForSeconds(0.1f);
			}
			else {
				chests[chestID].DOScale(0.8f, 0.1f).SetEase(Ease.InBounce);
				chests[chestID].DOLocalMoveY(220, 0.1f).SetEase(Ease.InBounce);
			}

			switch (REWARDS [chestID]) {
				case 4: {
					rewardImg [chestID].transform.GetChild (0).GetComponent<Text> ().text = COIN_VALUES [chestID] + string.Empty;
					rewardImg [chestID].sprite = rewardBackgroundSprites [1];
					break;
				}
				
			}

			// getWinById pays and always returns true, so the particle plays at the selected chest
			// whenever award is set.
			if (award && getWinById(chestID) == true) {
				winChestParticle.transform.position = chests [selectedChestID].transform.position;
				winChestParticle.Play();
			}

			if (award) {
				yield return new WaitForSeconds (1.3f);

				yield return new WaitForSeconds (0.5f);
				// On the first day of a run, the window waits for the dialog, whose click hides
				// it; later days hide the window after 1.8 seconds.
				if(PlayerController.Data.daysInRow - 1 == 0)
				     dialog.DOScale(1f, 0.2f);
                else
                    hideChestsWindow();
			}
		}

		private IEnumerator closeChest(int chestID) {
			for (int i = 2; i >= 0; i--) {
				yield return new WaitForSeconds(0.08f);
				chests[chestID].GetComponentInChildren<Text>().enabled = false;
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

		private bool getWinById(int chestID) {
			Debug.Log ("Win: " + COIN_VALUES[chestID]);

			GameController.Game.rewardAddCoins (COIN_VALUES[chestID]);

			return(true);
		}

		private void openSelected(int chestID) {
			if (canOpenChest == true) {
				selectedChestID = chestID;
				canOpenChest = false;
				StartCoroutine (openChest (chestID, true));
			}
		}

		public void chestSelected(int i) {
			// Clicks on any chest except today's are ignored.
			if(i == PlayerController.Data.daysInRow-1)
			    openSelected(i);
		}

}
