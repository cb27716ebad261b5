/*
 * Flags whether a 2D collider entered this trigger while its bar was marked to stop.
 */
using UnityEngine;

public class TriggerScript : MonoBehaviour {

    [SerializeField]
    private int barID;

    [HideInInspector]
    public bool triggered = false;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        
        // stopSpin is read only on entry; exit always clears the flag.
        if (GameBarsController.stopSpin[barID])
        {
            triggered = true;
        } else
        {
            triggered = false;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        triggered = false;
    }
}
