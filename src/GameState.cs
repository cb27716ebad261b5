/// <summary>
/// The game's states. IDLE comes first, so it is the default of GameController.currentState.
/// </summary>
public enum GameState
{
    IDLE,
    SPINNING,
    SPINNING_FINISHED,
    SPINNING_FINISHED_TAKEWIN,
    SPINNING_FINISHED_TIPCARD,
    SPINNING_FINISHED_CHESTS,
    PAYTABLE,
    MENU,
}
