/*
 * Keeps key=value pairs in memory, filling them from the file on first access and writing them all
 * back only when finalise runs; changes made with setitem are lost if finalise is never called.
 */
using System.Collections.Generic;
using System.IO;

namespace game3d
{
    // The player's stored preferences, high score and achievements: key=value lines in a file beside the game.
    class LocalStorage
    {
        public static string file = "localstorage.txt";
        static Dictionary<string, string> items;

        public static void load()
        {
            items = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    // An index of 0 or -1 skips the line, so "=x" and lines without '=' are
                    // dropped; a later duplicate key overwrites an earlier one.
                    if (line.IndexOf('=') > 0)
                    {
                        // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c".
                        items[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                    }
                }
            }
        }

        public static string getitem(string key)
        {
            if (items == null) load();
            return items.TryGetValue(key, out string value) ? value : "";
        }

        public static void setitem(string key, string value)
        {
            if (items == null) load();
            items[key] = value;
        }

        public static void finalise()
        {
            if (items == null) load();
            List<string> lines = new List<string>();
            foreach (var item in items)
            {
                lines.Add(item.Key + "=" + item.Value);
            }
            File.WriteAllLines(file, lines);
        }
    }
}
