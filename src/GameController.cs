/*
 * Runs one slot-machine screen as a MonoBehaviour singleton: it holds the game state machine,
 * routes button and key input, and animates coin counts between the balance, the pending win and
 * the bet. A spin starts in SpinClickHandle and, once finished, enters SPINNING_FINISHED, where
 * handleSpinFinished either counts up the win with addWinCoins or picks the next state itself.
 * From SPINNING_FINISHED_TAKEWIN the player can gamble the win on the card or move it to the
 * balance with transferWinToBalance, which ends in IDLE. Public statics such as currentState,
 * holdStates and tutorialState are reached through the static Game reference set in Awake. A
 * numbered tutorial walks through the same buttons, and input handlers advance it by calling
 * TutorialClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using DG.Tweening;

public class GameController : MonoBehaviour
{

    #region Properties

    /// <summary>
    /// Singleton reference set in Awake; the static changeGameState reaches buttons, coroutines and
    /// controllers only through it, so it must be assigned before any state change.
    /// </summary>
    public static GameController Game;
    [HideInInspector]
    public static float startSpinTime = 0f;
    /// <summary>
    /// Time.time when the paytable, menu or exit dialog opened; onHideSubmenu subtracts it from the
    /// time the window closes.
    /// </summary>
    [HideInInspector]
    public static float pauseTime = 0f;
    /// <summary>
    /// Running total of seconds spent in those windows, grown by each onHideSubmenu call and not
    /// reset in this class.
    /// </summary>
    [HideInInspector]
    public static float wholePauseTime = 0f;


    /// <summary>
    /// True from the first TutorialClick until the final step; while it is set, many input handlers
    /// refuse clicks or only advance the tutorial, and the post-spin button blinking is held back.
    /// </summary>
    public static bool TUTORIAL_ON = false;

    public static Vector2 canvasSize = Vector2.one;

    /// <summary>
    /// Index of the next tutorial step TutorialClick will run; each call runs that step and then
    /// increments the index, and a call that leaves it above 11 ends the tutorial.
    /// </summary>
    public static int tutorialState = 0;

    /// <summary>
    /// Cleared while a finished spin is scored and its win counted up; set again when a spin
    /// starts, when a spin pays nothing, and when the win reaches the balance. Pause, back and
    /// Escape are refused while it is false.
    /// </summary>
    public static bool canPause = true;

    /// <summary>
    /// One flag per hold button. HoldClicked toggles them, the OnHold handlers refuse to set all
    /// three, and entering IDLE or an automatic free spin replaces the array with three false
    /// values.
    /// </summary>
    public static bool[] holdStates = new bool[3];

    /// <summary>
    /// Written only by changeGameState, which first copies the old value into previousState;
    /// onHideSubmenu reads previousState to return after the paytable or menu closes.
    /// </summary>
    public static GameState currentState;
    public static GameState previousState;

    [HideInInspector]
    public static System.Random random;

    public IntroAnimation intro;
    public GameObject spinButton;
    public GameObject lineButton;
    public GameObject plusButton;
    public GameObject minusButton;
    public GameObject redButton;
    public GameObject blackButton;
    public GameObject pauseButton;
    public GameObject takeWinButton;
    public GameObject hold0button;
    public GameObject hold1button;
    public GameObject hold2button;
    public GameObject paytableButton;

    /// <summary>
    /// Cached in Awake from the matching button objects; their blink animations show which buttons
    /// the player should use next.
    /// </summary>
    AnimationScriptButton spinButtonAnim;
    AnimationScriptButton lineButtonAnim;
    AnimationScriptButton plusButtonAnim;
    AnimationScriptButton minusButtonAnim;
    AnimationScriptButton redButtonAnim;
    AnimationScriptButton blackButtonAnim;
    AnimationScriptButton takeWinButtonAnim;

    public RectTransform topLogo;
    public RectTransform logoLeftGun;
    public RectTransform logoRightGun;

    public GameObject coinsSmallAnim;
    public GameObject freeSpinsTextHolder;

    public AnimationScriptItem betText;
    public AnimationScriptItem winText;
    public AnimationScriptItem lineText;
    public AnimationScriptItem totalText;
    public AnimationScriptItem coinsText;

    public Canvas commonTextHolder;

    public GameObject card;
    Card cardScript;

    AnimationCoins animationCoins;

    public GameObject winLogo;
    public GameObject greatWinLogo;
    public GameObject jackpotLogo;
    
    public GameObject tutorialOverlay;
    public Text tutorialDialogText;
    public GameObject bubonPanel;
    public GameObject bubonRam;
    public GameObject chestWindow;
    public GameObject lostGameWindow;
    public GameObject exitGameWindow;
    public GameObject paytablePaylinesWindow;
    public GameObject menuWindow;
    public GameObject tutorialDialog;
    public GameObject tutorialDialogButton;
    public GameObject paylineNumbersLeft;
    public GameObject paylineNumbersRight;
    AnimationSubscreen tutorialDialogAnimator;

    AudioSource audioSource;
    
    /// <summary>
    /// Multiple of currentBet that gives this spin's win (see getCurrentWin); reset to 0 when a
    /// spin starts and by setButtonsForNewSpin.
    /// </summary>
    public int CURRENT_WIN_MULTIPLIER = 0;
    /// <summary>
    /// Highest single multiplier of the spin; addWinCoins shows the jackpot logo at 100 or more,
    /// the great-win logo from 25 to 99, and otherwise the plain win logo.
    /// </summary>
    public int CURRENT_WIN_MAX_SINGLE_MUL = 0;
    /// <summary>
    /// Set on entering IDLE after a finished spin with no free spins and no hold used, so a spin
    /// played with holds gives none for the next. A paying spin reaches IDLE through take-win,
    /// which clears it.
    /// </summary>
    [HideInInspector]
    public bool canHold = false;

    public GameBarsController gameBarsController;
    [HideInInspector]
    public ChestsController chestsController;

    public DailyRewardViewController dailyRewardsViewController;

    public Text debugText;

    /// <summary>
    /// Set while delayedTestClick waits, so a second trigger during the 0.25 s wait does not
    /// schedule another step; TutorialClick clears it when it finishes.
    /// </summary>
    bool tutorialLock;
    /// <summary>
    /// Keeps the lightUpHoldButtons loop running; SpinClickHandle clears it, so the loop ends after
    /// its current pass.
    /// </summary>
    bool holdAnimControl;
    /// <summary>
    /// Tier for the logo shown on a doubled win: the first count-up of a spin sets it to 1, 2 or 3,
    /// each doubleWin raises it, and a new spin resets it to 0.
    /// </summary>
    int numOfCardsInRow;
    /// <summary>
    /// Blocks the take-win, red and black clicks while a win moves to the balance; cleared on
    /// entering IDLE from a post-spin state.
    /// </summary>
    bool takeWinLock;
    /// <summary>
    /// Set when SpinClickHandle spends a free spin and cleared when decreaseFreeSpins reaches zero;
    /// handleSpinFinished and addWinCoins use it to chain the next free spin.
    /// </summary>
    bool isFreeSpinning;
    /// <summary>
    /// Pairs each plus or minus press with its release, so repeated press events neither stack bet
    /// changes nor start a second quickBetChange.
    /// </summary>
    bool plusMinusPressed = false;
    /// <summary>
    /// Time of the last key or touch; Update compares it with Time.time to lower the frame rate
    /// when the game is idle.
    /// </summary>
    float lastInputTime = 0f;

    int previousStateLock = 0;

    /// <summary>
    /// While either dialog is open, Update ignores Escape.
    /// </summary>
    public bool exitGameDialogVisible = false;
    bool lostGameDialogVisible = false;

    #endregion


    /// <summary>
    /// Runs before any Start, so Game, random and the cached button animators exist before
    /// doOnStart or other callers use them. The tutorial dialog, paytable and menu windows start
    /// hidden.
    /// </summary>
    private void Awake()
    {
        Game = this;
        random = new System.Random();
        DG.Tweening.DOTween.Init(true);
        chestsController = chestWindow.GetComponent<ChestsController>();
        cardScript = card.GetComponent<Card>();
        animationCoins = GetComponent<AnimationCoins>();
        spinButtonAnim = spinButton.GetComponent<AnimationScriptButton>();
        lineButtonAnim = lineButton.GetComponent<AnimationScriptButton>();
        plusButtonAnim = plusButton.GetComponent<AnimationScriptButton>();
        minusButtonAnim = minusButton.GetComponent<AnimationScriptButton>();
        redButtonAnim = redButton.GetComponent<AnimationScriptButton>();
        blackButtonAnim = blackButton.GetComponent<AnimationScriptButton>();
        takeWinButtonAnim = takeWinButton.GetComponent<AnimationScriptButton>();
        audioSource = GetComponent<AudioSource>();
        tutorialDialog.SetActive(false);
        paytablePaylinesWindow.SetActive(false);
        menuWindow.SetActive(false);
    }

    /// <summary>
    /// Caches the tutorial dialog parts only when the tutorial will show; TutorialClick also
    /// fetches them when they are missing. The saved music and sound settings are applied before
    /// the intro coroutine starts.
    /// </summary>
    void Start()
    {
        if (PlayerController.Data.showTutorial)
        {
            tutorialDialogAnimator = tutorialDialog.GetComponent<AnimationSubscreen>();
            // The dialog button is found by position, as the second child of the first child of
            // tutorialDialog, so reordering that hierarchy breaks the lookup.
            tutorialDialogButton = tutorialDialog.transform.GetChild(0).GetChild(1).gameObject;
        }
        if (PlayerController.Data.music)
        {
            startMusic();
        }
        if (!PlayerController.Data.sounds)
        {
            PlayerController.Player.disableSounds();
        }
        StartCoroutine(doOnStart());
    }

    /// <summary>
    /// Plays the intro and waits half a second before touching the reels and the game state, then
    /// starts the tutorial if it is due and refreshes the coin texts.
    /// </summary>
    IEnumerator doOnStart()
    {
        if (!intro.gameObject.activeInHierarchy)
        {
            intro.gameObject.SetActive(true);
        }
        intro.Play();
        yield return new WaitForSeconds(0.5f);
        gameBarsController.wakeUpRigidBodies();
        // A win waiting to be taken from a restored session, or a daily reward window already
        // opened by the time check, is kept. Any other state starts idle.
        if (currentState != GameState.SPINNING_FINISHED_TAKEWIN && currentState != GameState.SPINNING_FINISHED_CHESTS)
        {
            changeGameState(GameState.IDLE);
        }
        if (PlayerController.Data.showTutorial)
        {
            TutorialClick();
        }
        TextController.Texts.reloadCoinsValues();
    }

    /// <summary>
    /// Advances the tutorial after a 0.25 s pause; used where the step is reached inside a count-up
    /// or a button release.
    /// </summary>
    IEnumerator delayedTestClick()
    {
        if (tutorialLock)
        {
            yield break;
        }
        tutorialLock = true;
        yield return new WaitForSeconds(0.25f);
        TutorialClick();
    }

    /// <summary>
    /// Runs the step numbered by tutorialState, then increments the index. Steps lift the button
    /// being taught into the "Tutorial" sorting layer, above the overlay, and later drop it back.
    /// Steps that do nothing (4) or only hide the dialog (2, 7) still count, because the player's
    /// action is what makes the call: for example OnLineClicked runs steps 2 and 3, plus and minus
    /// run 4 and 5, OnClickSpin runs 7, addWinCoins runs 8 and 10, and OnTakeWinClick runs 11.
    /// </summary>
    public void TutorialClick()
    {
        TUTORIAL_ON = true;
        // Fetched here when Start skipped them because showTutorial was false at that time.
        if (tutorialDialogAnimator == null)
        {
            tutorialDialogAnimator = tutorialDialog.GetComponent<AnimationSubscreen>();
        }
        if (tutorialDialogButton == null)
        {
            tutorialDialogButton = tutorialDialog.transform.GetChild(0).GetChild(1).gameObject;
        }
        switch (tutorialState)
        {
            case 0:
                tutorialOverlay.SetActive(true);
                tutorialDialog.SetActive(true);
                tutorialDialogButton.SetActive(true);
                lineButtonAnim.stopAnimation();
                plusButtonAnim.stopAnimation();
                minusButtonAnim.stopAnimation();
                spinButtonAnim.stopAnimation();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_2");

                // Lifts the shared text canvas into the Tutorial layer so the coin and bet texts
                // stay visible above the overlay for the whole tutorial; the final step puts it
                // back.
                commonTextHolder.overrideSorting = true;
                commonTextHolder.sortingLayerName = "Tutorial";
                break;
            case 1:
                tutorialDialogButton.SetActive(false);
                // Fixes the tutorial at 5 lines and bet 1 so later steps can test known values:
                // step 2 waits for lines to be 5, and step 5 waits for bet 5.
                PlayerController.Data.lines = 5;
                gameBarsController.selectActivePaylines();
                PlayerController.Data.lines = 5;
                PlayerController.Data.currentBet = 1;
                TextController.Texts.reloadCoinsValues();

                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_3") + LanguageManager.Instance.GetTextValue("TUT_4") + LanguageManager.Instance.GetTextValue("TUT_5");

                bubonRam.GetComponent<Canvas>().overrideSorting = true;
                bubonRam.GetComponent<Canvas>().sortingOrder = 0;
                bubonRam.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                gameBarsController.bringPaylinesToFront();
                paylineNumbersLeft.GetComponent<Canvas>().overrideSorting = true;
                paylineNumbersLeft.GetComponent<Canvas>().sortingOrder = 1;
                paylineNumbersRight.GetComponent<Canvas>().overrideSorting = true;
                paylineNumbersRight.GetComponent<Canvas>().sortingOrder = 1;
                paylineNumbersLeft.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                paylineNumbersRight.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                // A nested Canvas with overrideSorting draws the line button in the Tutorial
                // layer, and the added GraphicRaycaster lets it take clicks there; step 3 destroys
                // both again.
                lineButton.AddComponent<Canvas>().overrideSorting = true;
                lineButton.AddComponent<GraphicRaycaster>();
                lineButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                lineButtonAnim.startAnimation();

                break;
            case 2:

                tutorialDialogAnimator.HideDialog();
                break;
            case 3:
                // Reached once lines reach the maximum (through OnLineClicked); focus moves from
                // the line button to plus and minus.
                gameBarsController.bringPaylinesBack();
                lineButtonAnim.stopAnimation();
                Destroy(lineButton.GetComponent<GraphicRaycaster>());
                Destroy(lineButton.GetComponent<Canvas>());
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_6") + LanguageManager.Instance.GetTextValue("TUT_7");
                tutorialDialogAnimator.ShowDialog();
                plusButtonAnim.startAnimation();
                minusButtonAnim.startAnimation();
                plusButton.AddComponent<GraphicRaycaster>();
                plusButton.GetComponentInParent<Canvas>().overrideSorting = true;
                plusButton.GetComponentInParent<Canvas>().sortingLayerName = "Tutorial";
                minusButton.AddComponent<GraphicRaycaster>();
                minusButton.GetComponentInParent<Canvas>().overrideSorting = true;
                minusButton.GetComponentInParent<Canvas>().sortingLayerName = "Tutorial";
                break;
            case 4:

                break;
            case 5:
                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogButton.SetActive(true);
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_8");
                plusButtonAnim.stopAnimation();
                minusButtonAnim.stopAnimation();
                Destroy(plusButton.GetComponentInParent<GraphicRaycaster>());
                Destroy(plusButton.GetComponentInParent<Canvas>());
                Destroy(minusButton.GetComponentInParent<GraphicRaycaster>());
                Destroy(minusButton.GetComponentInParent<Canvas>());
                break;
            case 6:
                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_9");
                tutorialDialogButton.SetActive(false);
                spinButtonAnim.startAnimation();
                // The spin button already carries its own Canvas, so only the raycaster is added
                // before it is lifted.
                spinButton.AddComponent<GraphicRaycaster>();
                spinButton.GetComponent<Canvas>().overrideSorting = true;
                spinButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                gameBarsController.bringPaylinesToFront();
                break;
            case 7:

                tutorialDialogAnimator.HideDialog();
                break;
            // Reached from addWinCoins after the tutorial spin's win has counted up; the dialog
            // button returns so the player can move on to step 9.
            case 8:
                takeWinButtonAnim.stopAnimation();
                redButtonAnim.stopAnimation();
                blackButtonAnim.stopAnimation();
                tutorialDialogButton.SetActive(true);
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_10");
                tutorialDialogAnimator.ShowDialog();
                bubonRam.GetComponent<Canvas>().sortingLayerName = "Default";
                bubonRam.GetComponent<Canvas>().overrideSorting = false;
                gameBarsController.bringPaylinesBack();
                spinButtonAnim.stopAnimation();
                Destroy(spinButton.GetComponent<GraphicRaycaster>());
                Destroy(spinButton.GetComponent<Canvas>());
                break;
            case 9:
                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_11") + LanguageManager.Instance.GetTextValue("TUT_12");
                tutorialDialogButton.SetActive(false);
                // The card is lifted by its sorting layer only; step 10 returns it to Default.
                card.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                redButtonAnim.startAnimation();
                blackButtonAnim.startAnimation();
                redButton.AddComponent<GraphicRaycaster>();
                redButton.GetComponent<Canvas>().overrideSorting = true;
                redButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                blackButton.AddComponent<GraphicRaycaster>();
                blackButton.GetComponent<Canvas>().overrideSorting = true;
                blackButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                break;
            // Reached from addWinCoins after a doubled win; focus moves from the red and black
            // buttons to take win.
            case 10:
                redButtonAnim.stopAnimation();
                blackButtonAnim.stopAnimation();
                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_13");
                animationCoins.bringToTutorial();
                takeWinButtonAnim.startAnimation();
                takeWinButton.AddComponent<GraphicRaycaster>();
                takeWinButton.GetComponent<Canvas>().overrideSorting = true;
                takeWinButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                card.GetComponent<Canvas>().sortingLayerName = "Default";
                Destroy(redButton.GetComponent<GraphicRaycaster>());
                Destroy(redButton.GetComponent<Canvas>());
                Destroy(blackButton.GetComponent<GraphicRaycaster>());
                Destroy(blackButton.GetComponent<Canvas>());
                break;
        }
        Log.l("test click" + tutorialState);
        tutorialState = tutorialState + 1;
        // The call made with tutorialState 11 (from OnTakeWinClick) is the last. It undoes every
        // remaining Tutorial-layer lift, saves showTutorial as false and restores the normal spin
        // button blinking.
        if (tutorialState > 11)
        {
            commonTextHolder.sortingLayerName = "Default";
            commonTextHolder.overrideSorting = false;
            tutorialDialogAnimator.HideDialog();
            Destroy(takeWinButton.GetComponent<GraphicRaycaster>());
            Destroy(takeWinButton.GetComponent<Canvas>());
            animationCoins.sendBack();
            Destroy(redButton.GetComponent<GraphicRaycaster>());
            Destroy(redButton.GetComponent<Canvas>());
            Destroy(blackButton.GetComponent<GraphicRaycaster>());
            Destroy(blackButton.GetComponent<Canvas>());

            TUTORIAL_ON = false;
            PlayerController.Data.showTutorial = false;
            PlayerController.Save();
            tutorialOverlay.SetActive(false);
            tutorialDialog.SetActive(false);
            setButtonsForNewSpin();
        }
        tutorialLock = false;
    }


    #region Game states

    /// <summary>
    /// Static entry for every state change; each call records the old state and runs the entry
    /// branch of the new one. Branches may call it again, and onHideSubmenu calls it with the saved
    /// state to re-enter that state after a window closes.
    /// </summary>
    public static void changeGameState(GameState newState)
    {

        previousState = currentState;
        currentState = newState;
        Log.l("NewGamestate: " + currentState + " && PreviousState: " + previousState);
        switch (newState)
        {
            case GameState.IDLE:
                // Each arrival in IDLE saves the player data before any further branching.
                PlayerController.Save();
                if (previousState == GameState.SPINNING_FINISHED)
                {
                    if (PlayerController.Data.numberOfFreeSpins == 0)
                    {
                        // A spin played with any hold gives no hold on the next. Otherwise the
                        // hold buttons start blinking, and stopping the loop by name before
                        // starting it by name keeps only one loop running.
                        if ((holdStates[0] || holdStates[1] || holdStates[2]))
                        {
                            Game.canHold = false;
                        }
                        else
                        {
                            Game.StopCoroutine("lightUpHoldButtons");
                            Game.StartCoroutine("lightUpHoldButtons");
                            Game.canHold = true;
                        }
                    }
                }
                else if (previousState == GameState.SPINNING_FINISHED_TAKEWIN || previousState == GameState.SPINNING_FINISHED_TIPCARD || previousState == GameState.SPINNING_FINISHED_CHESTS)
                {
                    // Leaving a post-spin state clears the take-win lock and the spin's paylines
                    // and item animations.
                    Game.takeWinLock = false;
                    Game.canHold = false;
                    Game.gameBarsController.stopAllItemAnimations();
                    Game.gameBarsController.deselectAllPaylines();
                }
                // Holds are cleared on every IDLE entry, including the canHold case above, so
                // holds chosen in IDLE last through exactly the next spin.
                holdStates = new bool[] { false, false, false, };
                Game.hold0button.GetComponent<AnimationScriptButton>().setOffState();
                Game.hold1button.GetComponent<AnimationScriptButton>().setOffState();
                Game.hold2button.GetComponent<AnimationScriptButton>().setOffState();

                // With free spins left, the next spin starts by itself after the pause in
                // delayedSpinStart, and the take-win, red and black blinking is stopped.
                if (PlayerController.Data.numberOfFreeSpins > 0)
                {
                    Game.stopTakeWinRedBlackAnimation();
                    Game.StartCoroutine(Game.delayedSpinStart());
                }
                else
                {
                    // The daily reward shows when daysInRow is 1 to 15; canShowDailyBonus is
                    // cleared so a later IDLE entry does not show it again.
                    if (PlayerController.Data.daysInRow <= 15 && PlayerController.Data.daysInRow > 0 && PlayerController.Player.canShowDailyBonus)
                    {
                        Log.l("Daily offer");
                        // The nested call sets previousState to IDLE and currentState to
                        // SPINNING_FINISHED_CHESTS. The code below then runs with those values, so
                        // setButtonsForNewSpin blinks the line and bet buttons and the values are
                        // recalculated.
                        changeGameState(GameState.SPINNING_FINISHED_CHESTS);
                        Game.dailyRewardsViewController.showDailyRewardWindow();
                        PlayerController.Player.canShowDailyBonus = false;
                    }
                    Game.setButtonsForNewSpin();
                    if (previousState != GameState.SPINNING_FINISHED_TAKEWIN
                        && previousState != GameState.SPINNING_FINISHED_CHESTS)
                    {
                        Log.l("Recalculate Values : Change state");
                        PlayerController.Player.recalculateValues();
                        TextController.Texts.reloadCoinsValues();
                    }
                    // With no coins a spin is tried at once, so SpinClickHandle shows the
                    // lost-game window or lowers the bet without a click.
                    if (PlayerController.Data.coins == 0)
                    {
                        Game.SpinClickHandle();
                    }
                }
                break;
            case GameState.SPINNING:

                // Spinning only stops the blinking of the setup buttons; input handlers refuse
                // most clicks through isSpinning.
                Game.turnOffButtonsWhilePlaying();
                break;
            case GameState.SPINNING_FINISHED:
                Game.handleSpinFinished();
                break;
            case GameState.SPINNING_FINISHED_TAKEWIN:
                Game.turnOffButtonsWhilePlaying();
                // During free spins the win keeps accumulating in currentWin and the next spin
                // starts immediately; the holds are cleared first because free spins allow none.
                if (PlayerController.Data.numberOfFreeSpins > 0)
                {
                    Game.canHold = false;
                    holdStates = new bool[] { false, false, false, };
                    Game.hold0button.GetComponent<AnimationScriptButton>().setOffState();
                    Game.hold1button.GetComponent<AnimationScriptButton>().setOffState();
                    Game.hold2button.GetComponent<AnimationScriptButton>().setOffState();
                    Game.SpinClickHandle();
                }
                else
                {
                    // Only without free spins may the player gamble or take the win.
                    Game.turnOnButtonsAfterSpin();
                }
                break;
            // The chests state has no entry logic; callers open the chest or daily reward window
            // themselves.
            case GameState.SPINNING_FINISHED_CHESTS:
                break;

        }

    }

    /// <summary>
    /// Pause before an automatic free spin: 0.5 s after a take-win or chest window and 1.65 s
    /// otherwise, then the spin starts without a click.
    /// </summary>
    IEnumerator delayedSpinStart()
    {
        if (previousState == GameState.SPINNING_FINISHED_CHESTS || previousState == GameState.SPINNING_FINISHED_TAKEWIN)
        {
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return new WaitForSeconds(1.65f);
        }
        SpinClickHandle();
    }

    /// <summary>
    /// Loops while holdAnimControl is true: lights the unheld buttons one by one 0.1 s apart, keeps
    /// them lit 0.6 s, turns them off in the same order, then rests 1 s, so one pass takes 2 s.
    /// Held buttons are skipped so their on state stays visible. The loop ends when changeGameState
    /// or yesResetLostGame stops it by name, or when SpinClickHandle clears holdAnimControl.
    /// </summary>
    IEnumerator lightUpHoldButtons()
    {
        holdAnimControl = true;
        Log.l("lightUpHoldButtons");
        hold0button.GetComponent<AnimationScriptButton>().setNewOffState();
        hold1button.GetComponent<AnimationScriptButton>().setNewOffState();
        hold2button.GetComponent<AnimationScriptButton>().setNewOffState();
        while (holdAnimControl)
        {
            yield return new WaitForSeconds(0.1f);
            if (!holdStates[0])
            {
                hold0button.GetComponent<AnimationScriptButton>().setNewOnState();
            }
            yield return new WaitForSeconds(0.1f);
            if (!holdStates[1])
            {
                hold1button.GetComponent<AnimationScriptButton>().setNewOnState();
            }
            yield return new WaitForSeconds(0.1f);
            if (!holdStates[2])
            {
                hold2button.GetComponent<AnimationScriptButton>().setNewOnState();
            }
            yield return new WaitForSeconds(0.6f);
            if (!holdStates[0])
            {
                hold0button.GetComponent<AnimationScriptButton>().setNewOffState();
            }
            yield return new WaitForSeconds(0.1f);
            if (!holdStates[1])
            {
                hold1button.GetComponent<AnimationScriptButton>().setNewOffState();
            }
            yield return new WaitForSeconds(0.1f);
            if (!holdStates[2])
            {
                hold2button.GetComponent<AnimationScriptButton>().setNewOffState();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Spin win in coins. Example: currentBet 3 and CURRENT_WIN_MULTIPLIER 12 give 36.
    /// </summary>
    int getCurrentWin()
    {
        Log.l("getCurrentWin: " + PlayerController.Data.currentBet + " MULTIPLIER: " + CURRENT_WIN_MULTIPLIER + " Current win: " + (PlayerController.Data.currentBet * CURRENT_WIN_MULTIPLIER));
        return PlayerController.Data.currentBet * CURRENT_WIN_MULTIPLIER;
    }

    /// <summary>
    /// Scores the finished spin: the pattern, scatter and chest checks run before getCurrentWin
    /// reads the multiplier. A win counts up in addWinCoins, which picks the next state itself.
    /// Without a win the next state is chosen here in this order: the next free spin, the bonus
    /// chests, take-win when an earlier win is pending, otherwise IDLE.
    /// </summary>
    void handleSpinFinished()
    {
        canPause = false;
        Log.l("handleSpinFinished freeSpinning" + isFreeSpinning);
        gameBarsController.checkAllPatterns();
        gameBarsController.checkForScatter();
        gameBarsController.checkForChests();
        // Drops from the 60 fps set by SpinClickHandle to 30; the count-up animations divide by
        // targetFrameRate, so here they take at most 30 frames.
        Application.targetFrameRate = 30;
        if (getCurrentWin() > 0)
        {
            // Started by name, which allows a single argument; false marks a fresh spin win rather
            // than a doubled one.
            StartCoroutine("addWinCoins", false);
        }
        else
        {
            canPause = true;
            if (PlayerController.Data.numberOfFreeSpins > 0 && isFreeSpinning)
            {
                SpinClickHandle();
            }
            else if (gameBarsController.BONUS_GAME)
            {
                changeGameState(GameState.SPINNING_FINISHED_CHESTS);
                chestsController.showChestsWindow();
            }
            else if (isFreeSpinning && PlayerController.Data.currentWin > 0)
            {
                changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
            }
            else
            {
                if (PlayerController.Data.currentWin > 0)
                {
                    changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
                }
                else
                {
                    changeGameState(GameState.IDLE);
                }
                PlayerController.Save();
            }
        }
    }

    #endregion


    #region Take win and card

    /// <summary>
    /// StartCoroutine runs addWinCoins up to its first yield before returning, so numOfCardsInRow
    /// is raised before the coroutine picks its logo after the 0.2 s wait.
    /// </summary>
    public void doubleWin()
    {
        StartCoroutine(addWinCoins(true));
        numOfCardsInRow++;
    }

    /// <summary>
    /// Drains the pending win to zero without adding it to the balance, then enters IDLE.
    /// </summary>
    public void removeWinCoins()
    {
        StartCoroutine("transferWinToBalance", true);
    }

    /// <summary>
    /// Counts the win up one step per frame, then routes to the next state. A fresh win takes its
    /// logo tier from CURRENT_WIN_MAX_SINGLE_MUL and a doubled one from numOfCardsInRow. Example
    /// for a fresh win: bet 2 and multiplier 50 at 30 fps give a win of 100 and delta 3.33, cast to
    /// 3 over 30 frames, which adds 90; the exact total is set after the loop.
    /// </summary>
    IEnumerator addWinCoins(bool doubleWin)
    {
        // Waits for the paytable window to close, so the count-up is seen.
        while (Game.paytablePaylinesWindow.activeInHierarchy)
        {
            yield return new WaitForEndOfFrame();
        }

        // The paytable button stays disabled during the count-up and is enabled again after it.
        paytableButton.GetComponent<Button>().interactable = false;
        winText.setOnState();
        yield return new WaitForSeconds(0.2f);
        if (!doubleWin)
        {
            // A fresh win also sets numOfCardsInRow, so later doubles start from this tier.
            if (CURRENT_WIN_MAX_SINGLE_MUL >= 100)
			{
			    numOfCardsInRow = 3;
                jackpotLogo.SetActive(true);
                jackpotLogo.GetComponent<AnimationWin>().showWinGraphics();
			}
			else if (CURRENT_WIN_MAX_SINGLE_MUL >= 25)
			{
			    numOfCardsInRow = 2;
			    greatWinLogo.SetActive(true);
			    greatWinLogo.GetComponent<AnimationWin>().showWinGraphics();
			}
			else
			{
			    numOfCardsInRow = 1;
			    winLogo.SetActive(true);
			    winLogo.GetComponent<AnimationWin>().showWinGraphics();
			}
        }
        else
        {
            if (numOfCardsInRow >= 3)
            {
                jackpotLogo.SetActive(true);
                jackpotLogo.GetComponent<AnimationWin>().showWinGraphics();
            }
            else if (numOfCardsInRow == 2)
            {
                greatWinLogo.SetActive(true);
                greatWinLogo.GetComponent<AnimationWin>().showWinGraphics();
            }
            else
            {
                winLogo.SetActive(true);
                winLogo.GetComponent<AnimationWin>().showWinGraphics();
            }
        }

        float delta = 0f;
        int tempCoins = 0;
        tempCoins = PlayerController.Data.currentWin;
        if (doubleWin)
        {
            // When doubling, the count-up covers the whole current win, so it ends at twice the
            // old amount. Example: currentWin 40 at 30 fps gives delta 1.33, cast to 1, over 30
            // frames, then the assignment after the loop sets 80.
            delta = PlayerController.Data.currentWin / (float) Application.targetFrameRate;
        }
        else
        {
            delta = getCurrentWin() / (float) Application.targetFrameRate;
        }
        // At least 1 coin per frame, and the frame count is capped by the win, so small wins still
        // end on time. Example: a win of 10 at 30 fps gives delta 1 over 10 frames.
        if (delta < 1)
        {
            delta = 1;
        }
        int frames = getCurrentWin() < Application.targetFrameRate ? getCurrentWin() : Application.targetFrameRate;
        if (doubleWin)
        {
            frames = PlayerController.Data.currentWin < Application.targetFrameRate ? PlayerController.Data.currentWin : Application.targetFrameRate;
        }
        for (int i = 0; i < frames; i++)
        {
            PlayerController.Data.currentWin += (int) delta;
            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }
        if (doubleWin)
        {

            PlayerController.Data.currentWin = tempCoins * 2;
        }
        else
        {
            // This overwrites the animated increments with the exact sum of the earlier win and
            // this spin's win; during free spins the earlier win is the running total from earlier
            // free spins.
            PlayerController.Data.currentWin = tempCoins + getCurrentWin();
        }
        TextController.Texts.reloadCoinsValues();
        winText.setOffState();
        paytableButton.GetComponent<Button>().interactable = true;
        yield return new WaitForSeconds(0.2f);
        // The bonus chests come first, but only once the free spins are used up; during free spins
        // the next spin starts instead, unless this was a doubled win.
        if (gameBarsController.BONUS_GAME && PlayerController.Data.numberOfFreeSpins == 0)
        {
            yield return new WaitForSeconds(0.2f);
            changeGameState(GameState.SPINNING_FINISHED_CHESTS);
            chestsController.showChestsWindow();
        }
        else if (PlayerController.Data.numberOfFreeSpins > 0 && !doubleWin && isFreeSpinning)
        {
            SpinClickHandle();
        }
        else
        {
            // Tutorial steps 8 and 10 wait for the fresh and the doubled win count-ups.
            if (TUTORIAL_ON)
            {
                if (tutorialState == 8 || tutorialState == 10)
                {
                    StartCoroutine(delayedTestClick());
                }
            }
            changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
        }
        PlayerController.Save();
    }

    /// <summary>
    /// Adds a reward to the pending win and then moves it to the balance; chestsAddCoins only adds
    /// it to the pending win.
    /// </summary>
    public void rewardAddCoins(int amount)
    {
        StartCoroutine(addCoins(amount, true));
    }

    public void chestsAddCoins(int amount)
    {
        StartCoroutine(addCoins(amount, false));
    }

    /// <summary>
    /// The same count-up as addWinCoins, always with the plain win logo and no state change.
    /// Example: amount 45 at 30 fps gives delta 1.5, cast to 1, so 30 frames add 30; currentWin is
    /// then set to its old value plus 45.
    /// </summary>
    IEnumerator addCoins(int amount, bool takeWin)
    {
        winText.setOnState();
        winLogo.SetActive(true);
        winLogo.GetComponent<AnimationWin>().showWinGraphics();

        int tempCoins = 0;
        float delta = 0f;
        tempCoins = PlayerController.Data.currentWin;
        delta = (float) amount / Application.targetFrameRate;
        if (delta < 1)
        {
            delta = 1;
        }
        int frames = amount < Application.targetFrameRate ? amount : Application.targetFrameRate;
        for (int i = 0; i < frames; i++)
        {
            PlayerController.Data.currentWin += (int) delta;
            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }
        PlayerController.Data.currentWin = amount + tempCoins;
        TextController.Texts.reloadCoinsValues();
        winText.setOffState();
        if (takeWin)
        {
            // Locks the take-win buttons before the 0.4 s pause, so a click cannot start a second
            // transfer.
            takeWinLock = true;
            yield return new WaitForSeconds(0.4f);
            StartCoroutine("transferWinToBalance", false);
        }
    }

    /// <summary>
    /// Tutorial step 11 runs even when the click is then ignored. The transfer starts only in
    /// SPINNING_FINISHED_TAKEWIN, with the card hidden and no transfer running, and the lock stays
    /// until IDLE.
    /// </summary>
    public void OnTakeWinClick()
    {
        if (TUTORIAL_ON && tutorialState == 11)
        {
            TutorialClick();
            paytableButton.GetComponent<AnimationScriptButton>().setOffState();
            paytableButton.GetComponent<Button>().interactable = true;
            pauseButton.GetComponent<Button>().interactable = true;
        }
        if (card.GetComponent<Card>().cardVisible == true)
        {
            return;
        }
        if (takeWinLock)
        {
            return;
        }
        if (currentState == GameState.SPINNING_FINISHED_TAKEWIN)
        {
            takeWinLock = true;
            StartCoroutine("transferWinToBalance", false);
        }
    }

    /// <summary>
    /// Moves currentWin to coins frame by frame and ends in IDLE; with removeOnly true the win is
    /// only drained. Example: a win of 50 at 30 fps gives deltaC 1.67, cast to 1, so 30 frames move
    /// 30; then coins is set to the old balance plus 50 and currentWin to 0.
    /// </summary>
    IEnumerator transferWinToBalance(bool removeOnly)
    {
        if (!removeOnly)
        {
            animationCoins.animateAllCoins();
        }
        coinsText.setOnState();
        yield return new WaitForSeconds(0.2f);
        float deltaC = 0f;
        int tempCoins = 0;
        int currentWinTemp = 0;
        deltaC = (float) PlayerController.Data.currentWin / Application.targetFrameRate;
        if (deltaC < 1)
        {
            deltaC = 1;
        }
        currentWinTemp = PlayerController.Data.currentWin;
        tempCoins = PlayerController.Data.coins;
        int frames = PlayerController.Data.currentWin < Application.targetFrameRate ? PlayerController.Data.currentWin : Application.targetFrameRate;
        for (int i = 0; i < frames; i++)
        {
            PlayerController.Data.currentWin -= (int) deltaC;
            if (!removeOnly)
            {
                PlayerController.Data.coins += (int) deltaC;
            }
            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }
        canPause = true;
        if (!removeOnly)
        {
            PlayerController.Data.coins = tempCoins + currentWinTemp;
        }
        PlayerController.Data.currentWin = 0;
        TextController.Texts.reloadCoinsValues();
        coinsText.setOffState();
        PlayerController.Save();
        changeGameState(GameState.IDLE);
    }

    /// <summary>
    /// Started by SpinClickHandle just before gameBarsController.startSpinning, so the balance
    /// counts down while the spin runs.
    /// </summary>
    IEnumerator decreaseCoinsBalance(int value)
    {
        coinsText.setOnState();
        yield return new WaitForSeconds(0.2f);
        float deltaC = 0f;
        int tempCoins = 0;
        // This always spreads over 60 frames, matching the targetFrameRate of 60 set by
        // SpinClickHandle. Example: bet 150 removes 2 per frame for 60 frames, then the
        // assignment after the loop sets the exact value.
        deltaC = value / 60f;
        if (deltaC < 1)
        {
            deltaC = 1;
        }
        tempCoins = PlayerController.Data.coins;
        int frames = value < 60 ? value : 60;
        for (int i = 0; i < frames; i++)
        {
            PlayerController.Data.coins -= (int) deltaC;
            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }

        PlayerController.Data.coins = tempCoins - value;
        TextController.Texts.reloadCoinsValues();
        coinsText.setOffState();
    }

    #endregion


    #region Buttons and animations

    /// <summary>
    /// Blinks the line and bet buttons; setButtonsForNewSpin calls it when the previous state was
    /// IDLE.
    /// </summary>
    void initBlink()
    {
        lineButtonAnim.startAnimation();
        plusButtonAnim.startAnimation();
        minusButtonAnim.startAnimation();
    }

    /// <summary>
    /// Stops the blinking of the buttons that set up a spin.
    /// </summary>
    void turnOffButtonsWhilePlaying()
    {
        spinButtonAnim.stopAnimation();
        lineButtonAnim.stopAnimation();
        plusButtonAnim.stopAnimation();
        minusButtonAnim.stopAnimation();
    }

    /// <summary>
    /// Blinks the take-win, red and black choices after a paying spin; during the tutorial the
    /// steps start these themselves.
    /// </summary>
    void turnOnButtonsAfterSpin()
    {
        if (TUTORIAL_ON)
        {
            return;
        }
        takeWinButtonAnim.startAnimation();
        redButtonAnim.startAnimation();
        blackButtonAnim.startAnimation();
    }

    /// <summary>
    /// Prepares the buttons for the next spin and clears CURRENT_WIN_MULTIPLIER. The spin, line and
    /// bet buttons blink only without free spins and outside the tutorial, but initBlink runs
    /// whenever previousState is IDLE.
    /// </summary>
    void setButtonsForNewSpin()
    {
        if (PlayerController.Data.numberOfFreeSpins == 0 && !TUTORIAL_ON)
        {
            lineButtonAnim.startAnimation();
            plusButtonAnim.startAnimation();
            minusButtonAnim.startAnimation();
            spinButton.GetComponent<AnimationScriptButton>().startAnimation();
        }
        stopTakeWinRedBlackAnimation();
        if (previousState == GameState.IDLE)
        {
            initBlink();
        }
        CURRENT_WIN_MULTIPLIER = 0;
    }

    void stopTakeWinRedBlackAnimation()
    {
        takeWinButtonAnim.stopAnimation();
        redButtonAnim.stopAnimation();
        blackButtonAnim.stopAnimation();
    }

    /// <summary>
    /// Zero clears the count and hides the label; any other value is added to the remaining free
    /// spins and the label blinks. Example: 3 left plus 10 gives 13.
    /// </summary>
    public void setNumberOfFreeSpins(int i)
    {
        if (i == 0)
        {
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
            PlayerController.Data.numberOfFreeSpins = 0;
            TextController.Texts.setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
        }
        else
        {
            PlayerController.Data.numberOfFreeSpins = PlayerController.Data.numberOfFreeSpins + i;
            TextController.Texts.setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
            StartCoroutine("blinkFreeSpins", false);
        }
    }

    /// <summary>
    /// Spends one free spin. At zero the label turns off and isFreeSpinning ends, so the spin now
    /// starting is the last free one; otherwise the label blinks.
    /// </summary>
    public void decreaseFreeSpins()
    {
        if (PlayerController.Data.numberOfFreeSpins > 0)
        {
            PlayerController.Data.numberOfFreeSpins = PlayerController.Data.numberOfFreeSpins - 1;
            if (PlayerController.Data.numberOfFreeSpins == 0)
            {
                freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
                isFreeSpinning = false;
            }
            else
            {
                StartCoroutine("blinkFreeSpins", true);
            }
            TextController.Texts.setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
        }
    }

    /// <summary>
    /// Decrease: off, on, off, on in 0.4 s steps (1.6 s), ending lit. Increase: two 1 s on/off
    /// cycles, then lit.
    /// </summary>
    IEnumerator blinkFreeSpins(bool decrease)
    {
        if (decrease)
        {
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
            yield return new WaitForSeconds(0.4f);
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
            yield return new WaitForSeconds(0.4f);
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
            yield return new WaitForSeconds(0.4f);
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
                yield return new WaitForSeconds(0.5f);
                freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
                yield return new WaitForSeconds(0.5f);
            }
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Refused in every post-spin state (see isSpinning) and while free spins remain, since those
    /// spin on their own. In tutorial step 7 the click is the spin itself.
    /// </summary>
    public void OnClickSpin()
    {
        if (isSpinning() || PlayerController.Data.numberOfFreeSpins > 0 )
        {
            return;
        }
        if (TUTORIAL_ON && tutorialState == 7)
        {
            TutorialClick();
        }
        SpinClickHandle();
    }

    /// <summary>
    /// Starts a spin when the total bet fits the balance or a free spin remains; a paid spin
    /// animates the bet off the balance, and a free one spends a free spin instead. Otherwise it
    /// shows the lost-game window when nothing is left to lower (bet 1, 1 line, no coins, no
    /// pending win) and the previous state was not the chests, else it lowers the bet to fit.
    /// </summary>
    void SpinClickHandle()
    {
        canPause = true;
        // Spins run at 60 fps; handleSpinFinished drops back to 30, and Update to 15 when the game
        // is idle.
        Application.targetFrameRate = 60;

        if (PlayerController.Data.totalBet <= PlayerController.Data.coins || PlayerController.Data.numberOfFreeSpins > 0)
        {
            // Ends the hold blink loop and clears the last spin's win data.
            holdAnimControl = false;
            CURRENT_WIN_MULTIPLIER = 0;
            CURRENT_WIN_MAX_SINGLE_MUL = 0;
            numOfCardsInRow = 0;

            if (PlayerController.Data.numberOfFreeSpins == 0)
            {
                StartCoroutine(decreaseCoinsBalance(PlayerController.Data.totalBet));

            }
            else
            {
                isFreeSpinning = true;
                decreaseFreeSpins();
            }
            spinButton.GetComponent<AnimationScriptButton>().stopAnimation();
            gameBarsController.startSpinning();
        }
        else if (PlayerController.Data.currentWin == 0 && PlayerController.Data.lines == 1 && PlayerController.Data.currentBet == 1 && PlayerController.Data.coins == 0 && previousState != GameState.SPINNING_FINISHED_CHESTS)
        {
            lostGameWindow.SetActive(true);
            lostGameDialogVisible = true;
        }
        else
        {
            adjustBetToCurrentBalance();
            TextController.Texts.reloadCoinsValues();
        }
    }

    /// <summary>
    /// Lowers the bet until it fits: first currentBet down to 1, then lines down to 1 one at a time
    /// (a line count of 0 is first set to 8), checking totalBet again on each pass. When it fits,
    /// SpinClickHandle runs again and spins; at the minimum the loop stops and shows the lost-game
    /// window only when no win is pending.
    /// </summary>
    void adjustBetToCurrentBalance()
    {
        Debug.Log("Adjust bet ballance");
        while (true)
        {
            if (PlayerController.Data.totalBet > PlayerController.Data.coins)
            {
                if (PlayerController.Data.currentBet > 1)
                {
                    PlayerController.Player.decreaseBet();
                }
                else if (PlayerController.Data.lines == 0)
                {
                    PlayerController.Data.lines = 8;
                    gameBarsController.selectActivePaylines();
                }
                else if (PlayerController.Data.lines > 1)
                {
                    PlayerController.Data.lines = PlayerController.Data.lines - 1;
                    gameBarsController.selectActivePaylines();
                }
                else
                {
                    if (PlayerController.Data.currentWin == 0)
                    {
                        lostGameWindow.SetActive(true);
                        lostGameDialogVisible = true;
                    }
                    break;
                }
            }
            else
            {
                SpinClickHandle();
                break;
            }
        }
    }

    /// <summary>
    /// Refuses to hold this button when both other buttons are held, so at most two holds exist;
    /// the same rule guards buttons 1 and 2 below.
    /// </summary>
    public void OnHold0Clicked()
    {
        if (holdStates[1] == false || holdStates[2] == false)
        {
            HoldClicked(0);
        }
    }

    public void OnHold1Clicked()
    {
        if (holdStates[0] == false || holdStates[2] == false)
        {
            HoldClicked(1);
        }
    }

    public void OnHold2Clicked()
    {
        if (holdStates[0] == false || holdStates[1] == false)
        {
            HoldClicked(2);
        }
    }

    /// <summary>
    /// Toggles a hold only outside the spin states and only after canHold was granted on entering
    /// IDLE.
    /// </summary>
    void HoldClicked(int i)
    {
        if (isSpinning() || !canHold)
        {
            return;
        }
        if (holdStates[i])
        {
            getHoldButton(i).GetComponent<AnimationScriptButton>().setOffState();
            holdStates[i] = false;
        }
        else
        {
            getHoldButton(i).GetComponent<AnimationScriptButton>().setOnState();
            holdStates[i] = true;
        }
    }

    /// <summary>
    /// Any index other than 1 or 2 maps to hold0button.
    /// </summary>
    GameObject getHoldButton(int i)
    {
        switch (i)
        {
            case (0):
                return hold0button;
            case (1):
                return hold1button;
            case (2):
                return hold2button;
            default:
                return hold0button;
        }
    }

    /// <summary>
    /// Refused while the chests or the bonus game are pending. Opening sets the PAYTABLE state and
    /// starts the pause timer; onHideSubmenu ends both.
    /// </summary>
    public void OnPaytableClick()
    {
        if (currentState == GameState.SPINNING_FINISHED_CHESTS || gameBarsController.BONUS_GAME)
        {
            return;
        }
        if (TUTORIAL_ON && tutorialState == 12)
        {
            TutorialClick();
        }
        changeGameState(GameState.PAYTABLE);
        pauseTime = Time.time;
        paytablePaylinesWindow.SetActive(true);
    }

    /// <summary>
    /// Opens the menu as a pause; refused during the chest window and while a win is being scored.
    /// The timer and the state are restored by onHideSubmenu.
    /// </summary>
    public void OnPauseClick()
    {
        if (currentState == GameState.SPINNING_FINISHED_CHESTS || !canPause)
        {
            return;
        }
        changeGameState(GameState.MENU);
        pauseTime = Time.time;
        menuWindow.SetActive(true);
    }

    /// <summary>
    /// Same guard as pause, but opens the exit dialog; exitGameDialogVisible keeps Update from
    /// reacting to Escape until noExitGame clears it.
    /// </summary>
    public void OnBackKeyClick()
    {
        if (currentState == GameState.SPINNING_FINISHED_CHESTS || !canPause)
        {
            return;
        }
        changeGameState(GameState.MENU);
        pauseTime = Time.time;
        exitGameDialogVisible = true;
        exitGameWindow.SetActive(true);
    }

    /// <summary>
    /// Only waits one second and changes nothing.
    /// </summary>
    IEnumerator delayOnlyOnce()
    {
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// During the tutorial the line count can only grow to the maximum and then stops. Step 2 runs
    /// on the first click from 5 lines, and step 3 is scheduled once the count, checked after
    /// cyclePaylines runs, reaches the maximum. Free spins keep the line count fixed.
    /// </summary>
    public void OnLineClicked()
    {
        if (isSpinning())
        {
            return;
        }
        if (TUTORIAL_ON && PlayerController.Data.lines == PlayerController.Player.MAX_NUM_OF_LINES)
        {
            return;
        }
        if ((TUTORIAL_ON && PlayerController.Data.lines == 5 && tutorialState == 2))
        {
            TutorialClick();
        }
        Log.l("LineClick");
        if (PlayerController.Data.numberOfFreeSpins == 0)
        {
            gameBarsController.cyclePaylines();
        }
        if (TUTORIAL_ON && tutorialState == 3 && PlayerController.Data.lines == PlayerController.Player.MAX_NUM_OF_LINES)
        {
            StartCoroutine(delayedTestClick());
        }
    }

    /// <summary>
    /// Flashes the line label for 0.2 s.
    /// </summary>
    IEnumerator highlightLineHeader()
    {
        lineText.setOnState();
        yield return new WaitForSeconds(0.2f);
        lineText.setOffState();
    }

    /// <summary>
    /// Outside the tutorial a press raises the bet once and, while held, quickBetChange keeps
    /// raising it until release. In tutorial step 5 the bet stops at 5, and step 4 runs on the
    /// first press.
    /// </summary>
    public void OnPlusPressed()
    {
        if (plusMinusPressed)
        {
            return;
        }
        // The flag is set before the spinning check, so the matching release still clears it.
        plusMinusPressed = true;
        if (isSpinning())
        {
            return;
        }
        if (PlayerController.Data.numberOfFreeSpins == 0)
        {
            if (TUTORIAL_ON && tutorialState == 5 && PlayerController.Data.currentBet == 5)
            {
                return;
            }
            betText.setOnState();
            totalText.setOnState();
            PlayerController.Player.increaseBet();
            if (!TUTORIAL_ON)
            {
                StartCoroutine("quickBetChange", true);
            }
            else if (tutorialState == 4)
            {
                TutorialClick();
            }
        }
    }

    /// <summary>
    /// Ends the auto-repeat and the highlights. In tutorial step 5 at bet 5 it schedules the next
    /// step and returns early, leaving the bet and total highlights on.
    /// </summary>
    public void OnPlusReleased()
    {
        if (!plusMinusPressed)
        {
            return;
        }
        plusMinusPressed = false;
        if (TUTORIAL_ON && tutorialState == 5 && PlayerController.Data.currentBet == 5)
        {
            StartCoroutine(delayedTestClick());
            return;
        }
        StopCoroutine("quickBetChange");
        betText.setOffState();

        totalText.setOffState();
    }

    /// <summary>
    /// Like OnPlusPressed, but the auto-repeat also runs during the tutorial, and step 4 can be
    /// reached by lowering the bet.
    /// </summary>
    public void OnMinusPressed()
    {
        if (plusMinusPressed)
        {
            return;
        }
        plusMinusPressed = true;
        if (isSpinning())
        {
            return;
        }
        if (PlayerController.Data.numberOfFreeSpins == 0)
        {
            betText.setOnState();
            totalText.setOnState();
            PlayerController.Player.decreaseBet();
            StartCoroutine("quickBetChange", false);
            if (tutorialState == 4 && TUTORIAL_ON)
            {
                TutorialClick();
            }
        }
    }

    public void OnMinusReleased()
    {
        if (!plusMinusPressed)
        {
            return;
        }
        plusMinusPressed = false;
        StopCoroutine("quickBetChange");
        betText.setOffState();
        totalText.setOffState();
        plusMinusPressed = false;
    }

    /// <summary>
    /// Gamble choices work only in SPINNING_FINISHED_TAKEWIN, and not during a transfer or while a
    /// win logo animation plays. Red passes false to ShowCard and black passes true; both buttons
    /// go to their off state once a card is shown.
    /// </summary>
    public void OnRedClicked()
    {
        if (takeWinLock || AnimationWin.isAnimationWin)
        {
            return;
        }
        if (currentState == GameState.SPINNING_FINISHED_TAKEWIN)
        {
            card.GetComponent<Card>().ShowCard(false);
            redButtonAnim.setOffState();
            blackButtonAnim.setOffState();
        }
    }

    public void OnBlackClicked()
    {
        if (takeWinLock || AnimationWin.isAnimationWin)
        {
            return;
        }
        if (currentState == GameState.SPINNING_FINISHED_TAKEWIN)
        {
            card.GetComponent<Card>().ShowCard(true);
            redButtonAnim.setOffState();
            blackButtonAnim.setOffState();
        }
    }

    /// <summary>
    /// Auto-repeat for a held plus or minus: starts after 0.8 s and steps every 0.1 s, then every
    /// 0.05 s past 1.5 s, 0.025 s past 2.3 s and 0.01 s past 3 s. Past 3.8 s an extra end-of-frame
    /// wait is added, and past 4 s each step changes the bet five times. It never ends on its own;
    /// the release handlers stop it by name.
    /// </summary>
    IEnumerator quickBetChange(bool increase)
    {
        float startTime = Time.time;
        yield return new WaitForSeconds(0.8f);
        while (true)
        {
            if (increase)
            {
                if (Time.time - startTime > 4f)
                {
                    PlayerController.Player.increaseBet();
                    PlayerController.Player.increaseBet();
                    PlayerController.Player.increaseBet();
                    PlayerController.Player.increaseBet();
                }
                PlayerController.Player.increaseBet();
            }
            else
            {
                if (Time.time - startTime > 4f)
                {
                    PlayerController.Player.decreaseBet();
                    PlayerController.Player.decreaseBet();
                    PlayerController.Player.decreaseBet();
                    PlayerController.Player.decreaseBet();
                }
                PlayerController.Player.decreaseBet();
            }
            if (Time.time - startTime > 3.8f)
            {
                yield return new WaitForEndOfFrame();
            }
            if (Time.time - startTime > 3f)
            {
                yield return new WaitForSeconds(0.01f);
            }
            else if (Time.time - startTime > 2.3f)
            {
                yield return new WaitForSeconds(0.025f);
            }
            else if (Time.time - startTime > 1.5f)
            {
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Asks the paytable subscreen to hide, the same call Escape makes in the PAYTABLE state.
    /// </summary>
    public void BackFromPaytableClicked()
    {
        paytablePaylinesWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
    }

    /// <summary>
    /// Throttles idle frames: 20 s without a key or touch outside the spin states drops to 15 fps,
    /// and any input lifts 15 back to 30. Escape closes the paytable, or in IDLE, SPINNING or
    /// take-win opens the exit dialog, but not during the tutorial, with a dialog open or during a
    /// win count-up.
    /// </summary>
    public void Update()
    {
        if (Input.anyKey || Input.touchCount > 0)
        {
            lastInputTime = Time.time;
            if (Application.targetFrameRate == 15)
            {
                Application.targetFrameRate = 30;
            }
        }
        if (!isSpinning() && Time.time - lastInputTime > 20)
        {
            Application.targetFrameRate = 15;
        }
        if (exitGameDialogVisible || lostGameDialogVisible || !canPause)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            switch (currentState)
            {
                case GameState.PAYTABLE:
                    paytablePaylinesWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
                    break;
                case GameState.IDLE:
                case GameState.SPINNING:
                case GameState.SPINNING_FINISHED_TAKEWIN:
                    if (TUTORIAL_ON) { return; }
                    OnBackKeyClick();
                    break;
            }
        }
    }

    /// <summary>
    /// Adds the time since pauseTime to wholePauseTime and re-enters the state saved when the
    /// window opened. changeGameState runs that state's entry branch again; for example, a return
    /// to IDLE saves and clears the holds.
    /// </summary>
    public void onHideSubmenu()
    {
        wholePauseTime += Time.time - pauseTime;
        changeGameState(previousState);
    }

    #endregion

    #region Audio
    /// <summary>
    /// These setters store the choice in the saved data; only the music setters also start or stop
    /// the AudioSource here.
    /// </summary>
    public void startMusic()
    {
        PlayerController.Data.music = true;
        audioSource.Play();
    }
    public void stopMusic()
    {
        PlayerController.Data.music = false;
        audioSource.Stop();
    }
    public void startSounds()
    {
        PlayerController.Data.sounds = true;
    }
    public void stopSounds()
    {
        PlayerController.Data.sounds = false;
    }
    #endregion

    /// <summary>
    /// True from the start of a spin until IDLE is reached again, including the take-win, chests
    /// and tip-card states, so most input is refused over that whole span.
    /// </summary>
    public bool isSpinning()
    {
        return (currentState == GameState.SPINNING ||
        currentState == GameState.SPINNING_FINISHED ||
        currentState == GameState.SPINNING_FINISHED_TAKEWIN ||
        currentState == GameState.SPINNING_FINISHED_CHESTS ||
        currentState == GameState.SPINNING_FINISHED_TIPCARD);
    }

    /// <summary>
    /// Highlights one payline through gameBarsController.
    /// </summary>
    public void PaylineClicked(int payline)
    {
        Log.l("Payline CLicked: " + payline);
        gameBarsController.selectSinglePayline(payline, true);
    }

    public void yesExitGame()
    {
        Application.Quit();
    }

    public void noExitGame()
    {
        exitGameWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
        exitGameDialogVisible = false;
    }

    /// <summary>
    /// Resets the player data through PlayerController, hides the window and stops any hold blink
    /// loop.
    /// </summary>
    public void yesResetLostGame()
    {
        PlayerController.Player.resetPlayerData(false);
        lostGameWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
        lostGameDialogVisible = false;
        Game.StopCoroutine("lightUpHoldButtons");
    }

    public void noResetLostGame()
    {
        lostGameWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
        lostGameDialogVisible = false;
    }

    /// <summary>
    /// Punches the top logo 10 units up for 0.15 s with vibrato 10 and elasticity 1.
    /// </summary>
    public void TopLogoTap()
    {
        topLogo.DOPunchAnchorPos(new Vector3(0, 10, 0), 0.15f, 10, 1);
    }
}
