/*
 * Runs a double-or-nothing card guess on an image. ShowCard takes the player's black or red call
 * and draws a card id from 1 to 27. It then plays a flip sequence whose end calls
 * OnAnimationShowComplete to score the guess, show the face and start a delayed hide. cardVisible
 * is set on show and cleared only when the hide tween ends, so overlapping guesses are ignored.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class Card : MonoBehaviour {

	private System.Random random;

	[SerializeField]
	private Sprite[] cardSprite = new Sprite[28];

	private Sprite defaultCardSprite;

	private Image cardImage;

	private int cardID;

	/// <summary>
	/// Half-open id ranges: black is 1..13, red is 14..26, and id 27 is the joker.
	/// </summary>
	private int[] blackCards = new int[] { 1, 14 };
	private int[] redCards = new int[] { 14, 27 };
	private int[] jokerCard = new int[] { 27, 28 };

	public AudioSource flipSound;
	public AudioSource loseSound;

	public Transform noWinSmile;

	public bool cardVisible;

	private bool guessedBlack;

	void Awake(){
		noWinSmile.localScale = new Vector3 (0f, 0f, 0f);
	}

	// Use this for initialization
	void Start () {
		random = new System.Random();

		// Sprite index 0 is used as the card back, shown whenever the card is hidden.
		defaultCardSprite = cardSprite [0];
		cardImage = GetComponent<Image> ();

		cardImage.sprite = defaultCardSprite;
	}

	private int getRandomCard(){
		// The upper bound is exclusive, so ids run from 1 to 27.
		return random.Next (1, 28);
	}

	public void warpCard(){
		if (cardVisible) {
			return;
		}
		transform.DOScale (new Vector3 (0.8f, 1.2f, 1f), 0.2f).SetEase (Ease.Linear).OnComplete (delegate {
			// Rewinding returns the scale to its pre-tween value, making this a brief
			// squash-and-stretch.
			transform.DORewind (true);
		});
	}

	public void ShowCard(bool black){
		if (cardVisible) {
			return;
		}
		guessedBlack = black;

		cardVisible = true;

		if(GameController.TUTORIAL_ON && GameController.tutorialState == 10){
			Log.l ("Tutorial guess");
			// In this tutorial step the drawn card is forced to match the guessed colour, so the
			// guess always wins.
			if (guessedBlack) {
				cardID = random.Next (blackCards [0], blackCards [1]);
			} else {
				cardID = random.Next (redCards [0], redCards [1]);
			}
		}else{
			cardID = getRandomCard ();
		}

		flipSound.Play ();

		var s = DOTween.Sequence ();

		// X shrinks to 0 by 0.15s, grows to 1.25 by 0.3s, then shrinks to 0 again by 0.45s, while
		// Y grows to 1.25 over 0.2s.
		s.Insert (0f, transform.DOScaleX (0f, 0.15f).SetLoops (1).SetEase (Ease.Linear));
		s.Join (transform.DOScaleY (1.25f, 0.2f).SetLoops (1));
		s.Insert (0.15f, transform.DOScaleX (1.25f, 0.15f).SetLoops (1).SetEase (Ease.Linear));
		s.Insert (0.3f, transform.DOScaleX (0f, 0.15f).SetLoops (1).SetEase (Ease.Linear).OnComplete (OnAnimationShowComplete));

	}

	public void OnAnimationShowComplete(){
		// The joker wins whatever colour was guessed.
		if (cardID == jokerCard [0]) {
			Log.l ("Guessed card. JOKER!! WIN");
			GameController.Game.doubleWin ();
			StartCoroutine (hideCardDelay());
		} else if (guessedBlack && cardID >= blackCards [0] && cardID < blackCards [1]) {
			Log.l ("Guessed black and WIN");
			GameController.Game.doubleWin ();
			StartCoroutine (hideCardDelay());
		} else if (!guessedBlack && cardID >= redCards [0] && cardID < redCards [1]) {
			Log.l ("Guessed red and WIN");
			GameController.Game.doubleWin ();
			StartCoroutine (hideCardDelay());
		}
		else {
			noWinSmile.DOMoveY(-2f, 0.4f);
			noWinSmile.DOScale(1f, 0.4f).OnComplete(delegate{
				noWinSmile.DOShakePosition(0.5f, 18.0f, 25, 90f, false, true);
			});	
			GameController.Game.removeWinCoins();
			StartCoroutine (hideCardDelayLose());
		}

		// The face is swapped in while x scale is 0, so the change is hidden until the card widens
		// again.
		cardImage.sprite = cardSprite [cardID];

		transform.DOScaleX (1.25f, 0.2f).SetLoops (1).SetEase (Ease.Linear);

	}

	IEnumerator hideCardDelayLose(){
		// Lose timing adds up to 1.5s, the same as the win delay: the sound plays at 0.4s and the
		// hide starts 1.1s later.
		yield return new WaitForSeconds(0.4f);
		loseSound.Play ();
		yield return new WaitForSeconds(1.1f);
		noWinSmile.DOScale (0f, 0.3f);
		noWinSmile.DOMoveY(-3.4791667f, 0.3f);
		hideCard ();
	}

	IEnumerator hideCardDelay(){
		yield return new WaitForSeconds(1.5f);
		hideCard ();
	}

	public void hideCard(){
		if (!cardVisible) {
			return;
		}
		transform.DOScaleX (0f, 0.3f).SetLoops (1).OnComplete (onAnimationHideComplete);
	}

	public void onAnimationHideComplete(){
		cardImage.sprite = cardSprite [0];
		transform.DOScaleY (1f, 0.2f).SetLoops (1).SetEase (Ease.Linear);
		transform.DOScaleX (1f, 0.2f).SetLoops (1).SetEase (Ease.Linear).OnComplete (delegate{
			// Clearing the flag only after the restore finishes keeps ShowCard from starting
			// during the hide.
			cardVisible = false;
		});
	}




}
