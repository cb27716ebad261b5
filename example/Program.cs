using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The console start: builds the scene, runs 3 s, prints the screen, then plays one command
    /// a line from standard input. End of input quits the app as Application.Quit would.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: Example [--data DIR] [--time-url URL] [--screen WxH]";

        public static int Main(string[] args)
        {
            string data = null;
            string url = "http://127.0.0.1:5080/";
            int width = 1080, height = 1920;
            for (int i = 0; i < args.Length; i += 2)
            {
                string key = args[i];
                string value = i + 1 < args.Length ? args[i + 1] : null;
                string[] size = (value ?? "").ToLowerInvariant().Split('x');
                if (value != null && key == "--data")
                {
                    data = value;
                }
                else if (value != null && key == "--time-url")
                {
                    url = value;
                }
                else if (key != "--screen" || size.Length != 2 || !int.TryParse(size[0], out width)
                    || !int.TryParse(size[1], out height) || width <= 0 || height <= 0)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }
            Console.OutputEncoding = Encoding.UTF8;
            Scene scene = Scene.Build(data ?? DefaultDataDir(), url, width, height);
            Runner runner = new Runner(scene, Console.Out);
            Host.Run(3f);
            Console.Write(runner.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!runner.Do(line))
                {
                    return 0;
                }
            }
            runner.Do("quit");
            return 0;
        }

        /// <summary>
        /// The save folder outside the repository: "slot-game" in the user's local application
        /// data, or in the temp folder when there is none.
        /// </summary>
        static string DefaultDataDir()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
            {
                root = Path.GetTempPath();
            }
            string dir = Path.Combine(root, "slot-game");
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
