/*
 * Keeps the player's state in one static PlayerData, reads it from a binary save file at startup
 * and writes it back whenever Save is called. Awake sets the singleton, loads or creates the data,
 * picks a language from the saved index or the device, then saves. increaseBet, decreaseBet and
 * selectedLines all go through recalculateValues, which trims the stake to what the coins cover,
 * and then refresh the labels through TextController. Each time the app regains focus it waits for
 * a time value, then extends or breaks a daily-play streak and may schedule a reminder
 * notification.
 */
#pragma warning disable CS0618 // Type or member is obsolete

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// Set in Awake; Load calls recalculateValues through it, so Awake must assign it before
    /// calling Load.
    /// </summary>
    public static PlayerController Player;

    /// <summary>
    /// Static and also read by TextController; it stays null until Awake loads or creates it.
    /// </summary>
    public static PlayerData Data;

    /// <summary>
    /// Root object whose AudioSource components disableSounds and enableSounds switch on or off.
    /// </summary>
    public GameObject soundsGroup;

    public int MAX_NUM_OF_LINES = 9;

    /// <summary>
    /// Becomes true only when a focus check extends the streak and false when a day was missed;
    /// otherwise it keeps its value.
    /// </summary>
    public bool canShowDailyBonus;

    /// <summary>
    /// Installs a time callback, restarts the time check, then returns to IDLE unless the state is
    /// one of the three spinning states.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Dallefen.NetworkTools.i.onTimeReceived = () =>
            {

                Data.lastMillis = DailyRewards.CurrentTimeMillis;
                
                // A zero startMillis marks a fresh save; it is set to now and saved before the day
                // checks run against it.
                if (Data.startMillis == 0) { Data.startMillis = DailyRewards.CurrentTimeMillis; Save(); }
                
                Debug.Log(string.Empty+DailyRewards.getDaysFrom(Data.startMillis));
                GameController.Game.debugText.text = GameController.Game.debugText.text + "Dni od posledneho zapnutia: "+DailyRewards.getDaysFrom(Data.startMillis)+"\n";

                // The streak wraps: a count of 15 or more restarts at 0 before this check can add
                // to it.
                if (PlayerController.Data.daysInRow >= 15) { Data.daysInRow = 0; Save(); }

                // A gap of one or two days, as getDaysFrom counts them, continues the streak: the
                // start moves to now, the bonus may show and a reminder is queued. Example: streak
                // 4 checked two days later becomes 5; a same-day result of 0 changes nothing.
                if (DailyRewards.getDaysFrom(Data.startMillis) >= 1
                    && DailyRewards.getDaysFrom(Data.startMillis) <= 2)
                {

                    Data.startMillis = DailyRewards.CurrentTimeMillis;

                    canShowDailyBonus = true;

                    Data.daysInRow++;
                    Debug.Log("Akurat!"+Data.daysInRow);
                    GameController.Game.debugText.text = GameController.Game.debugText.text + "Stihol som. Dni v rade: " + Data.daysInRow+"\n";
                    Data.createNotification = true;


                    Save();
                }
                else
                {
                    // More than two days breaks the streak: the count returns to 0 and counting
                    // restarts from this visit.
                    if (DailyRewards.getDaysFrom(Data.startMillis) > 2)
                    {
                        GameController.Game.debugText.text += "Nestihol som.\n";
                        Debug.Log("Neskoro!");
                        canShowDailyBonus = false;
                        Data.startMillis = DailyRewards.CurrentTimeMillis;


                        Data.daysInRow = 0;
                        Data.createNotification = true;


                        Save();
                    }
                }

                // createNotification starts true in a new PlayerData, so a first run also
                // schedules a reminder; clearing and saving it stops the same flag from scheduling
                // it again.
                if (Data.createNotification == true)
                {
                    GameController.Game.debugText.text += "Vytvor notifikaciu.";
                    Data.createNotification = false;

                    LocalNotification.SendNotification(1, 86400, LanguageManager.Instance.GetTextValue("claim_daily_bonus"), LanguageManager.Instance.GetTextValue("play_every_day"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.ExactAndAllowWhileIdle);

                    Save();
                }

                // Same guard as below, applied again once the time arrives, so a running spin or
                // its win handling is not cut off.
                if(GameController.currentState != GameState.SPINNING_FINISHED_TAKEWIN && GameController.currentState != GameState.SPINNING && GameController.currentState != GameState.SPINNING_FINISHED)
                {
                    GameController.changeGameState(GameState.IDLE);
                }

            };
            
            // The callback is assigned first so a time delivered after this restart reaches it.
            Dallefen.NetworkTools.i.RestartNetworkTimeCheck();

            

            if (GameController.currentState != GameState.SPINNING_FINISHED_TAKEWIN && GameController.currentState != GameState.SPINNING && GameController.currentState != GameState.SPINNING_FINISHED)
            {
                GameController.changeGameState(GameState.IDLE);
            }


        }
    }

    /// <summary>
    /// Written whole by Save; the binder accepts it only under its current full name, so renaming
    /// or moving the class makes old saves unreadable and Load starts over.
    /// </summary>
    [Serializable]
    public class PlayerData
    {

        public int coins;
        public int currentBet;
        public int lines;
        public int totalBet;

        public int currentWin;

        public int numberOfFreeSpins;

        public bool showTutorial;

        public bool music;
        public bool sounds;

        /// <summary>
        /// Index used in Awake: 0 en, 1 de, 2 es, 3 fr, 4 it, 5 pt-BR; -1 follows the device
        /// language and any other value falls back to en.
        /// </summary>
        public int lang;

        public int daysInRow;

        public long startMillis;

        public long lastMillis;
        public  bool createNotification = true;

        /// <summary>
        /// New player: 1000 coins, bet 1 on 5 lines, so totalBet starts at 5 × 1 = 5.
        /// </summary>
        public PlayerData()
        {
            coins = 1000;
            currentBet = 1;
            lines = 5;
            totalBet = 5;
            currentWin = 0;
            numberOfFreeSpins = 0;
            showTutorial = true;
            music = true;
            sounds = true;
            lang = -1;


            daysInRow = 0;
            lastMillis = 0;
        }

        /// <summary>
        /// Copies only progress fields; music, sounds, language, streak and time fields keep their
        /// values.
        /// </summary>
        public void insertResetValues(PlayerData pd)
        {
            coins = pd.coins;
            currentBet = pd.currentBet;
            lines = pd.lines;
            totalBet = pd.totalBet;
            currentWin = pd.currentWin;
            numberOfFreeSpins = pd.numberOfFreeSpins;
            showTutorial = pd.showTutorial;
        }
    }

    /// <summary>
    /// Accepts only PlayerData by its full name; any other type name throws, so Load returns false.
    /// </summary>
    private sealed class PlayerDataBinder : SerializationBinder
    {
        /// <summary>
        /// assemblyName is ignored, so only the type name decides.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(PlayerData).FullName)
            {
                return typeof(PlayerData);
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }

    /// <summary>
    /// Order matters: Player before Load, data before the language choice, and Save last.
    /// </summary>
    void Awake()
    {
        Player = this;

        Dallefen.NetworkTools.i.StartNetworkAndTimeCheck();
            if (!Load())
        {
            Log.l("Save Game Missing");
            Data = new PlayerData();
        }
        else {
            Log.l("Save Game Loaded");
            // Started by name, so renaming delayStateChange breaks this call without a compile
            // error.
            StartCoroutine("delayStateChange");
        }

        if (Data.lang != -1)
        {
            if (Data.lang == 0)
            {
                //en
                LanguageManager.Instance.ChangeLanguage("en");
            } else if(Data.lang == 1)
            {
                //de
                LanguageManager.Instance.ChangeLanguage("de");
            } else if( Data.lang == 2)
            {
                //es
                LanguageManager.Instance.ChangeLanguage("es");
            } else if(Data.lang == 3)
            {
                //fr
                LanguageManager.Instance.ChangeLanguage("fr");
            } else if(Data.lang == 4)
            {
                //it
                LanguageManager.Instance.ChangeLanguage("it");
            } else if(Data.lang == 5)
            {
                //pt-br
                LanguageManager.Instance.ChangeLanguage("pt-BR");
            } else
            {
                //en
                LanguageManager.Instance.ChangeLanguage("en");
            }

        }
        else {
            // With no saved choice, five system languages map directly; any other falls through to
            // the Android default locale.
            if (Application.systemLanguage == SystemLanguage.English)
            {
                //en
                LanguageManager.Instance.ChangeLanguage("en");
            }
            else if (Application.systemLanguage == SystemLanguage.German)
            {
                //de
                LanguageManager.Instance.ChangeLanguage("de");
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                //es
                LanguageManager.Instance.ChangeLanguage("es");
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                //fr
                LanguageManager.Instance.ChangeLanguage("fr");
            }
            else if (Application.systemLanguage == SystemLanguage.Italian)
            {
                //it
                LanguageManager.Instance.ChangeLanguage("it");
            }
            else
            {
                // Reads java.util.Locale.getDefault() through the Android Java bridge; its string
                // has the form language_COUNTRY, such as pt_BR.
                AndroidJavaClass localeJc = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject localeO = localeJc.CallStatic<AndroidJavaObject>("getDefault");
                string locale = localeO.Call<string>("toString");

                // Only the exact pt_BR string maps to pt-BR; the rest are substring tests in this
                // order, first match wins, else en.
                if(locale.Equals("pt_BR"))
                {
                    LanguageManager.Instance.ChangeLanguage("pt-BR");
                } else if(locale.Contains("de"))
                {
                    LanguageManager.Instance.ChangeLanguage("de");
                } else if (locale.Contains("fr"))
                {
                    LanguageManager.Instance.ChangeLanguage("fr");
                } else if(locale.Contains("es"))
                {
                    LanguageManager.Instance.ChangeLanguage("es");
                } else if (locale.Contains("it"))
                {
                    LanguageManager.Instance.ChangeLanguage("it");
                } else
                {
                    
                    LanguageManager.Instance.ChangeLanguage("en");
                }

                

            }
        }

                // Writes the loaded or new data at once, so a first run leaves a save file.
                Save();


            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Restores an unpaid win from the save: the state field is set at once so the focus handler
    /// sees a spinning state and skips IDLE, and the full state change follows 0.3 seconds later.
    /// </summary>
    IEnumerator delayStateChange()
    {
        
            if (Data.currentWin > 0)
            {
                GameController.currentState = GameState.SPINNING_FINISHED_TAKEWIN;
                yield return new WaitForSeconds(0.3f);
                GameController.changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
            }
        
    }

    // Use this for initialization
    void Start()
    {
        Log.l("Recalculate Values : START");
        recalculateValues();
        TextController.Texts.reloadCoinsValues();
    }

    public void increaseBet()
    {
        // totalBet + lines equals lines × (currentBet + 1), so a step is allowed only if coins
        // cover the next level. Example: 5 lines, bet 2, 14 coins gives 14 < 15, so the bet stays.
        if (Data.coins >= (Data.totalBet + Data.lines))
        {
            Data.currentBet++;
            Log.l("Recalculate Values : Increase bet");
            recalculateValues();
            TextController.Texts.reloadCoinsValues();
        } else
        {
        }
    }

    public void decreaseBet()
    {
        if (Data.currentBet > 1)
        {
            Data.currentBet--;
            Log.l("Recalculate Values : Decrease bet");
            recalculateValues();
            TextController.Texts.reloadCoinsValues();
        }
    }

    /// <summary>
    /// Sets totalBet = lines × currentBet, then, unless free spins remain, lowers it until it fits
    /// the coins: above 9 coins the bet drops by one per pass; at 9 or fewer it jumps to 1, and
    /// lines reset to 1 if they exceed the coins. Example: 20 coins, 9 lines, bet 5 gives 45, 36,
    /// 27, 18, ending at bet 2.
    /// </summary>
    public void recalculateValues()
    {
        Data.totalBet = Data.lines * Data.currentBet;
        while (Data.totalBet > Data.coins && Data.numberOfFreeSpins == 0)
        {
            if(Data.coins <= 9)
            {
                Data.currentBet = 1;
                if (Data.lines > Data.coins)
                {
                    Data.lines = 1;
                }
            } else
            {
                Data.currentBet--;
            }
            
            Data.totalBet = Data.lines * Data.currentBet;
            // With 0 coins the stake stays 1 × 1 = 1 and can't fit, so this exit ends the loop.
            if(Data.coins == 0 && Data.lines == 1)
            {
                return;
            }
        }

    }

    /// <summary>
    /// lines is taken as given; recalculateValues may then lower the bet or set lines back to 1.
    /// </summary>
    public void selectedLines(int lines)
    {
        Data.lines = lines;

        Log.l("Recalculate Values : Selected lines : "+lines);
        recalculateValues();
        TextController.Texts.reloadCoinsValues();
    }

    /// <summary>
    /// Closes the stream held in the static field by the last Save, if any.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (file != null)
            file.Close();
    }

    /// <summary>
    /// Shared by Save and Load; Load opens its own local stream, which hides the static file field.
    /// </summary>
    static BinaryFormatter bf;
    static FileStream file;

    public static void Save()
    {
        bf = new BinaryFormatter();
        // File.Create overwrites any earlier save, so each call replaces the whole file.
        file = File.Create(Application.persistentDataPath + "/save_lsm.gd");
        bf.Serialize(file, Data);
        file.Close();

        Log.l("Game Saved");
    }

    /// <summary>
    /// Returns false when no save exists or it cannot be read, such as a truncated file or another
    /// type, so the game starts a new save.
    /// </summary>
    public static bool Load()
    {
        if (File.Exists(Application.persistentDataPath + "/save_lsm.gd"))
        {
            bf = new BinaryFormatter();
            bf.Binder = new PlayerDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/save_lsm.gd", FileMode.Open);
            // Only SerializationException is caught; other errors propagate to the caller, and
            // finally closes the stream on every path.
            try
            {
                PlayerController.Data = (PlayerData)bf.Deserialize(file);
            }
            catch (SerializationException)
            {
                return false;
            }
            finally
            {
                file.Close();
            }
            // Checks the stake against the loaded coins and refreshes labels, which needs
            // TextController.Texts already set.
            Player.recalculateValues();
            TextController.Texts.reloadCoinsValues();


            return true;
        }

        return false;
    }

    /// <summary>
    /// Also clears paylines and free spins and returns to IDLE; it doesn't call Save.
    /// </summary>
    public void resetPlayerData(bool showTutorial = false)
    {
        Data.insertResetValues(new PlayerData());

        Data.showTutorial = showTutorial;

        GameController.Game.gameBarsController.resetPaylines();
        GameController.Game.setNumberOfFreeSpins(0);

        TextController.Texts.reloadCoinsValues();

        GameController.changeGameState(GameState.IDLE);
        // The tutorial step counter restarts at 0 before the first step runs; otherwise holding is
        // turned off.
        if (showTutorial)
        {
            GameController.tutorialState = 0;
            GameController.Game.TutorialClick();
        }
        else
            GameController.Game.canHold = false;
    }

    public void disableSounds()
    {
        // GetComponentsInChildren includes soundsGroup itself but by default skips inactive
        // objects, whose sources keep their state.
        AudioSource[] audios = soundsGroup.GetComponentsInChildren<AudioSource>();
        foreach(AudioSource audio in audios)
        {
            audio.enabled = false;
        }
    }

    public void enableSounds()
    {
        AudioSource[] audios = soundsGroup.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource audio in audios)
        {
            audio.enabled = true;
        }
    }


}
