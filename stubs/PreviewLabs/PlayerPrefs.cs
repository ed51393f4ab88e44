// Replaces PreviewLabs PlayerPrefs (a file-backed stand-in for Unity's PlayerPrefs): string keys and
// values kept in a file in the data folder, one "key=value" line each, both URL-escaped. The file is
// read on first use and written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PreviewLabs
{
    /// <summary>
    /// Keys and values kept in a file under Application.persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;

        public static string GetFilename()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, string>();
                    if (File.Exists(GetFilename()))
                    {
                        foreach (string line in File.ReadAllLines(GetFilename()))
                        {
                            int split = line.IndexOf('=');
                            if (split > 0)
                            {
                                sValues[Uri.UnescapeDataString(line.Substring(0, split))] = Uri.UnescapeDataString(line.Substring(split + 1));
                            }
                        }
                    }
                }
                return sValues;
            }
        }

        private static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in sValues)
            {
                lines.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(GetFilename(), lines);
        }
    }
}
