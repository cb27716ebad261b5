/*
 * Drives three reels and scores what they show. startSpinning sets each unheld reel falling. Every
 * frame, Update wraps the cells that pass below a moving reel back to the top with a weighted
 * random symbol. Once a reel's stop time has passed (pauses left out) or its stopSpin is set, the
 * reel is snapped so its nearest cell sits on the middle row, and the state becomes
 * SPINNING_FINISHED when all three rest. The scoring methods read the visible 3x3 grid through
 * getCell, which picks the cell nearest each row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three reels, the nine paylines and the pay table. Each reel is a Rigidbody2D whose children
/// are five symbol cells; a cell that comes round again is redrawn by weight. A stopping reel halts
/// when its TriggerScript on the middle row is triggered.
/// </summary>
public class GameBarsController : MonoBehaviour
{
    /// <summary>
    /// Per reel: true once that reel may stop. Update sets it when the reel's stop time has passed,
    /// and startSpinning clears it; being public and static, it can also be set from outside to
    /// stop a reel sooner.
    /// </summary>
    public static bool[] stopSpin = new bool[3];

    /// <summary>
    /// Set by checkForChests when three or more chests show; nothing in this class clears it.
    /// </summary>
    [HideInInspector]
    public bool BONUS_GAME = false;

    public Rigidbody2D[] bars;
    public TriggerScript[] triggers;
    /// <summary>
    /// One ItemDefinition of each drawable kind, with its sprite and weight.
    /// </summary>
    public ItemDefinition[] symbols;
    public GameObject[] paylines;
    public Canvas paylinesCanvas;

    public float cellHeight = 200f;
    public float speed = 1500f;
    /// <summary>
    /// Seconds of spinning, pauses left out, after which each reel may stop: left to right.
    /// </summary>
    public float[] stopTimes = { 1.2f, 1.6f, 2.0f };

    /// <summary>
    /// Rows (0 top, 1 middle, 2 bottom) of paylines 1 to 9 on reels 1, 2 and 3.
    /// </summary>
    static readonly int[][] PAYLINES = {
        new int[] { 1, 1, 1 }, new int[] { 0, 0, 0 }, new int[] { 2, 2, 2 },
        new int[] { 0, 1, 2 }, new int[] { 2, 1, 0 }, new int[] { 1, 0, 1 },
        new int[] { 1, 2, 1 }, new int[] { 0, 1, 0 }, new int[] { 2, 1, 2 },
    };

    bool spinning;
    bool[] stopped = { true, true, true };
    /// <summary>
    /// Local y of each reel at rest, taken in Awake; stopBar puts a reel back here after every
    /// spin.
    /// </summary>
    float[] homeY = new float[3];
    /// <summary>
    /// Drawn at spin start as ItemType CHERRY plus 0 to 4, so one of the five types from CHERRY
    /// onward in enum order; getSymbol gives null if symbols has no entry of that type.
    /// </summary>
    ItemDefinition tutorialFruit;
    List<Coroutine> itemAnimations = new List<Coroutine>();

    void Awake()
    {
        for (int i = 0; i < bars.Length; i++)
        {
            homeY[i] = bars[i].transform.localPosition.y;
        }
    }

    public void wakeUpRigidBodies()
    {
        foreach (Rigidbody2D bar in bars)
        {
            bar.WakeUp();
        }
    }

    public void startSpinning()
    {
        deselectAllPaylines();
        stopAllItemAnimations();
        GameController.changeGameState(GameState.SPINNING);
        GameController.startSpinTime = Time.time;
        GameController.wholePauseTime = 0;
        // In the tutorial every reel lands the same fruit on the middle row, so the spin wins.
        tutorialFruit = getSymbol(ItemDefinition.ItemType.CHERRY + GameController.random.Next(5));
        for (int i = 0; i < bars.Length; i++)
        {
            stopSpin[i] = false;
            // A held reel is marked stopped from the start: it gets no velocity, keeps its symbols
            // and is neither redrawn nor snapped.
            stopped[i] = GameController.holdStates[i];
            if (!stopped[i])
            {
                bars[i].WakeUp();
                bars[i].velocity = new Vector2(0, -speed);
            }
        }
        spinning = true;
    }

    void Update()
    {
        if (!spinning)
        {
            return;
        }
        for (int i = 0; i < bars.Length; i++)
        {
            if (!stopped[i])
            {
                // Wrapping runs for every moving reel even when the state is no longer SPINNING;
                // only the stop decision below waits for SPINNING.
                redrawPassedCells(i);
            }
        }
        if (GameController.currentState != GameState.SPINNING)
        {
            return;
        }
        // Seconds spun with pauses left out. E.g. a spin begun at 10 with 3 s paused gives 1.5 at
        // 14.5, so reel 0 (1.2) may stop and reel 1 (1.6) not yet.
        float spinTime = Time.time - GameController.startSpinTime - GameController.wholePauseTime;
        bool allStopped = true;
        for (int i = 0; i < bars.Length; i++)
        {
            if (!stopped[i])
            {
                if (spinTime > stopTimes[i])
                {
                    stopSpin[i] = true;
                }
                // Being allowed to stop is not enough: the reel keeps falling until its trigger on
                // the middle row reports a cell, so each reel halts a little after its stop time.
                if (stopSpin[i] && triggers[i].triggered)
                {
                    stopBar(i);
                }
            }
            // Held reels count as stopped, so if all three are held the first Update in SPINNING
            // finishes the spin.
            allStopped = allStopped && stopped[i];
        }
        if (allStopped)
        {
            spinning = false;
            GameController.changeGameState(GameState.SPINNING_FINISHED);
        }
    }

    /// <summary>
    /// A cell that has left the bottom spare slot goes round to the top and gets a new symbol.
    /// </summary>
    void redrawPassedCells(int bar)
    {
        float middleY = triggers[bar].transform.position.y;
        foreach (ItemDefinition cell in bars[bar].GetComponentsInChildren<ItemDefinition>())
        {
            // With cellHeight 200, a cell whose centre is 510 below the middle row is moved up
            // 1000 to 490 above it and gets a newly drawn symbol.
            if (cell.transform.position.y - middleY < -2.5f * cellHeight)
            {
                cell.transform.localPosition += new Vector3(0, 5 * cellHeight, 0);
                setItem(cell, drawSymbol());
            }
        }
    }

    /// <summary>
    /// Halts the reel with the triggered cell exactly on the middle row, and moves the reel back
    /// to its place with the cells kept where they are on screen.
    /// </summary>
    void stopBar(int bar)
    {
        // Put to sleep so the body stays still until startSpinning wakes it.
        bars[bar].velocity = Vector2.zero;
        bars[bar].Sleep();
        ItemDefinition middle = getCell(bar, 1);
        Transform reel = bars[bar].transform;
        // Putting the reel back at homeY moves every cell by homeY minus the reel's y; shift
        // undoes that and adds the gap from the middle cell to the trigger. E.g. reel 730 below
        // home and middle cell 12 above the trigger give shift -742: cells drop 742, the reel
        // rises 730, and the middle cell lands on the row.
        float shift = reel.localPosition.y - homeY[bar] + triggers[bar].transform.position.y - middle.transform.position.y;
        foreach (ItemDefinition cell in bars[bar].GetComponentsInChildren<ItemDefinition>())
        {
            cell.transform.localPosition += new Vector3(0, shift, 0);
        }
        reel.localPosition = new Vector3(reel.localPosition.x, homeY[bar], reel.localPosition.z);
        // Only the middle cell is replaced, with the same fruit on every reel that stops here, so
        // the middle payline wins.
        if (GameController.TUTORIAL_ON)
        {
            setItem(middle, tutorialFruit);
        }
        stopped[bar] = true;
    }

    ItemDefinition drawSymbol()
    {
        // Weighted draw: weights 5, 3 and 2 give total 10; a draw of 6.5 leaves 1.5 after the
        // first and -1.5 after the second, which is returned.
        float total = 0;
        foreach (ItemDefinition symbol in symbols)
        {
            total += symbol.probability;
        }
        double draw = GameController.random.NextDouble() * total;
        foreach (ItemDefinition symbol in symbols)
        {
            draw -= symbol.probability;
            if (draw < 0)
            {
                return symbol;
            }
        }
        // Reached when rounding leaves the draw at or above zero, or when every weight is zero,
        // which then always yields the last symbol.
        return symbols[symbols.Length - 1];
    }

    ItemDefinition getSymbol(ItemDefinition.ItemType type)
    {
        foreach (ItemDefinition symbol in symbols)
        {
            if (symbol.type == type)
            {
                return symbol;
            }
        }
        return null;
    }

    void setItem(ItemDefinition cell, ItemDefinition symbol)
    {
        cell.type = symbol.type;
        cell.GetComponent<Image>().sprite = symbol.GetComponent<Image>().sprite;
    }

    /// <summary>
    /// The cell nearest to the row (0 top, 1 middle, 2 bottom) of the reel.
    /// </summary>
    ItemDefinition getCell(int bar, int row)
    {
        // Row 0 lies one cell height above the trigger, row 2 one below, compared in world y.
        float rowY = triggers[bar].transform.position.y + (1 - row) * cellHeight;
        ItemDefinition nearest = null;
        foreach (ItemDefinition cell in bars[bar].GetComponentsInChildren<ItemDefinition>())
        {
            if (nearest == null || System.Math.Abs(cell.transform.position.y - rowY) < System.Math.Abs(nearest.transform.position.y - rowY))
            {
                nearest = cell;
            }
        }
        return nearest;
    }

    public ItemDefinition.ItemType getItem(int bar, int row)
    {
        return getCell(bar, row).type;
    }

    #region Patterns

    /// <summary>
    /// Adds the multiplier of every winning active line to CURRENT_WIN_MULTIPLIER and keeps the
    /// largest in CURRENT_WIN_MAX_SINGLE_MUL; winning lines are highlighted and their cells animate.
    /// </summary>
    public void checkAllPatterns()
    {
        for (int line = 0; line < PlayerController.Data.lines; line++)
        {
            int[] rows = PAYLINES[line];
            int multiplier = getMultiplier(getLineType(getItem(0, rows[0]), getItem(1, rows[1]), getItem(2, rows[2])));
            if (multiplier > 0)
            {
                // Adds onto whatever the totals already hold: lines paying 5 and 20 add 25 and
                // raise the single maximum to 20 if it was lower.
                GameController.Game.CURRENT_WIN_MULTIPLIER += multiplier;
                if (multiplier > GameController.Game.CURRENT_WIN_MAX_SINGLE_MUL)
                {
                    GameController.Game.CURRENT_WIN_MAX_SINGLE_MUL = multiplier;
                }
                selectSinglePayline(line + 1, false);
                for (int bar = 0; bar < bars.Length; bar++)
                {
                    // A cell on several winning lines gets one pulse coroutine per line;
                    // stopAllItemAnimations stops them all.
                    itemAnimations.Add(StartCoroutine(animateItem(getCell(bar, rows[bar]).transform)));
                }
            }
        }
    }

    /// <summary>
    /// Three of a kind, WILD standing for any symbol but SCATTER and CHEST; bars of mixed kinds
    /// give ANY_BAR_TYPE; anything else is UNDEFINED.
    /// </summary>
    static ItemDefinition.ItemType getLineType(params ItemDefinition.ItemType[] items)
    {
        // Starts as WILD so three wilds keep it and pay 200; the first non-wild item replaces it.
        ItemDefinition.ItemType type = ItemDefinition.ItemType.WILD;
        bool sameType = true;
        bool allBars = true;
        foreach (ItemDefinition.ItemType item in items)
        {
            if (item == ItemDefinition.ItemType.SCATTER || item == ItemDefinition.ItemType.CHEST)
            {
                // A scatter or chest anywhere on the line means the line never pays.
                return ItemDefinition.ItemType.UNDEFINED;
            }
            if (item == ItemDefinition.ItemType.WILD)
            {
                continue;
            }
            // Wilds are skipped, so they break neither a match nor a mix of bars: BAR1, WILD, BAR3
            // gives ANY_BAR_TYPE (10) and CHERRY, WILD, CHERRY gives CHERRY (5).
            allBars = allBars && (item == ItemDefinition.ItemType.BAR1 || item == ItemDefinition.ItemType.BAR2 || item == ItemDefinition.ItemType.BAR3);
            if (type == ItemDefinition.ItemType.WILD)
            {
                type = item;
            }
            else if (type != item)
            {
                sameType = false;
            }
        }
        if (sameType)
        {
            return type;
        }
        return allBars ? ItemDefinition.ItemType.ANY_BAR_TYPE : ItemDefinition.ItemType.UNDEFINED;
    }

    static int getMultiplier(ItemDefinition.ItemType type)
    {
        switch (type)
        {
            case ItemDefinition.ItemType.WILD: return 200;
            case ItemDefinition.ItemType.BAR3: return 100;
            case ItemDefinition.ItemType.BAR2: return 50;
            case ItemDefinition.ItemType.BAR1: return 25;
            case ItemDefinition.ItemType.MELON: return 20;
            case ItemDefinition.ItemType.PINEAPPLE: return 15;
            case ItemDefinition.ItemType.PLUM: return 10;
            case ItemDefinition.ItemType.ANY_BAR_TYPE: return 10;
            case ItemDefinition.ItemType.LEMON: return 8;
            case ItemDefinition.ItemType.CHERRY: return 5;
            // UNDEFINED and every type not listed pay nothing, so their lines do not count as
            // wins.
            default: return 0;
        }
    }

    int countVisible(ItemDefinition.ItemType type)
    {
        int count = 0;
        for (int bar = 0; bar < bars.Length; bar++)
        {
            for (int row = 0; row < 3; row++)
            {
                if (getItem(bar, row) == type)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public void checkForScatter()
    {
        if (countVisible(ItemDefinition.ItemType.SCATTER) >= 3)
        {
            // Three or more scatters anywhere in the window, not only on paylines, pass 5 free
            // spins to GameController.
            GameController.Game.setNumberOfFreeSpins(5);
        }
    }

    public void checkForChests()
    {
        if (countVisible(ItemDefinition.ItemType.CHEST) >= 3)
        {
            BONUS_GAME = true;
        }
    }

    IEnumerator animateItem(Transform cell)
    {
        while (true)
        {
            cell.localScale = new Vector3(1.15f, 1.15f, 1f);
            yield return new WaitForSeconds(0.3f);
            cell.localScale = Vector3.one;
            yield return new WaitForSeconds(0.3f);
        }
    }

    public void stopAllItemAnimations()
    {
        foreach (Coroutine animation in itemAnimations)
        {
            StopCoroutine(animation);
        }
        itemAnimations.Clear();
        foreach (Rigidbody2D bar in bars)
        {
            foreach (ItemDefinition cell in bar.GetComponentsInChildren<ItemDefinition>())
            {
                // A pulse stopped mid-way would otherwise leave its cell at 1.15 scale.
                cell.transform.localScale = Vector3.one;
            }
        }
    }

    #endregion

    #region Paylines

    /// <summary>
    /// One line more, after MAX_NUM_OF_LINES back to 1.
    /// </summary>
    public void cyclePaylines()
    {
        // Wraps past the maximum: with MAX_NUM_OF_LINES at 9, 9 lines becomes 1.
        int lines = PlayerController.Data.lines + 1;
        if (lines > PlayerController.Player.MAX_NUM_OF_LINES)
        {
            lines = 1;
        }
        PlayerController.Player.selectedLines(lines);
        selectActivePaylines();
        // Started by name, so GameController needs a coroutine method called highlightLineHeader.
        GameController.Game.StartCoroutine("highlightLineHeader");
    }

    public void selectActivePaylines()
    {
        for (int i = 0; i < paylines.Length; i++)
        {
            paylines[i].SetActive(i < PlayerController.Data.lines);
        }
    }

    public void selectSinglePayline(int payline, bool deselectOthers)
    {
        if (deselectOthers)
        {
            deselectAllPaylines();
        }
        paylines[payline - 1].SetActive(true);
    }

    public void deselectAllPaylines()
    {
        foreach (GameObject payline in paylines)
        {
            payline.SetActive(false);
        }
    }

    public void resetPaylines()
    {
        deselectAllPaylines();
        stopAllItemAnimations();
        selectActivePaylines();
    }

    public void bringPaylinesToFront()
    {
        paylinesCanvas.overrideSorting = true;
        paylinesCanvas.sortingLayerName = "Tutorial";
    }

    public void bringPaylinesBack()
    {
        paylinesCanvas.sortingLayerName = "Default";
        paylinesCanvas.overrideSorting = false;
    }

    #endregion
}
