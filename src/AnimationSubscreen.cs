/*
 * Slides a panel into view and back out with DOTween, optionally with a vertical
 * squash-and-restore effect and a background layer that drops in or slides away. Enabling runs
 * ShowDialog, which saves the panel's current world position as defaultPosition before tweening it
 * to its local origin. The hide and swap methods all return to that saved position. They only make
 * sense after ShowDialog has run at least once.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class AnimationSubscreen : MonoBehaviour {
	private Vector3 defaultPosition;
	public Transform background;

	public bool fadeEffect;

	public void OnEnable () {
		ShowDialog ();
		
			if (background != null) {
				background.gameObject.SetActive (true);
				// A zero-duration tween snaps the background back to its local origin, undoing a
				// slide-out left by an earlier hide.
				background.transform.DOLocalMove (new Vector3 (0f, 0f, 0f), 0f).SetEase (Ease.Linear);
			}
		
	}

	public void HidePaylines (bool doNotChangeBg = false) {
		if (background != null && !doNotChangeBg) {
			// The background slides 1920 units up and is deactivated only once that motion
			// finishes.
			background.transform.DOLocalMove (new Vector3 (0f, 1920f, 0f), 0.1f).SetEase (Ease.InBack).OnComplete (delegate() {
				background.gameObject.SetActive(false);
			});
		}
		
		
		transform.DOMove(defaultPosition, 0.1f).SetLoops(1).SetEase(Ease.Linear)
			.OnComplete(delegate() {
				// When doNotChangeBg is true, the submenu-hidden callback is skipped as well as
				// the background change.
				if(!doNotChangeBg) {
					GameController.Game.onHideSubmenu();
				}
				gameObject.SetActive(false);
			});
	}

	public void HideDialogRightAndShow(){
		var rightPosition = defaultPosition;
		// Mirrors the saved x to the positive side: a default x of -540 sends the panel to 540.
		rightPosition.x = Math.Abs (defaultPosition.x);
		if (fadeEffect) {transform.DOScaleY (0.02f, 0f);}
		transform.DOMove (rightPosition, 0.2f).SetLoops (1).SetEase (Ease.Linear).OnComplete (delegate {
			// Snapping back first means ShowDialog records the original default position again
			// rather than the right-hand one.
			gameObject.transform.GetComponent<RectTransform> ().position = defaultPosition;
			ShowDialog ();
		});
	}

	public void HideDialog () {
		if (fadeEffect) {
			transform.DOScaleY (0.02f, 0.15f).OnComplete (delegate {
				transform.DOMove (defaultPosition, 0.15f).SetLoops (1).SetEase (Ease.Linear);
			});
		} else {
			transform.DOMove (defaultPosition, 0.15f).SetLoops (1).SetEase (Ease.Linear);	
		}



	}

	public void ShowDialog () {
		if (fadeEffect) {
			transform.DOScaleY (0.02f, 0f);
		}

		// Must be read before the move below, because it is the off-screen start point that the
		// hide methods return to.
		defaultPosition = transform.GetComponent<RectTransform> ().position;

		transform.DOLocalMove (new Vector3 (0f, 0f, 0f), 0.25f).SetLoops (1).SetDelay (0.03f).SetEase (Ease.OutBack).OnComplete (delegate {
			if(fadeEffect){
				transform.DOScaleY(1f, 0.2f);
			}
		});
	}
}
