/*
 * Loads key-value strings from JSON text assets under Resources/i18n named after the system
 * language, and loads English as a fallback table. Lookups try the language table, then the
 * English table, then return the key itself. If the language file is absent the method reloads
 * with English. If English is absent too, both tables stay empty and every lookup returns its key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

namespace i18n
{
    public class LocalizationManager
    {
        private Dictionary<string, string> _localizedText;
        private Dictionary<string, string> _defaultLocalizedText; // English

        public LocalizationManager()
        {
            LoadLocalizedText(Application.systemLanguage);
        }

        void LoadLocalizedText(SystemLanguage language)
        {
            _localizedText = new Dictionary<string, string>();
            _defaultLocalizedText = new Dictionary<string, string>();
            // The asset name is the SystemLanguage enum name, for example i18n/French.
            var textFile = Resources.Load("i18n/" + language) as TextAsset;
            if (textFile)
            {
                var dataAsJson = textFile.text;
                var loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);
                for (int i = 0; i < loadedData.items.Length; i++)
                {
                    // Dictionary.Add throws if a key repeats within a file.
                    _localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
                }

                // Load default file to use when a key is not found in one locale file
                if (language == SystemLanguage.English)
                {
                    // For English, both fields refer to the same dictionary.
                    _defaultLocalizedText = _localizedText;
                }
                else
                {
                    var textFileEn = Resources.Load("i18n/" + SystemLanguage.English) as TextAsset;

                    if (textFileEn)
                    {
                        var dataAsJsonEn = textFileEn.text;
                        var loadedDataEn = JsonUtility.FromJson<LocalizationData>(dataAsJsonEn);
                        foreach (var itemEn in loadedDataEn.items)
                            _defaultLocalizedText.Add(itemEn.key, itemEn.value);
                    }
                }
            }
            else
            {
                if (language != SystemLanguage.English)
                {
                    Debug.LogWarning("Cannot find file! Using English");
                    // The recursive call replaces both dictionaries, so the English table serves
                    // as both.
                    LoadLocalizedText(SystemLanguage.English);
                }
                else
                {
                    Debug.LogWarning("Cannot find file!");
                }
            }
        }

        public string GetLocalizedValue(string key)
        {
            if (_localizedText.ContainsKey(key))
                return _localizedText[key];
            if (_defaultLocalizedText.ContainsKey(key)) // get English default text if the key is not in the language file
                return _defaultLocalizedText[key];
            return key; // return the key if not found in the i18n file
        }
    }
}
