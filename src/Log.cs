/*
 * Sends messages to Unity's console only while the static LOG_ENABLED flag is true.
 */
using UnityEngine;

public class Log {

    public static bool LOG_ENABLED = true;
    public Log()
    { }

    public static void l(string print){
        if(LOG_ENABLED){
            Debug.Log(print);
        }
    }
}
