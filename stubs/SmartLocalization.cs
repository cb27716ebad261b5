// Stand-in for the SmartLocalization plug-in: LanguageManager reads key=value language files from Resources/Localization.
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager instance;
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en");
                }
                return instance;
            }
        }

        // Keeps the current texts when the file is missing.
        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".txt");
            if (!File.Exists(path))
            {
                Console.Error.WriteLine("Language file not found: " + path);
                return;
            }
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (line.Trim().Length == 0 || split < 0)
                {
                    continue;
                }
                loaded[line.Substring(0, split).Trim()] = line.Substring(split + 1);
            }
            texts = loaded;
        }

        // The value keeps its trailing spaces; a missing key gives an empty string.
        public string GetTextValue(string key)
        {
            string value;
            return texts.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
