// A stand-in for Unity's Localization package; not Unity. The string tables are the game's data: plain CSV
// files (key, then one column per locale) in the Localization folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public class Locale
    {
        public string LocaleName { get; }

        public Locale(string localeName) { LocaleName = localeName; }

        public override string ToString() => LocaleName;
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        private readonly string value;

        internal StringTableEntry(string value) { this.value = value; }

        public string GetLocalizedString() => value;
    }

    public class StringTable
    {
        private readonly Dictionary<string, string> entries;

        internal StringTable(Dictionary<string, string> entries) { this.entries = entries; }

        public StringTableEntry GetEntry(string key) => entries.TryGetValue(key, out var value) ? new StringTableEntry(value) : null;
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        /// <summary>
        /// A fixed list of four locales, where Unity takes them from the project's localization
        /// settings.
        /// </summary>
        public List<Locale> Locales { get; } = new List<Locale>
        {
            new Locale("English"), new Locale("Simplified Chinese"), new Locale("Japanese"), new Locale("Traditional Chinese")
        };
    }

    public class LocalizedStringDatabase
    {
        public static string TablesFolder = Path.Combine(AppContext.BaseDirectory, "Localization");

        /// <summary>The table in the selected locale, read from its CSV file.</summary>
        public StringTable GetTable(string tableName)
        {
            var lines = File.ReadAllLines(Path.Combine(TablesFolder, tableName + ".csv"));
            int column = Array.IndexOf(lines[0].Split(','), LocalizationSettings.SelectedLocale.LocaleName);
            // Cells are split at every comma with no quoting, so a translation cannot hold a
            // comma, which Unity's string tables allow.
            var entries = lines.Skip(1).Select(l => l.Split(',')).Where(cells => cells.Length > column)
                .ToDictionary(cells => cells[0], cells => cells[column]);
            return new StringTable(entries);
        }
    }

    public static class LocalizationSettings
    {
        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static event Action<Locale> SelectedLocaleChanged;
        /// <summary>
        /// Starts on the first locale; Unity picks the startup locale through its locale selectors.
        /// </summary>
        private static Locale selectedLocale = AvailableLocales.Locales[0];

        public static Locale SelectedLocale
        {
            get => selectedLocale;
            set
            {
                if (selectedLocale == value) return;
                selectedLocale = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        internal static void Reset() => selectedLocale = AvailableLocales.Locales[0];
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Raises OnUpdateString with its entry in the selected locale: when enabled, set, or the locale changes.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        public string tableReference;
        public string entryReference;
        public UnityEvent<string> OnUpdateString = new UnityEvent<string>();

        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
            RefreshString();
        }

        private void OnDisable() => LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;

        private void OnLocaleChanged(Locale locale) => RefreshString();

        public void SetTable(string tableName)
        {
            tableReference = tableName;
            RefreshString();
        }

        public void SetEntry(string entryName)
        {
            entryReference = entryName;
            RefreshString();
        }

        private void RefreshString()
        {
            if (!live || string.IsNullOrEmpty(tableReference) || string.IsNullOrEmpty(entryReference)) return;
            OnUpdateString.Invoke(LocalizationSettings.StringDatabase.GetTable(tableReference).GetEntry(entryReference).GetLocalizedString());
        }
    }
}
