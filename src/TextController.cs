/*
 * Shows the numbers in PlayerController.Data in UI Text fields. Awake publishes the instance as
 * Texts; reloadCoinsValues rewrites all six labels from the data, so Data must exist first.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class TextController : MonoBehaviour {

    public static TextController Texts;

    /// <summary>
    /// Private but serialized, so it is assigned in the Inspector.
    /// </summary>
    [SerializeField]
    private Text freeSpinsText;

    [SerializeField]
    private Text winText;
    [SerializeField]
    private Text coinsText;

    [SerializeField]
    private Text linesText;
    [SerializeField]
    private Text betText;
    [SerializeField]
    private Text totalBetText;

    public Font mainFont;

    // Use this for initialization
    void Awake()
    {
        Texts = this;
    }

    private void Start()
    {
    }

    public void reloadCoinsValues()
    {
        linesText.text = PlayerController.Data.lines.ToString();
        betText.text = PlayerController.Data.currentBet.ToString();
        totalBetText.text = PlayerController.Data.totalBet.ToString();
        coinsText.text = PlayerController.Data.coins.ToString();
        winText.text = PlayerController.Data.currentWin.ToString();
        setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
    }

    public void setFreeSpinsTextValue(int i)
    {
        // Builds the localized free_spins text, a space and the count, then has MenuController
        // refresh the label's font.
        freeSpinsText.text = LanguageManager.Instance.GetTextValue("free_spins")+" "+i;
        MenuController.refreshFont(freeSpinsText);
    }
}
