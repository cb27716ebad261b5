/*
 * Turns typed command lines into the calls a player's touches would make on a built Scene, runs
 * the simulated Host clock and renders the result as plain text. The constructor maps each tap
 * word to a pair: the GameObject that must be tappable and the handler its Unity button would
 * call. Numbered commands add an inclusive range and a lookup from the number to a button. Do
 * parses a line and routes taps through Tap, which refuses buttons that are hidden, not
 * interactable or covered by the tutorial overlay. It then runs the Host for the command's seconds
 * and prints Screen, which reads the scene through IsOnScreen and GameController's statics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays typed commands on a built scene: each tap calls the handler its Unity button's event
    /// would, then simulated time runs and the screen is printed.
    /// </summary>
    public class Runner
    {
        /// <summary>
        /// Printed by the help command; the words in it match the keys of taps and numbered or the
        /// special cases in Do, and the ranges match the numbered entries: payline 1-9, chest 0-4,
        /// daily 0-14, lang 0-5.
        /// </summary>
        public const string Help =
            "Taps: spin, line, plus, minus, press plus|minus S (held S seconds), hold0, hold1, hold2,\n" +
            "  red, black, take, paytable, paytable-back, pause, payline N (1-9), logo, card, next,\n" +
            "  chest N (0-4), daily N (0-14), daily-ok\n" +
            "Menu: resume, exit, options, options-back, instructions, instructions-back, languages,\n" +
            "  lang N (0 en, 1 de, 2 es, 3 fr, 4 it, 5 pt-BR), languages-back, music, sounds,\n" +
            "  reset, reset-yes, reset-no, about, about-back\n" +
            "Dialogs: exit-yes, exit-no, lost-yes, lost-no\n" +
            "Other: esc (back key), focus (app loses and regains focus), wait S, quit, help\n" +
            "Each command runs 3 s of game time (wait S runs S) and prints the screen.";

        /// <summary>
        /// Every tap check and every screen reading goes through this scene; it is set once in the
        /// constructor.
        /// </summary>
        readonly Scene s;
        readonly TextWriter output;
        /// <summary>
        /// Single-word commands: the GameObject that must pass Tap's checks, and the handler called
        /// when it does.
        /// </summary>
        readonly Dictionary<string, (GameObject button, Action click)> taps;
        /// <summary>
        /// Commands taking one integer: inclusive bounds checked by Number, the button looked up
        /// for that integer, and the handler that receives it.
        /// </summary>
        readonly Dictionary<string, (int min, int max, Func<int, GameObject> button, Action<int> click)> numbered;

        public Runner(Scene scene, TextWriter output)
        {
            s = scene;
            this.output = output;
            GameController g = scene.game;
            MenuController m = scene.menu;
            // plus and minus call pressed and released back to back as one short tap, while the
            // press command keeps time running between them. The hold buttons go through Hold so
            // the button's pointer-down and pointer-up fades run around the click. logo sends both
            // the title tap and the cookie pointer-down.
            taps = new Dictionary<string, (GameObject, Action)>
            {
                ["spin"] = (g.spinButton, g.OnClickSpin),
                ["line"] = (g.lineButton, g.OnLineClicked),
                ["plus"] = (g.plusButton, () => { g.OnPlusPressed(); g.OnPlusReleased(); }),
                ["minus"] = (g.minusButton, () => { g.OnMinusPressed(); g.OnMinusReleased(); }),
                ["hold0"] = (g.hold0button, () => Hold(g.hold0button, g.OnHold0Clicked)),
                ["hold1"] = (g.hold1button, () => Hold(g.hold1button, g.OnHold1Clicked)),
                ["hold2"] = (g.hold2button, () => Hold(g.hold2button, g.OnHold2Clicked)),
                ["red"] = (g.redButton, g.OnRedClicked),
                ["black"] = (g.blackButton, g.OnBlackClicked),
                ["take"] = (g.takeWinButton, g.OnTakeWinClick),
                ["paytable"] = (g.paytableButton, g.OnPaytableClick),
                ["paytable-back"] = (scene.paytableBackButton, g.BackFromPaytableClicked),
                ["pause"] = (g.pauseButton, g.OnPauseClick),
                ["logo"] = (g.topLogo.gameObject, () => { g.TopLogoTap(); scene.cookies.OnPoinerDown(); }),
                ["card"] = (g.card, scene.card.warpCard),
                ["next"] = (scene.tutorialNextButton, g.TutorialClick),
                ["daily-ok"] = (scene.daily.dialog.gameObject, scene.daily.OnDialogClicked),
                ["resume"] = (scene.resumeButton, m.OnResumeClicked),
                ["exit"] = (scene.exitButton, m.OnExitClicked),
                ["options"] = (scene.optionsButton, m.OnOptionsClicked),
                ["options-back"] = (scene.optionsBackButton, m.OnOptionsBackClicked),
                ["instructions"] = (scene.instructionsButton, m.OnInstructionClicked),
                ["instructions-back"] = (scene.instructionsBackButton, m.hideInstructions),
                ["languages"] = (scene.languagesButton, m.OnLanguagesClicked),
                ["languages-back"] = (scene.languagesBackButton, m.hideLanguages),
                ["music"] = (m.musicButton, m.OnMusicClicked),
                ["sounds"] = (m.soundsButton, m.OnSoundsClicked),
                ["reset"] = (scene.resetButton, m.OnResetClicked),
                ["reset-yes"] = (scene.resetYesButton, () => m.resetClicked(true)),
                ["reset-no"] = (scene.resetNoButton, () => m.resetClicked(false)),
                ["about"] = (scene.aboutButton, m.OnAboutClicked),
                ["about-back"] = (scene.aboutBackButton, m.hideAbout),
                ["exit-yes"] = (scene.exitYesButton, g.yesExitGame),
                ["exit-no"] = (scene.exitNoButton, g.noExitGame),
                ["lost-yes"] = (scene.lostYesButton, g.yesResetLostGame),
                ["lost-no"] = (scene.lostNoButton, g.noResetLostGame),
            };
            numbered = new Dictionary<string, (int, int, Func<int, GameObject>, Action<int>)>
            {
                // The number becomes an index differently per entry: payline N picks
                // paylineButtons[N - 1], so "payline 1" is element 0, while chest, daily and lang
                // use N directly as the index.
                ["payline"] = (1, 9, n => scene.paylineButtons[n - 1], g.PaylineClicked),
                ["chest"] = (0, 4, n => scene.chests.chests[n].gameObject, scene.chests.chestSelected),
                ["daily"] = (0, 14, n => scene.daily.chests[n].gameObject, scene.daily.chestSelected),
                ["lang"] = (0, 5, n => m.langButtonsList[n].gameObject, m.OnChangeLanguage),
            };
        }

        /// <summary>
        /// Runs one command line; false once the app has quit.
        /// </summary>
        public bool Do(string line)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
            // gaps, so "  wait   2 " gives ["wait", "2"].
            string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Once the host has quit, no command runs, not even help, and false tells the caller
            // to stop reading lines.
            if (Host.HasQuit)
            {
                return false;
            }
            // A blank line does nothing: no time passes and no screen is printed.
            if (a.Length == 0)
            {
                return true;
            }
            // Each command that reaches the end of the switch runs this many seconds of game time;
            // only wait changes it.
            float seconds = 3f;
            int n;
            // Only the command word is lowercased; arguments such as "plus" after press must
            // already be lowercase.
            string cmd = a[0].ToLowerInvariant();
            switch (cmd)
            {
                case "press":
                    bool plus = a.Length > 1 && a[1] == "plus";
                    // Example: "press plus 1.5" presses plus, runs 1.5 s with it held, releases
                    // it, and then still runs the usual 3 s after the switch.
                    if (a.Length != 3 || (!plus && a[1] != "minus") || !Seconds(a[2], out float held))
                    {
                        output.WriteLine("usage: press plus|minus S");
                        return true;
                    }
                    // If Tap refuses the button, no release is sent, but the break still leads to
                    // the 3 s run and the screen print.
                    if (Tap(plus ? s.game.plusButton : s.game.minusButton, plus ? s.game.OnPlusPressed : s.game.OnMinusPressed))
                    {
                        Host.Run(held);
                        if (plus)
                        {
                            s.game.OnPlusReleased();
                        }
                        else
                        {
                            s.game.OnMinusReleased();
                        }
                    }
                    break;
                case "wait":
                    // "wait 10" sets seconds to 10 through the out parameter; a bad value prints
                    // usage and returns before any time passes.
                    if (a.Length != 2 || !Seconds(a[1], out seconds))
                    {
                        output.WriteLine("usage: wait S");
                        return true;
                    }
                    break;
                case "esc":
                    // The back key goes to the host's input directly, not through Tap, so none of
                    // Tap's checks apply to it.
                    Host.KeyUp(KeyCode.Escape);
                    break;
                case "focus":
                    // Focus is lost, one frame runs so scripts can see the loss, and focus comes
                    // back before the usual 3 s run.
                    Host.Focus(false);
                    Host.Step();
                    Host.Focus(true);
                    break;
                case "quit":
                    // Whether the game has then quit is left to the HasQuit checks after the
                    // switch, which decide on running time and the return value.
                    Application.Quit();
                    break;
                case "help":
                    // help returns early: no time passes and no screen is printed.
                    output.WriteLine(Help);
                    return true;
                default:
                    // Numbered words are looked up first; a missing or out-of-range number gets
                    // usage from Number and returns without running time.
                    if (numbered.TryGetValue(cmd, out var tap))
                    {
                        if (!Number(a, tap.min, tap.max, out n))
                        {
                            return true;
                        }
                        Tap(tap.button(n), () => tap.click(n));
                        break;
                    }
                    // A tap word with extra arguments, such as "spin 2", gets the same message as
                    // an unknown word.
                    if (!taps.ContainsKey(cmd) || a.Length != 1)
                    {
                        output.WriteLine("Not a command: '" + line.Trim() + "' (help lists the commands)");
                        return true;
                    }
                    // A refused tap still falls through to the time run and the screen print; the
                    // reason Tap printed comes before the screen.
                    Tap(taps[cmd].button, taps[cmd].click);
                    break;
            }
            // Time runs only while the host is up; the second check catches a quit made by the
            // command itself or during the run.
            if (!Host.HasQuit)
            {
                Host.Run(seconds);
            }
            if (Host.HasQuit)
            {
                output.WriteLine("(the game has quit)");
                return false;
            }
            output.Write(Screen());
            return true;
        }

        /// <summary>
        /// A finger's tap: only on an interactable button that is on screen, and it counts as input that frame.
        /// </summary>
        bool Tap(GameObject button, Action click)
        {
            // The checks run in this order: on screen, then interactable, then the tutorial
            // overlay. The first one that fails prints a reason, and the handler is not called.
            if (!s.IsOnScreen(button))
            {
                output.WriteLine("(" + button.name + " is not on screen)");
                return false;
            }
            Button ui = button.GetComponent<Button>();
            // Objects with no Button component, such as the logo or the card, skip the
            // interactable check.
            if (ui != null && !ui.interactable)
            {
                output.WriteLine("(" + button.name + " is not interactable)");
                return false;
            }
            // The tutorial overlay takes every tap but the dialog's and those of buttons the
            // tutorial lifted above it (a raycaster on a Canvas of the "Tutorial" layer).
            Canvas lifted = button.GetComponent<GraphicRaycaster>() != null ? button.GetComponent<Canvas>() : null;
            // The overlay test applies only while the overlay is active in the hierarchy; when it
            // is inactive, every button passes here.
            if (s.game.tutorialOverlay.activeInHierarchy && button != s.tutorialNextButton
                && (lifted == null || lifted.sortingLayerName != "Tutorial"))
            {
                output.WriteLine("(" + button.name + " is under the tutorial overlay)");
                return false;
            }
            // The touch is reported before the handler runs, so the handler's frame already counts
            // as one with input.
            Host.Touch();
            click();
            return true;
        }

        /// <summary>
        /// The button must carry an AnimationScriptButton; Scene.HoldButton gives one to each hold
        /// button.
        /// </summary>
        static void Hold(GameObject button, Action click)
        {
            AnimationScriptButton anim = button.GetComponent<AnimationScriptButton>();
            anim.fadePointerDown();
            click();
            anim.fadePointerUp();
        }

        /// <summary>
        /// Accepts exactly one argument after the word, an invariant-culture integer within
        /// min..max inclusive. Example: "chest 5" parses but exceeds 4, so "usage: chest N, N from
        /// 0 to 4" is printed and false returned.
        /// </summary>
        bool Number(string[] a, int min, int max, out int n)
        {
            n = 0;
            if (a.Length == 2 && int.TryParse(a[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n >= min && n <= max)
            {
                return true;
            }
            output.WriteLine("usage: " + a[0] + " N, N from " + min + " to " + max);
            return false;
        }

        static bool Seconds(string text, out float f)
        {
            // Invariant culture makes "0.5" parse the same under any system locale; the range is 0
            // to 3600 inclusive, and NaN fails both comparisons.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) && f >= 0 && f <= 3600;
        }

        /// <summary>
        /// The game state, every visible text, the reels' 3x3, the shown paylines and holds, and
        /// the open windows.
        /// </summary>
        public string Screen()
        {
            StringBuilder b = new StringBuilder();
            // The first line holds the current GameState and, while the tutorial is on, its step
            // number.
            b.Append("== ").Append(GameController.currentState);
            if (GameController.TUTORIAL_ON)
            {
                b.Append("  tutorial step ").Append(GameController.tutorialState);
            }
            b.AppendLine();
            // One line per Text, in the order Host.Objects yields them, only when it is enabled,
            // non-empty and on screen; line breaks become " / " so each text stays on one output
            // line.
            foreach (GameObject go in Host.Objects)
            {
                Text t = go.GetComponent<Text>();
                if (t != null && t.enabled && !string.IsNullOrEmpty(t.text) && s.IsOnScreen(go))
                {
                    b.Append(go.name).Append(": ").AppendLine(t.text.Replace("\n", " / ").Trim());
                }
            }
            // Rows are the outer loop and reels the inner one, so each printed line is one row
            // across the three reels, while getItem takes the reel first and the row second. The
            // first two symbols are padded to 9 characters and followed by " | "; the third ends
            // the line.
            for (int row = 0; row < 3; row++)
            {
                b.Append("  ");
                for (int reel = 0; reel < 3; reel++)
                {
                    string symbol = s.bars.getItem(reel, row).ToString();
                    b.Append(reel < 2 ? symbol.PadRight(9) + " | " : symbol + "\n");
                }
            }
            List<string> lines = new List<string>();
            // Payline numbers are 1-based to match the payline command, while held reels below are
            // 0-based, as in hold0 to hold2.
            for (int i = 0; i < s.bars.paylines.Length; i++)
            {
                if (s.bars.paylines[i].activeInHierarchy)
                {
                    lines.Add((i + 1).ToString());
                }
            }
            List<string> held = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                if (GameController.holdStates[i])
                {
                    held.Add("reel " + i);
                }
            }
            b.Append("Paylines shown: ").Append(lines.Count > 0 ? string.Join(" ", lines) : "none");
            // Paylines and held reels share one line; AppendLine with an empty string still ends
            // it when nothing is held.
            b.AppendLine(held.Count > 0 ? "   Held: " + string.Join(", ", held) : "");
            // The Open line is left out entirely when no window is on screen.
            string windows = string.Join(", ", Windows());
            if (windows.Length > 0)
            {
                b.Append("Open: ").AppendLine(windows);
            }
            return b.ToString();
        }

        /// <summary>
        /// Windows are reported in a fixed order: intro, tutorial dialog, paytable, menu with its
        /// panel, the exit and lost-game dialogs, the chest and daily windows, the card face and
        /// any win logo on screen.
        /// </summary>
        List<string> Windows()
        {
            GameController g = s.game;
            List<string> w = new List<string>();
            if (s.IsOnScreen(s.intro.gameObject))
            {
                w.Add("intro");
            }
            if (s.IsOnScreen(g.tutorialDialog))
            {
                w.Add("tutorial dialog");
            }
            if (s.IsOnScreen(g.paytablePaylinesWindow))
            {
                w.Add("paytable");
            }
            if (s.IsOnScreen(g.menuWindow))
            {
                MenuController m = s.menu;
                // panels and names are parallel arrays; their orders must stay matched.
                GameObject[] panels = { m.mainMenu, m.optionsMenu, m.Instructions, m.Languages, m.ResetGame, m.about };
                string[] names = { "main", "options", "instructions", "languages", "reset", "about" };
                string open = "";
                // When several panels are on screen, the last one in the list is reported; with
                // options and languages both showing, the menu reads "menu (languages)".
                for (int i = 0; i < panels.Length; i++)
                {
                    if (s.IsOnScreen(panels[i]))
                    {
                        open = " (" + names[i] + ")";
                    }
                }
                w.Add("menu" + open);
            }
            if (s.IsOnScreen(g.exitGameWindow))
            {
                w.Add("exit dialog");
            }
            if (s.IsOnScreen(g.lostGameWindow))
            {
                w.Add("lost-game dialog");
            }
            if (s.IsOnScreen(s.chests.chestWindow))
            {
                w.Add("chest window");
            }
            if (s.IsOnScreen(s.daily.chestWindow))
            {
                w.Add("daily reward window");
            }
            if (s.IsOnScreen(s.daily.dialog.gameObject))
            {
                w.Add("daily reward dialog");
            }
            // The card counts only when its cardVisible flag is set and its Image has a sprite;
            // the sprite's name gives the face, such as "card: red 1".
            Sprite face = s.card.GetComponent<Image>().sprite;
            if (s.card.cardVisible && face != null)
            {
                w.Add("card: " + face.name);
            }
            // Logos are reported by GameObject name, so the line shows WinLogo, GreatWinLogo or
            // JackpotLogo.
            foreach (GameObject logo in new[] { g.winLogo, g.greatWinLogo, g.jackpotLogo })
            {
                if (s.IsOnScreen(logo))
                {
                    w.Add(logo.name);
                }
            }
            return w;
        }
    }
}
