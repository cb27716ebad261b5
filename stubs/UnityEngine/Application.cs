// Stand-in for Unity's platform classes (Application, Screen, Camera, Time, Input, Debug, WWW, AndroidJava*, ParticleSystem, AudioSource, Sprite, Font, Canvas and enums): only the members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Italian,
        Portuguese,
        Spanish,
        Unknown
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "slot-game-data");

        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // The folder is created when read, so a save can go straight in.
        public static string persistentDataPath
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(dataPath);
                }
                catch (Exception)
                {
                }
                return dataPath;
            }
            // Unity's persistentDataPath is read-only and depends on the platform; here it can be
            // set, and by default it is a folder under the temporary path.
            set { dataPath = value; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en":
                        return SystemLanguage.English;
                    case "de":
                        return SystemLanguage.German;
                    case "es":
                        return SystemLanguage.Spanish;
                    case "fr":
                        return SystemLanguage.French;
                    case "it":
                        return SystemLanguage.Italian;
                    case "pt":
                        return SystemLanguage.Portuguese;
                    default:
                        return SystemLanguage.Unknown;
                }
            }
        }

        // Calls OnApplicationQuit on every behaviour, then Host.HasQuit ends the frame loop.
        public static void Quit()
        {
            Host.Quit();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, where Screen.width and height are read-only, both can be set here; they
        /// start at 1080 by 1920.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime => Host.deltaTime;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static bool pendingTouch;
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static int touches;

        /// <summary>
        /// True only during the frame after a Host.KeyUp, not while a key is held down as in Unity.
        /// </summary>
        public static bool anyKey => keysUp.Count > 0;

        public static int touchCount => touches;

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        internal static void BeginFrame()
        {
            keysUp.Clear();
            keysUp.UnionWith(pendingKeys);
            pendingKeys.Clear();
            touches = pendingTouch ? 1 : 0;
            pendingTouch = false;
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            touches = 0;
        }

        internal static void Clear()
        {
            pendingKeys.Clear();
            pendingTouch = false;
            EndFrame();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    // A real HTTP GET done at construction; text is the body, or "" on any failure.
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

        public WWW(string url)
        {
            try
            {
                // Blocks until the body arrives or the three-second timeout passes, so isDone is
                // always true; Unity's WWW downloads in the background.
                text = client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                text = "";
            }
        }

        public string text { get; }

        public bool isDone => true;

        // Nothing is held once the request has ended.
        public void Dispose()
        {
        }
    }

    // Only java/util/Locale getDefault().toString(), answered from the process culture (e.g. "pt_BR").
    public class AndroidJavaObject
    {
        readonly string text;

        internal AndroidJavaObject(string text)
        {
            this.text = text;
        }

        public T Call<T>(string methodName)
        {
            if (methodName == "toString" && text != null)
            {
                return (T)(object)text;
            }
            throw new NotSupportedException("AndroidJavaObject." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaClass(string className) : base(null)
        {
            this.className = className;
        }

        public T CallStatic<T>(string methodName)
        {
            if (className == "java/util/Locale" && methodName == "getDefault")
            {
                return (T)(object)new AndroidJavaObject(CultureInfo.CurrentUICulture.Name.Replace('-', '_'));
            }
            throw new NotSupportedException(className + "." + methodName);
        }
    }

    public class Camera : Behaviour
    {
        // The first live Camera created.
        public static Camera main
        {
            get
            {
                foreach (Component c in Host.components)
                {
                    // Takes any live camera, with no MainCamera tag or enabled check as Unity
                    // makes.
                    if (c is Camera camera && !camera.destroyed)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Always the whole screen's ratio: unlike Unity, rect is ignored and aspect cannot be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    // Plays only while enabled on an active object, as in Unity.
    public class AudioSource : Behaviour
    {
        bool playing;

        /// <summary>
        /// Stays true until Stop, since there is no clip to finish, unlike Unity.
        /// </summary>
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            playing = enabled && gameObject.activeInHierarchy;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }
}
