/*
 * Measures elapsed days, minutes or whole hours against a millisecond timestamp. The current time
 * comes from NetworkTools when it reports internet and a nonzero networkTime, and from the local
 * UTC clock otherwise.
 */
using Dallefen;
using System;
using UnityEngine;


public class DailyRewards
{
    public static float getDaysFrom(long startTime)
    {
        // Float division keeps the fraction, so 36 elapsed hours gives 1.5 days.
        return ((CurrentTimeMillis - startTime) / 1000f / 60f / 60f / 24f);
    }
    public static float getMinutesFrom(long startTime)
    {
        return ((CurrentTimeMillis - startTime) / 1000f / 60f);
    }
    public static long getCurrentHours()
    {
        // Integer division drops any partial hour.
        return CurrentTimeMillis / 1000 / 60 / 60;
    }
    public static long CurrentTimeMillis
    {
        get
        {
            
                // A networkTime of 0 means no reply yet, or a failed or unparsable one.
                if (!NetworkTools.i.INTERNET || NetworkTools.i.networkTime == 0)
                {
                    Debug.Log("LOCAL TIME");
                    return (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
                }
                else
                {
                Debug.Log("INTERNET TIME");
               
                    return NetworkTools.i.networkTime;
                }

            
        }
    }

}
