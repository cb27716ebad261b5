using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A win, great-win or jackpot logo. isAnimationWin stays true from showWinGraphics until the logo
/// has shown and hidden itself again; red and black wait for it.
/// </summary>
public class AnimationWin : MonoBehaviour {

    public static bool isAnimationWin;

    public float showTime = 1f;

    public void showWinGraphics(){
        isAnimationWin = true;
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(delegate {
            StartCoroutine(hideWinGraphics());
        });
    }

    IEnumerator hideWinGraphics(){
        yield return new WaitForSeconds(showTime);
        isAnimationWin = false;
        gameObject.SetActive(false);
    }
}
