using System;

/// <summary>
/// The contents of a localization JSON file: key/value pairs.
/// </summary>
[Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;

    [Serializable]
    public class LocalizationItem
    {
        public string key;
        public string value;
    }
}
