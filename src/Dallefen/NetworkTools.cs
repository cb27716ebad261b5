/*
 * Keeps one persistent instance that checks device reachability about four times a second and
 * fetches a millisecond time value from a web endpoint every five seconds, publishing results
 * through public fields and callbacks. Nothing runs until StartNetworkAndTimeCheck starts both
 * loops. Both loops wait frame by frame while the shared static pause flag is set by
 * PauseNetworkTools, and resume after ResumeNetworkTools clears it. The time loop can be restarted
 * on its own. The time-received callback fires once and is then cleared, so a caller must register
 * it again for each later notification.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Dallefen
{
    public class NetworkTools : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference set by the first Awake; any later copy destroys its own GameObject.
        /// </summary>
        public static NetworkTools i = null;

        public string URL = "http://time.example/time.php";

        /// <summary>
        /// Last known reachability; it starts false, so the first check that finds a network raises
        /// onInternetEnabled.
        /// </summary>
        public bool INTERNET;
        /// <summary>
        /// Static, so one pause call halts the loops of every instance until resumed.
        /// </summary>
        static bool PAUSE;
        static int failCount;

        /// <summary>
        /// Milliseconds counted from DateTime's year-1 origin, matching GetDateTimeFromMillis; a
        /// failed parse leaves it 0.
        /// </summary>
        public long networkTime;
        public string networkTimeParsed = string.Empty;

        public Action onInternetEnabled;
        public Action onInternetDisabled;
        public Action onTimeReceived;

        /// <summary>
        /// Kept so RestartNetworkTimeCheck can stop the running time loop before starting a new
        /// one, leaving only one poller.
        /// </summary>
        private Coroutine networkTimeCoroutine;

        private void Awake()
        {
            if (i)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                i = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void StartNetworkAndTimeCheck()
        {
            RestartNetworkTimeCheck();
            // Unlike the time loop, the reachability loop keeps no handle, so each call here
            // starts another one.
            StartCoroutine(NetworkCheck());
        }

        public void RestartNetworkTimeCheck()
        {
            if (networkTimeCoroutine != null)
            {
                StopCoroutine(networkTimeCoroutine);
            }

            networkTimeCoroutine = StartCoroutine(NetworkTimeReceiver());
        }

        IEnumerator NetworkCheck()
        {
            while (true)
            {
                while (PAUSE)
                {
                    yield return new WaitForEndOfFrame();
                }

                // A transition happens only when the stored flag disagrees with reachability, so
                // each callback fires once per change rather than on every poll.
                if (INTERNET && Application.internetReachability == NetworkReachability.NotReachable)
                {
                    failCount++;
                    if (failCount >= 1)
                    {
                        INTERNET = false;
                        if (onInternetDisabled != null)
                        {
                            onInternetDisabled();
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }

                if (!INTERNET && Application.internetReachability != NetworkReachability.NotReachable)
                {
                    INTERNET = true;
                    failCount = 0;
                    if (onInternetEnabled != null)
                    {
                        onInternetEnabled();
                    }
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(0.25f);
            }
        }

        IEnumerator NetworkTimeReceiver()
        {
            while (true)
            {
                // Waiting on the nested coroutine makes the five-second gap start after the
                // response arrives, so slow requests never overlap.
                yield return StartCoroutine(NetworkTime());
                yield return new WaitForSeconds(5);
            }
        }

        public static DateTime GetDateTimeFromMillis(long timeInMillis)
        {
            // Zero means no server time was parsed, so the current UTC time is returned instead.
            if (timeInMillis == 0)
                return DateTime.UtcNow;
            // Example: 1000 ms times 10,000 ticks per ms gives 10,000,000 ticks, one second after
            // the year-1 origin in UTC.
            return new DateTime(timeInMillis * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }

        public static long GetMillisFromDateTime(DateTime dateTime)
        {
            // Inverse of GetDateTimeFromMillis; integer division drops sub-millisecond ticks, so
            // 15,000 ticks gives 1 ms.
            return (dateTime.Ticks / TimeSpan.TicksPerMillisecond);
        }

        IEnumerator NetworkTime()
        {
            while (PAUSE)
            {
                yield return new WaitForEndOfFrame();
            }

            WWW www = new WWW(URL);

            yield return www;

            // The parse result is ignored; a non-numeric body sets networkTime to 0, which makes
            // the parsed string show current UTC time.
            long.TryParse(www.text, out networkTime);
            www.Dispose();

            networkTimeParsed = GetDateTimeFromMillis(networkTime).ToLongTimeString();

            if (onTimeReceived != null)
            {
                onTimeReceived();
                // Cleared after invoking, making each registration a one-shot notification.
                onTimeReceived = null;
            }
        }

        public void PauseNetworkTools()
        {
            PAUSE = true;
        }

        public void ResumeNetworkTools()
        {
            PAUSE = false;
        }
    }
}
