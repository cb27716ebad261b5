/*
 * Drives whole jobs of the game end to end: each test builds a Play, which starts the scene on its
 * own temporary save folder and local time server, then sends Runner commands such as "spin",
 * "wait 2" or "take" and checks the static state on PlayerController.Data and GameController.
 * Play.Draw fixes which symbols the reels can land on, so wins are known in advance. Play.Start
 * rebuilds the scene on the same folder and so reloads whatever was saved. Because that state is
 * static and shared, the tests rely on the assembly-wide switch in Play.cs that turns off parallel
 * runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static ItemDefinition.ItemType;

/// <summary>
/// One test a job of the game, played through the start's scene and taps.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A property rather than a cached field, so each access reads whatever PlayerController.Data
    /// holds after the latest start or reset.
    /// </summary>
    static PlayerController.PlayerData Data => PlayerController.Data;

    [Fact]
    public void FirstStartMakesANewSaveInTheSystemLanguageAndShowsIntroAndTutorialThenTheNextStartLoadsIt()
    {
        // The UI culture is set to German so the fresh save picks its language from it; the
        // finally block restores it so later tests keep the machine's culture.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            using Play play = new Play();
            // A fresh save holds 1000 coins, bet 1 and 5 lines, so the total bet is 1 × 5 = 5.
            Assert.Equal((1000, 1, 5, 5), (Data.coins, Data.currentBet, Data.lines, Data.totalBet));
            Assert.True(File.Exists(Path.Combine(play.Dir, "save_lsm.gd")));
            // The German word shows the language was taken from CurrentUICulture.
            Assert.Contains("FreeSpinsText: Freispiele 0", play.Runner.Screen());
            Assert.True(GameController.TUTORIAL_ON);
            Assert.Equal(1, GameController.tutorialState);
            Assert.NotEmpty(play.Game.tutorialDialogText.text);
            play.Do("wait 2");
            Assert.False(play.Scene.intro.gameObject.activeSelf);
            // Matches Play's default Width and Height of 1080 × 1920.
            Assert.Equal(new Vector2(1080, 1920), GameController.canvasSize);

            // Start reuses the same Dir, so a saved change comes back after the restart.
            Data.coins = 777;
            PlayerController.Save();
            play.Start();
            Assert.Equal(777, Data.coins);

            string save = Path.Combine(play.Dir, "save_lsm.gd");
            // Keeping only the first 100 bytes leaves a save that cannot be read, and the next
            // start falls back to a fresh one with 1000 coins.
            File.WriteAllBytes(save, File.ReadAllBytes(save)[..100]);
            play.Start();
            Assert.Equal(1000, Data.coins);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void SpinPaysTheTotalBetAndTheActiveLinesWinBetTimesMultiplier()
    {
        using Play play = Play.Playing();
        // One plus raises the bet from 1 to 2, so the total is 2 × 5 lines = 10 and the spin takes
        // 1000 − 10 = 990.
        play.Do("plus");
        play.Draw(CHERRY);
        play.Do("spin");
        Assert.Equal(990, Data.coins);
        play.Do("wait 2");
        Assert.Equal(GameState.SPINNING_FINISHED_TAKEWIN, GameController.currentState);
        Assert.All(Enumerable.Range(0, 3), bar => Assert.All(play.Column(bar), item => Assert.Equal(CHERRY, item)));
        // Every cell is a cherry and each of the 5 lines pays 5 times the bet: 2 × 5 × 5 = 50; the
        // win stays out of the coins until it is taken.
        Assert.Equal(2 * 5 * 5, Data.currentWin);
        Assert.Equal(990, Data.coins);
    }

    [Fact]
    public void LinesCycleOneToNinePaylineShowsOneLineAndTheBetStaysWithinTheCoins()
    {
        using Play play = Play.Playing();
        // Lines start at 5 and each tap adds one, so four taps give 9 and the fifth wraps to 1,
        // with total bet 1 × 1.
        play.Do("line", "line", "line", "line");
        Assert.Equal(9, Data.lines);
        Assert.All(play.Scene.bars.paylines, line => Assert.True(line.activeSelf));
        play.Do("line");
        Assert.Equal((1, 1), (Data.lines, Data.totalBet));

        // The command counts paylines from 1, so payline 3 shows only index 2.
        play.Do("payline 3");
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, 9).Where(i => play.Scene.bars.paylines[i].activeSelf));

        // The bet goes 1, 2, 3, then back to 2.
        play.Do("plus", "plus", "minus");
        Assert.Equal(2, Data.currentBet);
        Data.coins = 60;
        // Four line taps take 1 line back to 5; pressing plus stops at bet 12 because 12 × 5 = 60
        // is all the coins allow.
        play.Do("line", "line", "line", "line", "press plus 5");
        Assert.Equal((5, 12, 60), (Data.lines, Data.currentBet, Data.totalBet));
        // Pressing minus brings the bet down to 1.
        play.Do("press minus 2");
        Assert.Equal(1, Data.currentBet);
    }

    [Fact]
    public void HeldReelsKeepTheirSymbolsAndAThirdHoldIsRefused()
    {
        using Play play = Play.Playing();
        // The hold button's blink script is driven directly: after startAnimation(1) and a second
        // of wait, its overlay's alpha is sampled every 0.1 s for two seconds and must stay within
        // 0.01 of zero.
        AnimationScriptButton blink = play.Game.hold0button.GetComponent<AnimationScriptButton>();
        blink.startAnimation(1);
        play.Do("wait 1");
        for (int i = 0; i < 20; i++)
        {
            Host.Run(0.1f);
            Assert.InRange(blink.overlayImage.color.a, -0.01f, 0.01f);
        }
        (blink.changeTextColor, blink.onTextColor, blink.offTextColor) = (true, 3, 1);
        blink.textComponent = new GameObject("HoldLabel").AddComponent<UnityEngine.UI.Text>();
        blink.setNewOnState();
        play.Do("wait 1");
        Assert.Equal(blink.onTextRGB.g, blink.textComponent.color.g, 3);
        Assert.Equal(blink.onTextRGB.b, blink.textComponent.color.b, 3);
        blink.setNewOffState();
        play.Do("wait 1");
        Assert.Equal(blink.offTextRGB.b, blink.textComponent.color.b, 3);
        AnimationScriptButton spin = play.Game.spinButton.GetComponent<AnimationScriptButton>();
        (spin.changeTextColor, spin.onTextColor, spin.offTextColor, spin.textComponent) = (true, 3, 1, blink.textComponent);
        // setOffState gives offTextRGB at once, with no wait in between.
        spin.setOffState();
        Assert.Equal(spin.offTextRGB, spin.textComponent.color);
        (blink.textComponent, spin.textComponent) = (null, null);

        // Four symbols are drawn so that some spin ends with holds allowed; spin, wait and take
        // are retried up to 20 times until canHold.
        play.Draw(CHERRY, LEMON, PLUM, MELON);
        for (int i = 0; i < 20 && !play.Game.canHold; i++)
        {
            play.Do("spin", "wait 1", "take");
        }
        Assert.Equal(GameState.IDLE, GameController.currentState);
        ItemDefinition.ItemType[] first = play.Column(0), second = play.Column(1);
        // Only two reels may be held, so the third hold tap is refused and holdStates stays false
        // for reel 2.
        play.Do("hold0", "hold1", "hold2");
        Assert.Equal(new[] { true, true, false }, GameController.holdStates);
        play.Do("spin", "wait 2");
        // The held reels 0 and 1 keep their three symbols through the next spin.
        Assert.Equal(first, play.Column(0));
        Assert.Equal(second, play.Column(1));
    }

    [Fact]
    public void TakeWinFliesTheCoinsAndMovesTheWinIntoTheCoins()
    {
        using Play play = Play.Playing();
        play.Draw(CHERRY);
        play.Do("spin", "wait 2");
        // With bet 1 on 5 lines the spin costs 5 and five cherry lines win 1 × 5 × 5 = 25.
        Assert.Equal((995, 25), (Data.coins, Data.currentWin));
        play.Game.OnTakeWinClick();
        Host.Step();
        // GetComponentsInChildren also returns the container's own image, so the check asks for
        // one on another object: a coin spawned for the flight after a single step.
        Assert.Contains(play.Game.coinsSmallAnim.GetComponentsInChildren<UnityEngine.UI.Image>(), coin => coin.gameObject != play.Game.coinsSmallAnim);
        play.Do("wait 2");
        // Taking moves the win over: 995 + 25 = 1020.
        Assert.Equal((1020, 0), (Data.coins, Data.currentWin));
        Assert.Equal(GameState.IDLE, GameController.currentState);
    }

    [Fact]
    public void RedOrBlackDoublesTheWinWhenTheCardMatches()
    {
        using Play play = Play.Playing();
        play.Draw(CHERRY);
        play.Do("spin", "wait 2");
        play.Game.OnRedClicked();
        Host.Run(0.6f);
        // The drawn card is read from its sprite 0.6 s after the pick, so both outcomes are
        // checked: a black card loses the 25, any other doubles it to 50.
        string card = play.Scene.card.GetComponent<UnityEngine.UI.Image>().sprite.name;
        play.Do("wait 2");
        if (card.StartsWith("black"))
        {
            Assert.Equal((0, GameState.IDLE), (Data.currentWin, GameController.currentState));
        }
        else
        {
            Assert.Equal((50, GameState.SPINNING_FINISHED_TAKEWIN), (Data.currentWin, GameController.currentState));
        }
        // The gamble works on the win only; the coins stay at 995 either way.
        Assert.Equal(995, Data.coins);
    }

    [Fact]
    public void ThreeScattersGiveFiveFreeSpinsThatPlayByThemselvesWithoutPaying()
    {
        using Play play = Play.Playing();
        // Three scatters grant 5 free spins as soon as spin is tapped.
        play.Draw(SCATTER);
        play.Do("spin");
        Assert.Equal(5, Data.numberOfFreeSpins);
        // From here on cherries fill the reels, so each free spin pays 25 and grants no more free
        // spins.
        play.Draw(CHERRY);
        play.Do("wait 25");
        // The free spins run by themselves within 25 s and cost nothing, so the coins stay at 995
        // while the win adds up to 5 × 25 = 125.
        Assert.Equal((0, 995, 5 * 25), (Data.numberOfFreeSpins, Data.coins, Data.currentWin));
        Assert.Equal(GameState.SPINNING_FINISHED_TAKEWIN, GameController.currentState);
    }

    [Fact]
    public void ThreeChestsOpenTheChestWindowWhereOnePickPaysAndTheWindowCloses()
    {
        using Play play = Play.Playing();
        play.Draw(CHEST);
        play.Do("spin");
        // Cherries after the chest spin keep later draws plain.
        play.Draw(CHERRY);
        Assert.True(play.Game.gameBarsController.BONUS_GAME);
        play.Do("wait 2");
        Assert.Equal(GameState.SPINNING_FINISHED_CHESTS, GameController.currentState);
        Assert.True(play.Scene.IsOnScreen(play.Scene.chests.chests[2].gameObject));

        play.Do("chest 2");
        // The picked chest's text tells the prize: "3" or "5" means free spins, an empty text
        // nothing, any other number coins, which at this bet must be one of 100, 300, 500 or 800.
        string prize = play.Scene.chests.rewardImg[2].GetComponentInChildren<UnityEngine.UI.Text>().text;
        int spins = prize == "3" || prize == "5" ? int.Parse(prize) : 0;
        int coins = prize == "" || spins > 0 ? 0 : int.Parse(prize);
        Assert.Contains(coins, new[] { 0, 100, 300, 500, 800 });
        Assert.Equal((spins, coins), (Data.numberOfFreeSpins, Data.currentWin));
        play.Do("wait 1");
        // A second after the pick the window leaves the screen and the bonus flag clears.
        Assert.False(play.Scene.IsOnScreen(play.Scene.chests.chests[2].gameObject));
        Assert.False(play.Game.gameBarsController.BONUS_GAME);
    }

    [Fact]
    public void ADayLaterTheStreakGrowsTodaysChestPaysAndANotificationIsScheduled()
    {
        using Play play = Play.Playing();
        // Console.Error is captured because the scheduled notification shows only in that log;
        // finally restores it whatever Start throws.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            // Restarting with the time server one day ahead counts as the next day.
            play.Start(1);
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Equal((1, GameState.SPINNING_FINISHED_CHESTS), (Data.daysInRow, GameController.currentState));
        // 86400 s is one day.
        Assert.Contains("Notification 1 in 86400 s", log.ToString());
        Assert.True(play.Scene.IsOnScreen(play.Scene.daily.chests[0].gameObject));
        play.Do("daily 0", "wait 1");
        // The first day's chest adds 100 to the 1000 coins.
        Assert.Equal(1100, Data.coins);
        play.Do("daily-ok");
        Assert.False(play.Scene.IsOnScreen(play.Scene.daily.chests[0].gameObject));
    }

    [Fact]
    public void PaytableOpensAndBackReturnsToTheStateBefore()
    {
        using Play play = Play.Playing();
        play.Do("paytable");
        Assert.Equal(GameState.PAYTABLE, GameController.currentState);
        Assert.True(play.Game.paytablePaylinesWindow.activeInHierarchy);
        play.Do("paytable-back");
        Assert.Equal(GameState.IDLE, GameController.currentState);
        Assert.False(play.Game.paytablePaylinesWindow.activeInHierarchy);
        // After the paytable the game still spins and charges the total bet of 5.
        play.Do("spin");
        Assert.Equal(995, Data.coins);

        play.Draw(CHERRY);
        // The paytable also opens right after a win was taken.
        play.Do("wait 5", "spin", "wait 5", "take", "paytable");
        Assert.Equal(GameState.PAYTABLE, GameController.currentState);
        Assert.True(play.Game.paytablePaylinesWindow.activeInHierarchy);
    }

    [Fact]
    public void MenuResumesSavesMusicSoundsAndLanguageResetsAndExits()
    {
        using Play play = Play.Playing();
        play.Do("pause", "resume");
        Assert.Equal(GameState.IDLE, GameController.currentState);
        // Music and sounds are toggled off and language 3 is selected, shown at once by the French
        // free-spins label.
        play.Do("pause", "options", "music", "sounds", "languages", "lang 3");
        Assert.Contains("FreeSpinsText: Tours gratuits 0", play.Runner.Screen());
        play.Do("about", "about-back", "esc", "instructions", "instructions-back", "esc");
        Assert.Equal(GameState.IDLE, GameController.currentState);
        // The restart shows all three settings were saved.
        play.Start();
        Assert.Equal((false, false, 3), (Data.music, Data.sounds, Data.lang));
        Assert.Contains("MusicLabel: Musique Non", play.Do("pause", "options"));

        Data.coins = 5;
        // Resetting brings back a fresh save: 1000 coins and the tutorial on.
        play.Do("reset", "reset-yes");
        Assert.Equal((1000, true), (Data.coins, GameController.TUTORIAL_ON));

        // The tutorial is saved as done so the restart goes straight to play; esc then opens the
        // exit question, and no keeps the game running.
        Data.showTutorial = false;
        PlayerController.Save();
        play.Start();
        play.Do("esc", "exit-no");
        Assert.False(Host.HasQuit);
        // Exit from the menu, confirmed, sets Host.HasQuit.
        play.Do("pause", "exit", "exit-yes");
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void OutOfCoinsShowsTheLostGameDialogAndYesStartsOver()
    {
        using Play play = Play.Playing();
        // With no coins even the smallest bet of 1 line × 1 cannot be paid, so the spin opens the
        // lost dialog.
        Data.coins = 0;
        Data.lines = 1;
        Data.totalBet = 1;
        play.Do("spin");
        Assert.True(play.Scene.IsOnScreen(play.Game.lostGameWindow));
        play.Do("lost-yes");
        Assert.False(play.Scene.IsOnScreen(play.Game.lostGameWindow));
        // Yes starts over with the fresh-save values.
        Assert.Equal((1000, 5, 1), (Data.coins, Data.lines, Data.currentBet));
    }

    [Fact]
    public void TutorialRunsItsTwelveStepsAndIsSavedAsDone()
    {
        using Play play = new Play();
        // Each tap is paired with the tutorial step expected after it: step 3 lasts until the
        // fourth line tap reaches 9 lines and step 5 until the fourth plus tap reaches bet 5.
        string[] taps = { "next", "line", "line", "line", "line", "plus", "plus", "plus", "plus", "next", "spin", "wait 2", "next", "red", "take" };
        int[] steps = { 2, 3, 3, 3, 4, 5, 5, 5, 6, 7, 8, 9, 10, 11, 12 };
        for (int i = 0; i < taps.Length; i++)
        {
            play.Do(taps[i]);
            Assert.Equal(steps[i], GameController.tutorialState);
            // Each step's dialog text is checked only to be longer than 10 characters.
            Assert.True(play.Game.tutorialDialogText.text.Length > 10);
        }
        Assert.Equal((9, 5), (Data.lines, Data.currentBet));
        Assert.False(GameController.TUTORIAL_ON);
        // After the restart the finished tutorial stays off because it was saved.
        play.Start();
        Assert.False(Data.showTutorial);
        Assert.False(GameController.TUTORIAL_ON);
    }

    [Fact]
    public void NetworkTimeComesFromTheTimeServerAndOfflineFromTheDeviceClock()
    {
        using Play play = new Play(3);
        // The device clock in milliseconds from DateTime ticks; with the time server 3 days ahead
        // the network time must lead it by 3 × 86,400,000 ms, within a minute.
        long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        Assert.InRange(Dallefen.NetworkTools.i.networkTime - now, 3 * 86400000L - 60000, 3 * 86400000L + 60000);
        Assert.Equal(Dallefen.NetworkTools.i.networkTime, DailyRewards.CurrentTimeMillis);
        // Pointing the URL at port 1 on the loopback makes the requests fail, and within 6 s the
        // time falls back to the device clock.
        Dallefen.NetworkTools.i.URL = "http://127.0.0.1:1/";
        play.Do("wait 6");
        Assert.InRange(DailyRewards.CurrentTimeMillis - now, 0, 60000);
        // No network reachability gives the device clock as well.
        Application.internetReachability = NetworkReachability.NotReachable;
        play.Do("wait 1");
        Assert.InRange(DailyRewards.CurrentTimeMillis - now, 0, 60000);
    }

    [Fact]
    public void ScreenFitFpsMeterTitleCookiesLogoTapAndCardWobble()
    {
        using Play play = Play.Playing();
        // A 1080 × 2340 screen is taller than 16:9, and after the restart the canvas scaler
        // matches width (0).
        play.Height = 2340;
        play.Start();
        Assert.Equal(0f, play.Scene.canvas.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
        Rect view = play.Scene.blurResizer.GetComponent<Camera>().rect;
        // Worked value: 0.5625 is 9/16, and 0.76 × 0.5625 / (1080 / 2340) = 0.76 × 1.21875 ≈
        // 0.926.
        Assert.Equal(0.76f * 0.5625f / (1080f / 2340f), view.width, 3);
        // The fps meter text starts with a number followed by " : ".
        Assert.Matches(@"^\d+(\.\d+)? : ", play.Scene.fpsMeter.GetComponent<UnityEngine.UI.Text>().text);

        // Three logo taps do not yet start the cookie particles; the direct TopLogoTap moves the
        // logo after one step, and after a second and one more tap the particles play and the logo
        // is back in place.
        play.Do("logo", "logo", "logo");
        Assert.False(play.Scene.cookies.particles.isPlaying);
        Vector2 logo = play.Game.topLogo.anchoredPosition;
        play.Game.TopLogoTap();
        Host.Step();
        Assert.NotEqual(logo, play.Game.topLogo.anchoredPosition);
        play.Do("wait 1", "logo");
        Assert.True(play.Scene.cookies.particles.isPlaying);
        Assert.Equal(logo, play.Game.topLogo.anchoredPosition);

        // warpCard changes the card's scale after one step; a second later and after a card tap
        // the scale is back to one.
        play.Scene.card.warpCard();
        Host.Step();
        Assert.NotEqual(Vector3.one, play.Scene.card.transform.localScale);
        play.Do("wait 1", "card");
        Assert.Equal(Vector3.one, play.Scene.card.transform.localScale);
    }
}
