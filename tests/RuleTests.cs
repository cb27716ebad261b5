/*
 * Checks single rules in isolation: most tests start a game past the tutorial with Play.Playing,
 * set the reels with Grid or Draw or set PlayerData fields directly, then call the game's checks
 * such as checkAllPatterns, checkForScatter or recalculateValues and read the result. Pay clears
 * the win counters and payline highlights before checking, so each call reports only the grid and
 * line count it was given. Restarts through Play.Start move the time server ahead to test the
 * daily streak, and Drawing picks a seed so the card's random yields a chosen card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Example;
using UnityEngine;
using Xunit;
using static ItemDefinition.ItemType;

/// <summary>
/// The rules the jobs rest on: pay table, scatters and chests, bets, chest prizes, the daily
/// streak, the gamble, pauses during a spin and the save file.
/// </summary>
public class RuleTests
{
    static PlayerController.PlayerData Data => PlayerController.Data;

    /// <summary>
    /// Returns the summed multiplier over the active paylines and the largest single one; both
    /// counters are zeroed first so an earlier check does not carry over.
    /// </summary>
    static (int, int) Pay(Play play, int lines)
    {
        Data.lines = lines;
        play.Game.CURRENT_WIN_MULTIPLIER = 0;
        play.Game.CURRENT_WIN_MAX_SINGLE_MUL = 0;
        play.Scene.bars.deselectAllPaylines();
        play.Scene.bars.checkAllPatterns();
        return (play.Game.CURRENT_WIN_MULTIPLIER, play.Game.CURRENT_WIN_MAX_SINGLE_MUL);
    }

    [Fact]
    public void PayTableSubstitutesWildsPaysMixedBarsOnlyOnActiveLinesAndKeepsTheLargestSingle()
    {
        using Play play = Play.Playing();
        // Rows are top first; with 9 lines paylines 0, 1 and 6 win for 20 in all, with one line
        // only 5 counts, and the second line adds 10, the largest single.
        play.Grid("BAR1 BAR2 WILD", "WILD CHERRY CHERRY", "SCATTER WILD WILD");
        Assert.Equal((20, 10), Pay(play, 9));
        Assert.Equal(new[] { 0, 1, 6 }, Enumerable.Range(0, 9).Where(i => play.Scene.bars.paylines[i].activeSelf));
        Assert.Equal((15, 10), Pay(play, 2));
        Assert.Equal((5, 5), Pay(play, 1));

        // The expected total lists the six winning lines; the 200 is the largest single.
        play.Grid("BAR3 BAR3 BAR3", "WILD WILD WILD", "MELON PLUM MELON");
        Assert.Equal((200 + 100 + 100 + 10 + 100 + 20, 200), Pay(play, 9));
    }

    [Fact]
    public void ThreeScattersGiveFreeSpinsAndThreeChestsTheBonusTwoDoNot()
    {
        using Play play = Play.Playing();
        // Two scatters and two chests anywhere on the grid give nothing; the second grid has three
        // of each and gives 5 free spins and the bonus.
        play.Grid("SCATTER CHEST CHERRY", "PLUM LEMON SCATTER", "CHEST PLUM LEMON");
        play.Scene.bars.checkForScatter();
        play.Scene.bars.checkForChests();
        Assert.Equal((0, false), (Data.numberOfFreeSpins, play.Scene.bars.BONUS_GAME));
        play.Grid("SCATTER CHEST CHERRY", "PLUM CHEST SCATTER", "CHEST SCATTER LEMON");
        play.Scene.bars.checkForScatter();
        play.Scene.bars.checkForChests();
        Assert.Equal((5, true), (Data.numberOfFreeSpins, play.Scene.bars.BONUS_GAME));
    }

    [Fact]
    public void BetsAreLoweredToFitTheCoinsExceptDuringFreeSpins()
    {
        using Play play = Play.Playing();
        (Data.coins, Data.lines, Data.currentBet) = (7, 9, 3);
        // Even bet 1 on 9 lines costs 9, more than the 7 coins, so lines and bet both fall to 1.
        PlayerController.Player.recalculateValues();
        Assert.Equal((1, 1, 1), (Data.lines, Data.currentBet, Data.totalBet));
        (Data.coins, Data.lines, Data.currentBet) = (12, 5, 5);
        // At 5 lines the highest bet that fits 12 coins is 2, total 10.
        PlayerController.Player.recalculateValues();
        Assert.Equal((2, 10), (Data.currentBet, Data.totalBet));
        (Data.coins, Data.numberOfFreeSpins) = (3, 2);
        // During free spins the bet is left as it was although 10 is more than the 3 coins.
        PlayerController.Player.recalculateValues();
        Assert.Equal((2, 10), (Data.currentBet, Data.totalBet));

        (Data.coins, Data.numberOfFreeSpins, Data.currentBet, Data.totalBet) = (12, 0, 3, 15);
        // Spin applies the same lowering first, from 3 × 5 = 15 to 2 × 5 = 10, then charges it: 12
        // − 10 = 2.
        play.Game.OnClickSpin();
        Assert.Equal((2, 10), (Data.currentBet, Data.totalBet));
        Host.Run(1);
        Assert.Equal((2, GameState.SPINNING), (Data.coins, GameController.currentState));
    }

    /// <summary>
    /// Opens chest 0 at the given bet and lines on a fresh game and returns every chest label
    /// longer than one character as a number, which leaves out the free-spin counts 3 and 5 and
    /// empty labels.
    /// </summary>
    static int[] ChestPrizes(int bet, int lines)
    {
        using Play play = Play.Playing();
        (Data.currentBet, Data.lines, Data.totalBet) = (bet, lines, bet * lines);
        play.Draw(CHEST);
        play.Do("spin", "wait 2");
        play.Draw(CHERRY);
        play.Do("chest 0");
        return play.Scene.chests.rewardImg.Select(image => image.GetComponentInChildren<UnityEngine.UI.Text>().text)
            .Where(text => text.Length > 1).Select(int.Parse).ToArray();
    }

    [Fact]
    public void ChestCoinPrizesFollowTheBetTier()
    {
        // The tier follows currentBet rather than the total: bet 49 gives the base prizes, bet 120
        // (total 600) twice them and bet 500 on one line (total 500) four times.
        Assert.Subset(new HashSet<int> { 100, 300, 500, 800 }, ChestPrizes(49, 5).ToHashSet());
        Assert.Subset(new HashSet<int> { 200, 600, 1000, 1600 }, ChestPrizes(120, 5).ToHashSet());
        Assert.Subset(new HashSet<int> { 400, 1200, 2000, 3200 }, ChestPrizes(500, 1).ToHashSet());
    }

    [Fact]
    public void DailyStreakKeepsTheSameDayRestartsAfterTwoDaysAndWrapsAfterFifteen()
    {
        using Play play = Play.Playing();
        Data.daysInRow = 4;
        PlayerController.Save();
        // Half a day later counts as the same day and keeps 4.
        play.Start(0.5);
        Assert.Equal(4, Data.daysInRow);
        // Two more days without a start break the streak to 0 and show no daily chest.
        play.Start(2.5);
        Assert.Equal(0, Data.daysInRow);
        Assert.False(play.Scene.IsOnScreen(play.Scene.daily.chests[0].gameObject));
        Data.daysInRow = 15;
        PlayerController.Save();
        // A day and a half after the last start, the streak at 15 wraps to 1.
        play.Start(4);
        Assert.Equal(1, Data.daysInRow);
    }

    static System.Random Drawing(int card)
    {
        // Takes the first seed below 10000 whose first Next(1, 28), a value from 1 to 27, equals
        // card, so the returned Random deals that card first; First throws if no seed does.
        return new System.Random(Enumerable.Range(0, 10000).First(seed => new System.Random(seed).Next(1, 28) == card));
    }

    [Fact]
    public void TheJokerAlwaysWinsAndTheWrongColourLosesTheWin()
    {
        using Play play = Play.Playing();
        play.Draw(CHERRY);
        play.Do("spin", "wait 2");
        // The card's private random field is replaced so card 27 comes up, and black doubles the
        // 25 to 50.
        Scene.SetField(play.Scene.card, "random", Drawing(27));
        play.Do("black");
        Assert.Equal((50, GameState.SPINNING_FINISHED_TAKEWIN), (Data.currentWin, GameController.currentState));
        // Card 5 against red loses the win; the coins stay 995 and the game goes back to idle.
        Scene.SetField(play.Scene.card, "random", Drawing(5));
        play.Do("red");
        Assert.Equal((0, 995, GameState.IDLE), (Data.currentWin, Data.coins, GameController.currentState));
    }

    [Fact]
    public void ReelsWaitWhileTheMenuIsOpenAndTheSpinEndsAfterResume()
    {
        using Play play = Play.Playing();
        // A spin is started and the menu opened half a second in; five seconds of pause stop no
        // reel.
        play.Game.OnClickSpin();
        Host.Run(0.5f);
        play.Do("pause", "wait 5");
        Assert.Equal(GameState.MENU, GameController.currentState);
        Assert.DoesNotContain(true, GameBarsController.stopSpin);
        play.Do("resume");
        Assert.InRange(GameController.wholePauseTime, 7.5f, 8.5f);
        // Symbols are not forced here, so the spin may end with or without a win.
        Assert.Contains(GameController.currentState, new[] { GameState.IDLE, GameState.SPINNING_FINISHED_TAKEWIN });
    }

    [Fact]
    public void TheSaveRefusesAnyTypeButPlayerData()
    {
        using Play play = Play.Playing();
        using (FileStream file = File.Create(Path.Combine(play.Dir, "save_lsm.gd")))
        {
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(file, new List<int> { 1000 });
#pragma warning restore SYSLIB0011
        }
        // Load returns false for any type other than PlayerData.
        Assert.False(PlayerController.Load());
    }
}
