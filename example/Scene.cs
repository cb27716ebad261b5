/*
 * Builds the slot game's object hierarchy in code on the Host engine, wiring each script's public
 * fields and, through SetField, its private serialized ones, so the scripts run as they would in a
 * loaded scene. Build resets the host and the scripts' statics, sets the screen size and save
 * folder, then creates every object between BeginScene and LoadScene. It finishes with one Step
 * and a focus gain. Create lays out the canvas from top to bottom and hands the reels, menu,
 * chests and daily rewards to helpers; windows are parked at x = -1440, outside the 1080-wide
 * canvas. IsOnScreen is the visibility rule Runner uses both for taps and for the printed screen.
 */
using System;
using System.IO;
using System.Reflection;
using Dallefen;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The game's scene built in code, as Unity would load it: every object the scripts look up,
    /// with their serialized references. The managers come first, so that each Awake finds what
    /// it reads: NetworkTools, TextController, PlayerController, GameController, then the rest.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// The order of these names is the order the language buttons are created, so index N here
        /// is the button that "lang N" taps and the number passed to OnChangeLanguage.
        /// </summary>
        public static readonly string[] LanguageNames = { "English", "Deutsch", "Español", "Français", "Italiano", "Português (BR)" };

        /// <summary>
        /// Public so Runner can reach the controllers and the buttons that no controller holds;
        /// each is set once during Create.
        /// </summary>
        public GameObject canvas;
        public NetworkTools network;
        public TextController texts;
        public PlayerController player;
        public GameController game;
        public GameBarsController bars;
        public MenuController menu;
        public ChestsController chests;
        public DailyRewardViewController daily;
        public Card card;
        public TitleCookies cookies;
        public IntroAnimation intro;
        public FpsMeter fpsMeter;
        public CanvasResizer canvasResizer;
        public BlurCameraResizer blurResizer;
        /// <summary>
        /// backdrop is the shared background the menu and every Window point at; tutorialNextButton
        /// is exempt from Runner's overlay check.
        /// </summary>
        public GameObject backdrop, tutorialNextButton, paytableBackButton;
        /// <summary>
        /// Index 0 to 8 holds the buttons for paylines 1 to 9.
        /// </summary>
        public GameObject[] paylineButtons = new GameObject[9];
        public GameObject resumeButton, optionsButton, instructionsButton, exitButton;
        public GameObject languagesButton, resetButton, aboutButton, optionsBackButton;
        public GameObject instructionsBackButton, languagesBackButton, resetYesButton, resetNoButton, aboutBackButton;
        public GameObject exitYesButton, exitNoButton, lostYesButton, lostNoButton;

        /// <summary>
        /// Starts the app: a fresh engine, the scene loaded, one frame, then the focus that
        /// comes with the app coming up.
        /// </summary>
        public static Scene Build(string dataDir, string timeUrl, int screenW, int screenH)
        {
            // The host and the statics are reset before any object exists, and the screen size and
            // persistentDataPath are set before the scene is built, so every script created below
            // starts from them.
            Host.Reset();
            ResetStatics();
            Screen.width = screenW;
            Screen.height = screenH;
            // The folder is created here as well, so a directory given by the caller need not
            // exist yet.
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            Host.BeginScene();
            Scene s = new Scene();
            s.Create(timeUrl);
            Host.LoadScene();
            Host.Step();
            Host.Focus(true);
            return s;
        }

        /// <summary>
        /// A new process starts with the scripts' statics at their defaults; a second start in
        /// the same process needs them put back.
        /// </summary>
        static void ResetStatics()
        {
            // Each value is a field's default in a fresh process; the arrays are replaced with new
            // ones so holds and stop flags from an earlier start in the same process do not carry
            // over.
            GameController.Game = null;
            GameController.TUTORIAL_ON = false;
            GameController.tutorialState = 0;
            GameController.canPause = true;
            GameController.holdStates = new bool[3];
            GameController.currentState = GameState.IDLE;
            GameController.previousState = GameState.IDLE;
            GameController.startSpinTime = 0f;
            GameController.pauseTime = 0f;
            GameController.wholePauseTime = 0f;
            GameController.canvasSize = Vector2.one;
            GameBarsController.stopSpin = new bool[3];
            AnimationWin.isAnimationWin = false;
            PlayerController.Player = null;
            PlayerController.Data = null;
            TextController.Texts = null;
            NetworkTools.i = null;
        }

        void Create(string timeUrl)
        {
            // The managers are made first, in the order the type summary gives, and the canvas
            // follows from top to bottom; several later steps read objects made earlier, such as
            // CreateMenu and Window using backdrop.
            Make("Main Camera", null).AddComponent<Camera>();
            network = Make("NetworkTools", null).AddComponent<NetworkTools>();
            // The time URL from the command line goes straight into NetworkTools.
            network.URL = timeUrl;
            texts = Make("TextController", null).AddComponent<TextController>();
            texts.mainFont = new Font();
            player = Make("PlayerController", null).AddComponent<PlayerController>();
            GameObject gameObject = Make("GameController", null);
            game = gameObject.AddComponent<GameController>();
            gameObject.AddComponent<AudioSource>();
            gameObject.AddComponent<AnimationCoins>();

            // Six audio sources sit under one Sounds group that PlayerController holds as
            // soundsGroup; the card, chests and daily view each get an open or flip sound and a
            // lose sound.
            GameObject sounds = Make("Sounds", null);
            player.soundsGroup = sounds;
            AudioSource flipSound = Sound("CardFlipSound", sounds);
            AudioSource cardLoseSound = Sound("CardLoseSound", sounds);
            AudioSource chestOpenSound = Sound("ChestOpenSound", sounds);
            AudioSource chestLoseSound = Sound("ChestLoseSound", sounds);
            AudioSource dailyOpenSound = Sound("DailyOpenSound", sounds);
            AudioSource dailyLoseSound = Sound("DailyLoseSound", sounds);

            canvas = Make("Canvas", null);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            canvasResizer = canvas.AddComponent<CanvasResizer>();
            // The canvas keeps 1080x1920 whatever size the screen has, so IsOnScreen and all
            // positions below are in these canvas units.
            Size(canvas, 1080, 1920);
            Transform root = canvas.transform;
            // The backdrop starts inactive; the menu and the windows reference it rather than each
            // having their own.
            backdrop = Picture("Backdrop", root, 0, 0, false).gameObject;

            // Title, meters and the reels.
            GameObject logo = Picture("TopLogo", root, 0, 820).gameObject;
            // The two gun pictures are children of the logo, 165 units to either side, so they
            // move with it.
            game.topLogo = Rect(logo);
            game.logoLeftGun = Rect(Picture("LogoLeftGun", logo.transform, -165, 0).gameObject);
            game.logoRightGun = Rect(Picture("LogoRightGun", logo.transform, 165, 0).gameObject);
            cookies = logo.AddComponent<TitleCookies>();
            cookies.particles = Make("CookieParticles", logo.transform).AddComponent<ParticleSystem>();

            GameObject meters = Make("Meters", root);
            game.commonTextHolder = meters.AddComponent<Canvas>();
            game.coinsText = Meter("CoinsMeter", "CoinsText", meters.transform, -300, 650);
            game.winText = Meter("WinMeter", "WinText", meters.transform, 300, 650);
            AnimationScriptItem freeSpins = Meter("FreeSpinsMeter", "FreeSpinsText", meters.transform, 0, 540);
            game.freeSpinsTextHolder = freeSpins.gameObject;
            game.lineText = Meter("LinesMeter", "LinesText", meters.transform, -360, -600);
            game.betText = Meter("BetMeter", "BetText", meters.transform, 0, -600);
            game.totalText = Meter("TotalBetMeter", "TotalBetText", meters.transform, 360, -600);
            // TextController's private text fields point at the same Text components the meters
            // own, so both controllers write into the same labels.
            SetField(texts, "coinsText", game.coinsText.textComponent);
            SetField(texts, "winText", game.winText.textComponent);
            SetField(texts, "freeSpinsText", freeSpins.textComponent);
            SetField(texts, "linesText", game.lineText.textComponent);
            SetField(texts, "betText", game.betText.textComponent);
            SetField(texts, "totalBetText", game.totalText.textComponent);

            // The reels, payline numbers and paylines all sit under BubonRam, the numbers and the
            // paylines each under their own Canvas.
            game.bubonPanel = Make("BubonPanel", root, 0, 150);
            game.bubonRam = Make("BubonRam", game.bubonPanel.transform);
            game.bubonRam.AddComponent<Canvas>();
            GameObject reels = Make("Reels", game.bubonRam.transform);
            Size(reels, 750, 600);
            CreateBars(reels);
            game.paylineNumbersLeft = Make("PaylineNumbersLeft", game.bubonRam.transform, -450, 0);
            game.paylineNumbersLeft.AddComponent<Canvas>();
            game.paylineNumbersRight = Make("PaylineNumbersRight", game.bubonRam.transform, 450, 0);
            game.paylineNumbersRight.AddComponent<Canvas>();
            // Numbers 1 to 5 go down the left column and 6 to 9 down the right, 120 apart from y =
            // 240; n = 5 (payline 6) starts again at y = 240 on the right, and n = 8 ends that
            // column at y = -120.
            for (int n = 0; n < 9; n++)
            {
                Transform column = (n < 5 ? game.paylineNumbersLeft : game.paylineNumbersRight).transform;
                paylineButtons[n] = PlainButton("PaylineNumber" + (n + 1), column, 0, 240 - (n % 5) * 120);
            }

            // Buttons, card and the win graphics.
            game.hold0button = HoldButton("Hold0Button", root, -250, -230);
            // Hold buttons are AnimButtons with fadeTest set and an overlay picture, spaced 250
            // apart under the reels.
            game.hold1button = HoldButton("Hold1Button", root, 0, -230);
            game.hold2button = HoldButton("Hold2Button", root, 250, -230);
            // Each AnimButton gets a second sprite named after it with " on"; the pause button is
            // a plain Button without that component.
            game.redButton = AnimButton("RedButton", root, -330, -420).gameObject;
            game.blackButton = AnimButton("BlackButton", root, 330, -420).gameObject;
            game.lineButton = AnimButton("LineButton", root, -390, -760).gameObject;
            game.minusButton = AnimButton("MinusButton", root, -130, -760).gameObject;
            game.plusButton = AnimButton("PlusButton", root, 130, -760).gameObject;
            game.spinButton = AnimButton("SpinButton", root, 390, -760).gameObject;
            game.takeWinButton = AnimButton("TakeWinButton", root, 0, -880).gameObject;
            game.paytableButton = AnimButton("PaytableButton", root, -420, 880).gameObject;
            game.pauseButton = PlainButton("PauseButton", root, 420, 880);

            GameObject cardObject = Make("Card", root, 0, -420);
            cardObject.AddComponent<Image>();
            cardObject.AddComponent<Canvas>();
            card = cardObject.AddComponent<Card>();
            // Index 0 is the back, 1 to 13 are "black 1" to "black 13", 14 to 26 are "red 1" to
            // "red 13" (i = 14 gives "red 1"), and 27 is the joker.
            Sprite[] cardSprites = new Sprite[28];
            cardSprites[0] = new Sprite { name = "card back" };
            for (int i = 1; i < 27; i++)
            {
                cardSprites[i] = new Sprite { name = (i < 14 ? "black " + i : "red " + (i - 13)) };
            }
            cardSprites[27] = new Sprite { name = "joker" };
            // cardSprite is set by name, so Build throws MissingFieldException if Card has no
            // field of that name.
            SetField(card, "cardSprite", cardSprites);
            card.noWinSmile = Picture("NoWinSmile", root, 0, -420).transform;
            card.flipSound = flipSound;
            card.loseSound = cardLoseSound;
            game.card = cardObject;

            // The three win logos start inactive at y = 150, each with an AnimationWin.
            game.winLogo = Logo("WinLogo", root);
            game.greatWinLogo = Logo("GreatWinLogo", root);
            game.jackpotLogo = Logo("JackpotLogo", root);
            game.coinsSmallAnim = Make("CoinsSmallAnim", root);
            game.coinsSmallAnim.AddComponent<Canvas>();
            // Five inactive coin pictures under CoinsSmallAnim.
            for (int i = 0; i < 5; i++)
            {
                Picture("Coin" + i, game.coinsSmallAnim.transform, 0, 0, false);
            }

            // Windows, each parked off screen until shown.
            game.tutorialOverlay = Picture("TutorialOverlay", root, 0, 0, false).gameObject;
            // Parked at x = -1440, so IsOnScreen reports the dialog hidden until it is moved in.
            game.tutorialDialog = Make("TutorialDialog", root, -1440, 0);
            game.tutorialDialog.AddComponent<AnimationSubscreen>();
            Transform tutorialPanel = Picture("TutorialPanel", game.tutorialDialog.transform, 0, -150).transform;
            game.tutorialDialogText = Label("TutorialText", tutorialPanel, "", 0, 40);
            tutorialNextButton = PlainButton("TutorialNextButton", tutorialPanel, 0, -120);
            game.tutorialDialogButton = tutorialNextButton;

            // The paytable window starts active but off screen, while the exit and lost-game
            // windows start inactive as well as off screen.
            game.paytablePaylinesWindow = Window("PaytableWindow", root, true);
            // This text is printed only while the paytable window is on screen.
            Label("PaytableText", game.paytablePaylinesWindow.transform, "Three of a kind on an active line pays the bet times: WILD 200, BAR3 100, BAR2 50, BAR1 25, MELON 20, PINEAPPLE 15, PLUM 10, LEMON 8, CHERRY 5, any three bars 10. WILD stands for any fruit or bar. 3 SCATTER: 5 free spins. 3 CHEST: bonus chests.");
            paytableBackButton = PlainButton("PaytableBackButton", game.paytablePaylinesWindow.transform, 0, -700);
            CreateMenu(root);
            game.exitGameWindow = Window("ExitGameWindow", root, false);
            Label("ExitText", game.exitGameWindow.transform, "Quit the game?");
            exitYesButton = PlainButton("ExitYesButton", game.exitGameWindow.transform, -200, -200);
            exitNoButton = PlainButton("ExitNoButton", game.exitGameWindow.transform, 200, -200);
            game.lostGameWindow = Window("LostGameWindow", root, false);
            Label("LostGameText", game.lostGameWindow.transform, "You are out of coins. Start again?");
            lostYesButton = PlainButton("LostYesButton", game.lostGameWindow.transform, -200, -200);
            lostNoButton = PlainButton("LostNoButton", game.lostGameWindow.transform, 200, -200);
            // Chests and daily rewards take the sound sources made under the Sounds group.
            CreateChests(root, chestOpenSound, chestLoseSound);
            CreateDaily(root, dailyOpenSound, dailyLoseSound);

            // The debug text starts inactive, so Screen does not print it while it stays so.
            GameObject debug = Make("DebugText", root, 0, 0, false);
            game.debugText = debug.AddComponent<Text>();
            GameObject fps = Make("FpsText", root, -440, 940);
            fps.AddComponent<Text>();
            fpsMeter = fps.AddComponent<FpsMeter>();

            // The intro covers the whole canvas at its centre and starts active, so Runner lists
            // "intro" until it is hidden, moved off or scaled to 0.
            GameObject introObject = Make("Intro", root);
            Size(introObject, 1080, 1920);
            introObject.AddComponent<Image>();
            intro = introObject.AddComponent<IntroAnimation>();
            intro.logo = Rect(Picture("IntroLogo", introObject.transform, 0, 0).gameObject);
            intro.leftGun = Rect(Picture("IntroLeftGun", introObject.transform, 0, 0).gameObject);
            intro.rightGun = Rect(Picture("IntroRightGun", introObject.transform, 0, 0).gameObject);
            intro.leftParticles = Make("IntroParticlesLeft", introObject.transform).AddComponent<ParticleSystem>();
            intro.rightParticles = Make("IntroParticlesRight", introObject.transform).AddComponent<ParticleSystem>();
            game.intro = intro;

            GameObject blurCamera = Make("BlurCamera", null);
            blurCamera.AddComponent<Camera>();
            blurResizer = blurCamera.AddComponent<BlurCameraResizer>();
            // The blur camera's resizer is pointed at the reels object through its serialized
            // field.
            SetField(blurResizer, "resizeToThisObject", reels);
        }

        void CreateBars(GameObject reels)
        {
            // Bars, like Paylines below, is a sibling of Reels under BubonRam, not a child of it.
            GameObject barsObject = Make("Bars", reels.transform.parent);
            bars = barsObject.AddComponent<GameBarsController>();
            game.gameBarsController = bars;
            // One weight per ItemDefinition.ItemType value in enum order, stored as that symbol's
            // probability; the array length sets how many types are made, 11 here.
            float[] weights = { 40, 40, 30, 80, 60, 50, 140, 130, 120, 110, 100 };
            bars.symbols = new ItemDefinition[weights.Length];
            for (int j = 0; j < weights.Length; j++)
            {
                ItemDefinition.ItemType type = (ItemDefinition.ItemType)j;
                // Symbol templates are inactive, so only the reel cells show; each template's
                // sprite is named after its type.
                GameObject symbol = Make("Symbol" + type, barsObject.transform, 0, 0, false);
                symbol.AddComponent<Image>().sprite = new Sprite { name = type.ToString() };
                bars.symbols[j] = symbol.AddComponent<ItemDefinition>();
                bars.symbols[j].type = type;
                bars.symbols[j].probability = weights[j];
            }
            bars.bars = new Rigidbody2D[3];
            bars.triggers = new TriggerScript[3];
            for (int i = 0; i < 3; i++)
            {
                // Reels sit at x = -250, 0 and 250.
                GameObject reel = Make("Reel" + i, reels.transform, (i - 1) * 250, 0);
                for (int k = 0; k < 5; k++)
                {
                    // Five cells per reel, from y = 400 down to -400 in steps of 200, each with a
                    // 200x100 collider.
                    GameObject cell = Make("Cell" + i + k, reel.transform, 0, (2 - k) * 200);
                    // Starting symbols rotate through the 11 types: reel 0 cell 0 takes
                    // symbols[3], and reel 2 cell 4 takes (10 + 4 + 3) % 11 = 6.
                    ItemDefinition kind = bars.symbols[(i * 5 + k + 3) % 11];
                    cell.AddComponent<ItemDefinition>().type = kind.type;
                    cell.AddComponent<Image>().sprite = kind.GetComponent<Image>().sprite;
                    cell.AddComponent<BoxCollider2D>().size = new Vector2(200, 100);
                }
                // The Rigidbody2D is on the reel itself and is put to sleep as built.
                bars.bars[i] = reel.AddComponent<Rigidbody2D>();
                bars.bars[i].Sleep();
                // A thin trigger at each reel's centre gets barID set to the reel index through
                // SetField.
                GameObject trigger = Make("Trigger" + i, reels.transform, (i - 1) * 250, 0);
                BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
                box.size = new Vector2(200, 20);
                box.isTrigger = true;
                bars.triggers[i] = trigger.AddComponent<TriggerScript>();
                SetField(bars.triggers[i], "barID", i);
            }
            // Nine inactive payline pictures; Runner lists the ones made active, numbered from 1.
            GameObject paylines = Make("Paylines", reels.transform.parent);
            bars.paylinesCanvas = paylines.AddComponent<Canvas>();
            bars.paylines = new GameObject[9];
            for (int n = 0; n < 9; n++)
            {
                bars.paylines[n] = Picture("Payline" + (n + 1), paylines.transform, 0, 0, false).gameObject;
            }
        }

        void CreateMenu(Transform root)
        {
            // The menu window is parked at x = -1440 like the other windows and uses the shared
            // backdrop.
            game.menuWindow = Make("MenuWindow", root, -1440, 0);
            menu = game.menuWindow.AddComponent<MenuController>();
            game.menuWindow.AddComponent<AnimationSubscreen>();
            menu.background = backdrop;
            Transform window = game.menuWindow.transform;

            // The main menu is active at the window's origin, so it shows once the window itself
            // is on screen.
            menu.mainMenu = Make("MainMenu", window);
            resumeButton = PlainButton("ResumeButton", menu.mainMenu.transform, 0, 300);
            optionsButton = PlainButton("OptionsButton", menu.mainMenu.transform, 0, 100);
            instructionsButton = PlainButton("InstructionsButton", menu.mainMenu.transform, 0, -100);
            exitButton = PlainButton("ExitButton", menu.mainMenu.transform, 0, -300);

            // Active, parked off screen: MenuController's first lateInitAudioTexts writes the music
            // and sounds labels through GetComponentInChildren, which skips inactive objects.
            menu.optionsMenu = Make("OptionsMenu", window, 1440, 0);
            Transform options = menu.optionsMenu.transform;
            menu.musicButton = Item("MusicButton", "MusicLabel", options, 0, 400).gameObject;
            menu.soundsButton = Item("SoundsButton", "SoundsLabel", options, 0, 250).gameObject;
            languagesButton = PlainButton("LanguagesButton", options, 0, 100);
            resetButton = PlainButton("ResetButton", options, 0, -50);
            aboutButton = PlainButton("AboutButton", options, 0, -200);
            optionsBackButton = PlainButton("OptionsBackButton", options, 0, -400);

            // The sub menu is parked at x = 1440 and inactive, and each of its four panels starts
            // inactive too.
            menu.subMenu = Make("SubMenu", window, 1440, 0, false);
            Transform sub = menu.subMenu.transform;
            menu.Instructions = Make("Instructions", sub, 0, 0, false);
            menu.instructionsScroll = menu.Instructions.AddComponent<ScrollRect>();
            Label("InstructionsText", menu.Instructions.transform, "Choose 1 to 9 lines with LINE and the bet per line with + and -, then SPIN. Three of a kind on an active line wins. After a win, TAKE WIN or guess the card's colour with RED or BLACK to double it. After a spin without a win you may HOLD up to two reels.");
            instructionsBackButton = PlainButton("InstructionsBackButton", menu.Instructions.transform, 0, -650);
            menu.Languages = Make("Languages", sub, 0, 0, false);
            menu.langButtonsList = new System.Collections.Generic.List<AnimationScriptItem>();
            // Each language item's label is written here directly, and its position in
            // langButtonsList is the number "lang N" uses.
            for (int i = 0; i < LanguageNames.Length; i++)
            {
                AnimationScriptItem language = Item("LangButton" + i, "LangLabel" + i, menu.Languages.transform, 0, 400 - i * 130);
                language.textComponent.text = LanguageNames[i];
                menu.langButtonsList.Add(language);
            }
            languagesBackButton = PlainButton("LanguagesBackButton", menu.Languages.transform, 0, -450);
            menu.ResetGame = Make("ResetGame", sub, 0, 0, false);
            Label("ResetText", menu.ResetGame.transform, "Reset the game? Your coins go back to the start.");
            resetYesButton = PlainButton("ResetYesButton", menu.ResetGame.transform, -200, -150);
            resetNoButton = PlainButton("ResetNoButton", menu.ResetGame.transform, 200, -150);
            menu.about = Make("About", sub, 0, 0, false);
            Label("AboutText", menu.about.transform, "Slot machine with three reels and nine paylines.");
            aboutBackButton = PlainButton("AboutBackButton", menu.about.transform, 0, -450);
        }

        void CreateChests(Transform root, AudioSource openSound, AudioSource loseSound)
        {
            // The backdrop is made before ChestWindow and is handed to the controller as its
            // background.
            GameObject background = Picture("ChestsBackdrop", root, 0, 0).gameObject;
            game.chestWindow = Make("ChestWindow", root);
            chests = game.chestWindow.AddComponent<ChestsController>();
            chests.background = background;
            chests.chestWindow = Make("ChestsPanel", game.chestWindow.transform);
            chests.chests = new RectTransform[5];
            chests.rewardImg = new Image[5];
            for (int i = 0; i < 5; i++)
            {
                // Five slots 200 apart at x = -400 to 400, each with a chest and a reward image at
                // y = 117 and a reward text under the reward image; chests[i] and rewardImg[i]
                // share slot i.
                Transform slot = Make("ChestSlot" + i, chests.chestWindow.transform, (i - 2) * 200, 0).transform;
                chests.chests[i] = Rect(Picture("Chest" + i, slot, 0, 117).gameObject);
                chests.rewardImg[i] = Picture("ChestReward" + i, slot, 0, 117);
                Label("ChestRewardText" + i, chests.rewardImg[i].transform, "");
            }
            // Three reward background sprites in the order "no win", "coins", "free spins"; each
            // call builds a new array.
            chests.rewardBackgroundSprites = RewardSprites();
            chests.winChestParticle = Make("ChestParticle", chests.chestWindow.transform).AddComponent<ParticleSystem>();
            chests.openSound = openSound;
            chests.loseSound = loseSound;
        }

        void CreateDaily(Transform root, AudioSource openSound, AudioSource loseSound)
        {
            GameObject background = Picture("DailyBackdrop", root, 0, 0).gameObject;
            GameObject window = Make("DailyRewardWindow", root);
            daily = window.AddComponent<DailyRewardViewController>();
            game.dailyRewardsViewController = daily;
            daily.background = background;
            daily.chestWindow = Make("DailyPanel", window.transform);
            daily.chests = new RectTransform[15];
            daily.rewardImg = new Image[15];
            for (int i = 0; i < 15; i++)
            {
                // Children by index: 0 chest, 1 reward, 2 done mark, 3 day label (Image + Text).
                Transform slot = Make("DailySlot" + i, daily.chestWindow.transform, (i % 5 - 2) * 200, 350 - (i / 5) * 350).transform;
                daily.chests[i] = Rect(Picture("DailyChest" + i, slot, 0, 117).gameObject);
                daily.rewardImg[i] = Picture("DailyReward" + i, slot, 0, 117);
                Label("DailyRewardText" + i, daily.rewardImg[i].transform, "");
                Picture("DailyDone" + i, slot, 0, 0);
                Label("DailyDayText" + i, Picture("DailyDay" + i, slot, 0, -60).transform, "");
            }
            // The dialog sits under the slots on the same panel; Runner's daily-ok taps it.
            daily.dialog = Rect(Picture("DailyDialog", daily.chestWindow.transform, 0, -650).gameObject);
            daily.rewardBackgroundSprites = RewardSprites();
            daily.winChestParticle = Make("DailyParticle", daily.chestWindow.transform).AddComponent<ParticleSystem>();
            daily.openSound = openSound;
            daily.loseSound = loseSound;
        }

        /// <summary>
        /// Active in the hierarchy, neither it nor a parent scaled to 0 in x or y, and its centre
        /// inside the canvas (panels slide out sideways or upwards and may stay active).
        /// </summary>
        public bool IsOnScreen(GameObject go)
        {
            // A null object counts as not on screen rather than throwing.
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            // The walk goes up to the root, canvas included, so a parent scaled to 0 in x or y
            // hides its whole subtree.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.localScale.x == 0 || t.localScale.y == 0)
                {
                    return false;
                }
            }
            // With the 1080x1920 canvas the test is |x| < 541 and |y| < 961, measured from the
            // canvas object's position; a window parked at x = -1440 is off screen, and one at 0
            // is on.
            Vector3 p = go.transform.position - canvas.transform.position;
            Vector2 size = ((RectTransform)canvas.transform).sizeDelta;
            return Math.Abs(p.x) < size.x / 2 + 1 && Math.Abs(p.y) < size.y / 2 + 1;
        }

        /// <summary>
        /// Sets a field as Unity's serializer does, private [SerializeField] ones included.
        /// </summary>
        public static void SetField(object target, string name, object value)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // each type up the chain is asked in turn and the first match is written.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            // A missing name throws instead of leaving the field at its default, so a renamed
            // field fails while the scene is being built.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        static GameObject Make(string name, Transform parent, float x = 0, float y = 0, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // The object is parented first and its localPosition set afterwards, so x and y
                // are relative to the parent whatever SetParent did to the world position;
                // deactivation comes last.
                go.transform.SetParent(parent);
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            if (!active)
            {
                go.SetActive(false);
            }
            return go;
        }

        static RectTransform Rect(GameObject go)
        {
            // The cast throws InvalidCastException if the object's transform is not a
            // RectTransform.
            return (RectTransform)go.transform;
        }

        static void Size(GameObject go, float w, float h)
        {
            Rect(go).sizeDelta = new Vector2(w, h);
        }

        static Image Picture(string name, Transform parent, float x, float y, bool active = true)
        {
            Image image = Make(name, parent, x, y, active).AddComponent<Image>();
            // The sprite is named after its object, which is how Runner tells faces apart, as with
            // the card sprites.
            image.sprite = new Sprite { name = name };
            return image;
        }

        static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
        {
            Text label = Make(name, parent, x, y).AddComponent<Text>();
            label.text = text;
            return label;
        }

        static AudioSource Sound(string name, GameObject group)
        {
            return Make(name, group.transform).AddComponent<AudioSource>();
        }

        static Sprite[] RewardSprites()
        {
            return new[] { new Sprite { name = "no win" }, new Sprite { name = "coins" }, new Sprite { name = "free spins" } };
        }

        static GameObject PlainButton(string name, Transform parent, float x, float y)
        {
            GameObject go = Picture(name, parent, x, y).gameObject;
            go.AddComponent<Button>();
            return go;
        }

        static AnimationScriptButton AnimButton(string name, Transform parent, float x, float y)
        {
            // The "on" sprite is new and named after the button with " on"; the off sprite is the
            // picture's own.
            GameObject go = PlainButton(name, parent, x, y);
            AnimationScriptButton anim = go.AddComponent<AnimationScriptButton>();
            anim.image = go.GetComponent<Image>();
            anim.onDefault = new Sprite { name = name + " on" };
            anim.offDefault = go.GetComponent<Image>().sprite;
            return anim;
        }

        static GameObject HoldButton(string name, Transform parent, float x, float y)
        {
            AnimationScriptButton anim = AnimButton(name, parent, x, y);
            // fadeTest is switched on and an overlay picture is added as a child, the parts
            // Runner.Hold's pointer fades act on.
            anim.fadeTest = true;
            anim.overlayImage = Picture(name + "Overlay", anim.transform, 0, 0);
            return anim.gameObject;
        }

        /// <summary>
        /// An AnimationScriptItem with its Image, a Button, and a child Text as its textComponent.
        /// </summary>
        static AnimationScriptItem Item(string name, string textName, Transform parent, float x, float y)
        {
            AnimationScriptItem item = PlainButton(name, parent, x, y).AddComponent<AnimationScriptItem>();
            item.image = item.GetComponent<Image>();
            item.onDefault = new Sprite { name = name + " on" };
            item.offDefault = item.image.sprite;
            item.textComponent = Label(textName, item.transform, "");
            return item;
        }

        static AnimationScriptItem Meter(string name, string textName, Transform parent, float x, float y)
        {
            AnimationScriptItem item = Item(name, textName, parent, x, y);
            // Meters switch their text colour between the two colour indices given here.
            item.changeTextColor = true;
            item.onTextColor = 3;
            item.offTextColor = 1;
            return item;
        }

        static GameObject Logo(string name, Transform parent)
        {
            // Each logo starts inactive at y = 150 with an AnimationWin on it.
            GameObject go = Picture(name, parent, 0, 150, false).gameObject;
            go.AddComponent<AnimationWin>();
            return go;
        }

        /// <summary>
        /// A dialog window that slides in over the shared backdrop.
        /// </summary>
        GameObject Window(string name, Transform parent, bool active)
        {
            // The active flag only decides whether the window starts active; either way it starts
            // at x = -1440, off the canvas, with the shared backdrop as its background.
            GameObject go = Make(name, parent, -1440, 0, active);
            go.AddComponent<AnimationSubscreen>().background = backdrop.transform;
            return go;
        }
    }
}
