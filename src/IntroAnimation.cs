/*
 * Plays a timed intro on a canvas panel: a logo bounces down from above, two guns slide in from
 * the sides and fire particle bursts with a recoil punch, then everything leaves downward and the
 * panel's own background image fades out before the panel is deactivated. Start parks the pieces
 * off-screen and hides them. Play runs the sequence as a coroutine, which also publishes the panel
 * size to GameController.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class IntroAnimation : MonoBehaviour {

    private RectTransform introRect;
    private Image bg;
    public RectTransform logo;
    public RectTransform leftGun;
    public RectTransform rightGun;

    public ParticleSystem leftParticles;
    public ParticleSystem rightParticles;

    // Use this for initialization
    void Start () {
        introRect = GetComponent<RectTransform>();
        bg = GetComponent<Image>();

        // Offsets place the logo past the top edge and the guns past the sides; for a 1080 by 1920
        // panel the logo sits at y 1195 and the left gun at x -765.
        logo.localPosition = new Vector3(0, introRect.rect.size.y / 2 + 235, 0);
        leftGun.localPosition = new Vector3(-introRect.rect.size.x / 2 - 225 , 26, 0);
        rightGun.localPosition = new Vector3(introRect.rect.size.x / 2 + 225, 26, 0);

        logo.gameObject.SetActive(false);
        leftGun.gameObject.SetActive(false);
        rightGun.gameObject.SetActive(false);
    }

    public void Play() {
        StartCoroutine(AnimationCoroutine());
    }
	
	IEnumerator AnimationCoroutine () {
        // Waiting one frame lets layout settle before the rect size is read for the reset
        // positions.
        yield return new WaitForEndOfFrame();

        // POS RESET
        logo.localPosition = new Vector3(0, introRect.rect.size.y / 2 + 235, 0);
        leftGun.localPosition = new Vector3(-introRect.rect.size.x / 2 - 225, 26, 0);
        rightGun.localPosition = new Vector3(introRect.rect.size.x / 2 + 225, 26, 0);

        GameController.canvasSize = introRect.rect.size;

        // SHOW
        logo.gameObject.SetActive(true);
        leftGun.gameObject.SetActive(true);
        rightGun.gameObject.SetActive(true);

        logo.DOLocalMoveY(0, 0.6f, false).SetEase(Ease.OutBounce);

        yield return new WaitForSeconds(0.75f);

        leftGun.DOLocalMoveX(-165, 0.25f, false);
        // The 0.15 s delay staggers the right gun's entrance behind the left one.
        rightGun.DOLocalMoveX(165, 0.25f, false).SetDelay(0.15f);

        yield return new WaitForSeconds(0.5f);

        leftParticles.Play();
        // Punch offsets push each gun outward and down for a brief recoil; the right gun mirrors
        // the left on x.
        leftGun.DOPunchAnchorPos(new Vector2(50, -50), 0.15f, 10, 1, false);

        yield return new WaitForSeconds(0.25f);

        rightParticles.Play();
        rightGun.DOPunchAnchorPos(new Vector2(-50, -50), 0.15f, 10, 1, false);

        yield return new WaitForSeconds(0.8f);

        //HIDE
        logo.DOLocalMoveY(introRect.rect.size.y / 2 + 235, 0.4f, false);

        yield return new WaitForSeconds(0.15f);

        leftGun.DOLocalMoveX(0, 0.2f, false);
        rightGun.DOLocalMoveX(0, 0.2f, false);

        // Guns exit 235 units below the bottom edge, the same margin the logo uses above the top.
        leftGun.DOLocalMoveY(-introRect.rect.size.y / 2 - 235, 0.55f, false);
        rightGun.DOLocalMoveY(-introRect.rect.size.y / 2 - 235, 0.55f, false);

        yield return new WaitForSeconds(0.35f);

        // Deactivating only when the fade completes keeps the panel visible until it is fully
        // transparent.
        bg.DOFade(0, 0.4f).OnComplete(delegate {
            gameObject.SetActive(false);
        });
    }
}
