using UnityEngine;
using DG.Tweening;

/// <summary>
/// Flies the coin images of GameController.coinsSmallAnim from the win meter to the coins meter,
/// and lifts their Canvas onto the tutorial layer while the tutorial shows take win.
/// </summary>
public class AnimationCoins : MonoBehaviour {

    public void animateAllCoins(){
        Transform coins = GameController.Game.coinsSmallAnim.transform;
        for (int i = 0; i < coins.childCount; i++){
            GameObject coin = coins.GetChild(i).gameObject;
            coin.SetActive(true);
            coin.transform.position = GameController.Game.winText.transform.position;
            coin.transform.DOMove(GameController.Game.coinsText.transform.position, 0.4f).SetDelay(i * 0.05f).SetEase(Ease.Linear).OnComplete(delegate {
                coin.SetActive(false);
            });
        }
    }

    public void bringToTutorial(){
        Canvas canvas = GameController.Game.coinsSmallAnim.GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "Tutorial";
    }

    public void sendBack(){
        Canvas canvas = GameController.Game.coinsSmallAnim.GetComponent<Canvas>();
        canvas.sortingLayerName = "Default";
        canvas.overrideSorting = false;
    }
}
