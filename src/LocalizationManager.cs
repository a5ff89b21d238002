using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This Language Manager Deals With Loading and Reading Translations.
/// It stores the loaded translations in a Dictionary (collection of key/value pairs).
/// This is a SINGLETON CLASS object; the first access to Instance loads the JSON for the system language.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    private static LocalizationManager _instance;
    public static LocalizationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Initialize the Language Manager
                _instance = new GameObject().AddComponent<LocalizationManager>();
                SystemLanguage language = Application.systemLanguage;
                // Any other system language falls back to English, so the switch always adds a
                // suffix.
                if (language != SystemLanguage.Russian && language != SystemLanguage.English)
                {
                    language = SystemLanguage.English;
                }

                string fileName = "localization_";
                switch (language)
                {
                    case SystemLanguage.English:
                        fileName += "en";
                        break;
                    case SystemLanguage.Russian:
                        fileName += "ru";
                        break;
                }

                _instance.LoadLocalizedText(fileName);
            }

            return _instance;
        }
    }

//Private Fields
    private Dictionary<string, string> localizedText;
    private bool isReady;
    private string missingTextString = "Localized text not found";

    /// <summary>
    /// Called when instance is first created.
    /// Keeps the object alive across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Loads the localized text from the JSON file.
    /// This function also loads and combines the path and filename.
    /// </summary>
    /// <param name="fileName">JSON File Name</param>
    public void LoadLocalizedText(string fileName)
    {
        //Clear local text dictionary
        localizedText = new Dictionary<string, string>();

        //Load the JSON
        var textAsset = Resources.Load("Languages/" + fileName) as TextAsset;
        // A missing resource makes textAsset null, and this line throws.
        string jsonText = textAsset.text;

        //Converts the Json into the LocalizationData object.
        LocalizationData data = JsonUtility.FromJson<LocalizationData>(jsonText);

        //Loop through the items and add them to the dictionary.
        for (int i = 0; i < data.items.Length; i++)
        {
            // Dictionary.Add throws on a duplicate key in the JSON.
            localizedText.Add(data.items[i].key, data.items[i].value);
        }

        isReady = true; //Language data is successfully loaded, ready to fetch.
    }

    /// <summary>
    /// This method is how we pull data from the Language dictionary (i.e fetching the value with the given key)
    /// </summary>
    /// <param name="key">Translation String Key</param>
    /// <returns>Translation String, Else missingTextString</returns>
    public string GetLocalizedValue(string key)
    {
        string result = missingTextString;
        // Unknown keys give the placeholder text instead of throwing.
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    /// <summary>
    /// This method checks whether the data is ready to be read.
    /// This is useful for scene changing so as to ensure the current language data is loaded
    /// so that all text in the scene is translated properly.
    /// </summary>
    /// <returns>Is Data ready to be fetched?</returns>
    public bool GetIsReady()
    {
        return isReady;
    }
}
