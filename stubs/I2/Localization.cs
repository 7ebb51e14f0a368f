// Stand-in for the I2 Localization plug-in (not available here): terms read from Resources/I2Languages.csv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> _languages;
        private static Dictionary<string, List<string>> _terms;
        private const string LanguageKey = "I2 Language";
        private static string _currentLanguage;

        // The language set last is kept in PlayerPrefs and taken again at the next start.
        public static string CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                if (null == _currentLanguage)
                {
                    string saved = PlayerPrefs.GetString(LanguageKey);
                    _currentLanguage = _languages.Contains(saved) ? saved : _languages.Contains("English") ? "English" : _languages[0];
                }

                return _currentLanguage;
            }
            set
            {
                // An unknown language is ignored.
                if (!HasLanguage(value, false))
                {
                    return;
                }

                _currentLanguage = _languages.Find(l => l.Equals(value, StringComparison.OrdinalIgnoreCase));
                PlayerPrefs.SetString(LanguageKey, _currentLanguage);
                PlayerPrefs.Save();
                foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
                {
                    localize.OnLocalize(true);
                }
            }
        }

        public static List<string> GetAllLanguages()
        {
            EnsureLoaded();
            return new List<string>(_languages);
        }

        public static bool HasLanguage(string name, bool allowDiscartingRegion = true, bool initialize = true)
        {
            EnsureLoaded();
            if (null == name)
            {
                return false;
            }

            string withoutRegion = StripRegion(name);
            return _languages.Exists(l => l.Equals(name, StringComparison.OrdinalIgnoreCase)
                || (allowDiscartingRegion && StripRegion(l).Equals(withoutRegion, StringComparison.OrdinalIgnoreCase)));
        }

        internal static string GetTranslation(string term)
        {
            EnsureLoaded();
            int column = _languages.IndexOf(CurrentLanguage) + 1;
            if (null == term || !_terms.TryGetValue(term, out List<string> row) || column >= row.Count)
            {
                return string.Empty;
            }

            return row[column];
        }

        private static string StripRegion(string name)
        {
            int index = name.IndexOfAny(new[] { '(', '-', '_' });
            return (index < 0 ? name : name.Substring(0, index)).Trim();
        }

        private static void EnsureLoaded()
        {
            if (null != _languages)
            {
                return;
            }

            _languages = new List<string>();
            _terms = new Dictionary<string, List<string>>();
            // I2 keeps its terms in a language source asset loaded through Resources; this stub
            // instead reads a CSV file with file I/O from a Resources folder under the app's base
            // directory.
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path))
            {
                Debug.LogWarning("[I2] terms table not found: " + path);
                _languages.Add("English");
            }
            else
            {
                List<List<string>> rows = ParseCsv(File.ReadAllText(path));
                _languages.AddRange(rows[0].GetRange(1, rows[0].Count - 1));
                foreach (List<string> row in rows.GetRange(1, rows.Count - 1))
                {
                    if (row[0].Length > 0)
                    {
                        _terms[row[0]] = row;
                    }
                }
            }
        }

        internal static void Reset() => _currentLanguage = null;

        // One row a line; a field may be double-quoted to hold commas ("" is a quote).
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            foreach (string line in text.Split('\n'))
            {
                var row = new List<string>();
                foreach (Match field in Regex.Matches(line.TrimEnd('\r'), "(?:^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)"))
                {
                    string value = field.Groups[1].Value;
                    row.Add(value.StartsWith("\"") ? value.Substring(1, value.Length - 2).Replace("\"\"", "\"") : value);
                }

                rows.Add(row);
            }

            return rows;
        }
    }

    public static class ScriptLocalization
    {
        // "" when the term is missing.
        public static string Get(string term)
        {
            return LocalizationManager.GetTranslation(term);
        }
    }

    public class Localize : MonoBehaviour
    {
        public string Term;

        private void Start()
        {
            OnLocalize();
        }

        // Leaves the text as it is when the term has no translation.
        public void OnLocalize(bool Force = false)
        {
            // Only a UnityEngine.UI Text is filled in; I2's Localize also drives other targets,
            // such as TextMesh Pro texts, sprites and audio, which this stub leaves untouched.
            Text text = GetComponent<Text>();
            string translation = ScriptLocalization.Get(Term);
            if (null != text && translation.Length > 0)
            {
                text.text = translation;
            }
        }
    }
}
