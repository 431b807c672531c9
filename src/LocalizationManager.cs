using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using TMPro;
using BELNEZA;
using BELNEZA.Client;
using BELNEZA.Keystone.Services;
using Newtonsoft.Json.Linq;
using System;

/// <summary>
/// Primary class for handling localization dictionary management in game,
/// based on the data read from your primary localization document.
/// </summary>
public class LocalizationManager : MonoBehaviour, ILocalizationProvider
{
    //------------------------------
    // Properties
    //------------------------------

    /// <summary>
    /// A list of language abbreviations that the game supports. Storing language codes here
    /// is in part to give the game the ability to test dynamic localizationimport functionality.
    /// File naming conventions and inclusion of all languages will be required to make this feature
    /// successful; in some situations additional code modification may be necessary.
    /// </summary>
    public static string[] language_abbr = { "en", "debug" };
    
    /// <summary>
    /// The current game locale. If no locale is specified,
    /// the locale will default to the abbreviation "en" which corresponds to English
    /// and the associated dictionary will be loaded.
    /// 
    /// It's possible to modify this locale value in game to allow for dynamic language
    /// selection, however it should be recommended to first save the game and restart
    /// in order to avoid any potential teardown errors if the language must be changed
    /// mid-stream.
    /// </summary>
    private static string locale = "en";

    // Singleton instance of this code class.
    private static LocalizationManager _instance = null;

    //------------------------------
    // Get/Set Properties
    //------------------------------

    // Default locale of the system on boot, before loading any language
    public const string DEFAULT_LOCALE = "en";

    /// <summary>
    /// Overwritten in Awake; Initialize reads it, so Awake must run first.
    /// </summary>
    string defaultLocale = string.Empty;

    // Singleton instance of this code class.
    public static LocalizationManager Instance
    {
        get { return _instance; }
    }

    // The font asset to be used alongside this localization (optional)
    TMP_FontAsset _font;
    public TMP_FontAsset LocFont
    {
        get { return _font; }
        set
        {
            _font = value;
        }
    }

    // The font material
    Material _fontMaterial;
    public Material LocMaterial
    {
        get { return _fontMaterial; }
        set
        {
            _fontMaterial = value;
        }
    }

    /// <summary>
    /// Per-locale tables; the active one is shared by reference with _lookupTable after
    /// LoadDictionary.
    /// </summary>
    Dictionary<string, Dictionary<string, string>> _dictionaries = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Active key-to-text table read by Localize; its count also decides Initialized.
    /// </summary>
    Dictionary<string, string> _lookupTable = new Dictionary<string, string>(4096);

    public static string Locale
    {
        get
        {
            return LocalizationManager.locale;
        }

        set
        {
            LocalizationManager.locale = value;
        }
    }

    //------------------------------
    // Instance Variables
    //------------------------------

    const string OFFLINE_DATA_DIR = "OfflineData/";
    const string OFFLINE_DATA_FILE_PREFIX = "offline_loc_";

    /// <summary>
    /// Validates the initialization of the localization manager instance.
    /// </summary>
    public bool Initialized { get { return _lookupTable.Count > 0; } }
    
    //------------------------------
    // Delegates and Events
    //------------------------------

    /// <summary>
    /// Gets called before Start.
    /// 1. The Awake function is only called once during the lifetime of the script instance;
    /// 2. In other words, it doesn't get called every time the scripts are turned on and off.
    /// 3. A common use of the Awake function is to create reference to other objects which 
    ///    will be stored in variables on the game object.
    /// </summary>
    public void Awake()
    {
        // Last Awake wins; a second manager in the scene replaces the first as Instance.
        _instance = this;
        defaultLocale = "en";
        // The Android system language read next always overwrites this debug value.
        if (!string.IsNullOrEmpty(Setup.DebugLocale)) defaultLocale = Setup.DebugLocale;

        // Calls java.util.Locale through the Android JNI bridge, so this only works on an Android
        // player.
        AndroidJavaClass cls = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
        // getLanguage yields a bare code such as "en" or "fr", without region.
        defaultLocale = loc.Call<string>("getLanguage");
    }

    /// <summary>
    /// Sets the locale from the default locale determined on wake-up and
    /// loads the offline localization entries for that locale.
    /// </summary>
    public void Initialize ()
    {
        // SetLocale must run first because the offline path below uses the resulting locale.
        SetLocale(defaultLocale);

        LoadOfflineData(GetOfflineErrorDataPath(locale));
    }

    public string GetCountryCode()
    {
        AndroidJavaClass cls = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
        return loc.Call<string>("getCountry");
    }

    //-----------------------------------
    // Localization Methods [Open]
    //-----------------------------------

    public void SetLocale(string l) 
    {
        // Normalizes region forms, e.g. "pt-BR" becomes "pt_br", so either separator matches.
        l = l.Replace('-', '_').ToLower();

        // Any code not listed in language_abbr, including an empty one, ends as the default "en".
        locale = DEFAULT_LOCALE;

        List<string> langAbbrList = new List<string>(language_abbr);

        try
        {
            if (langAbbrList.Contains(l))
            {
                locale = l;
            }
            else
            {
                // Falls back to the language part, e.g. "en_gb" matches "en".
                string[] langCode = l.Split(new char[] { '_' });
                string bareLangCode = langCode[0];
                if (langAbbrList.Contains(bareLangCode))
                {
                    locale = bareLangCode;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void LoadLanguage(Action cb)
    {
        // A locale the game data does not list as supported is forced back to the default.
        if (!locale.Equals(DEFAULT_LOCALE) && GamedataManager.Instance != null)
        {
            List<string> langList = GamedataManager.Instance.Gamedata.Constants.GetSupportedLanguages();
            if (!langList.Contains(locale))
            {
                locale = DEFAULT_LOCALE;
            }
        }

        // The default language loads synchronously with no download and keeps its current font
        // assets.
        if (locale == DEFAULT_LOCALE)
        {
            LoadDictionary();
            cb();
        }
        else if(ClientManager.Instance != null) 
        {
            // The dictionary is built only after the download finishes, then fonts load before cb.
            ClientManager.Instance.DownloadLocalization(locale, () =>
            {
                LoadDictionary();
                LoadLocAssets(locale, () =>
                {
                    cb();
                });
            });
        }
    }

    //-----------------------------------
    // Localization Methods [Override]
    //-----------------------------------

    /// <summary>
    /// Loads the font and material assets of the given locale's bundle.
    /// </summary>
    /// <param name="fontid">The locale abbreviation for the selected dictionary</param>
    /// <param name="cb">The callback method to be used in this process</param>
    private void LoadLocAssets(string fontid, Action cb)
    {
        StartCoroutine(_locAssetLoad(fontid, () =>
        {            
            cb();
        }));
    }

    /// <summary>
    /// Updates the Master Localization dictionary to include the Key and Value
    /// of the provided string values passed in as parameters.
    /// </summary>
    /// <param name="key">A localized string identifier (to lookup in a dictionary)</param>
    /// <param name="value">A localized string representation</param>
    public void AddEntry(string key, string value)
    {
        // First value wins; a duplicate key is ignored rather than overwriting the entry.
        if (_lookupTable.ContainsKey(key))
        {
            return;
        }

        _lookupTable.Add(key, value);
    }

    IEnumerator _locAssetLoad(string fontid, Action cb)
    {
        // Bundle name follows the locale, e.g. "fr" loads "Localization/fr_Bundle".
        string fontBundle = "Localization/" + fontid + "_Bundle";

        // Make sure to call this *first*!!!
        yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync(fontBundle, null));

        // Get all assets of the current bundle, to identify the implementations for fonts or material.
        List<string> assets = AssetManager.Instance.GetAssetNamesFromBundle(fontBundle, string.Empty);
        for (int n = 0; n < assets.Count; n++)
        {
            // Only assets under a "/fonts" path are considered, case-insensitively.
            if (assets[n].IndexOf("/fonts", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string ext = Path.GetExtension(assets[n]);
                // Substring check on the extension, so ".mat" gives the material and ".asset" the
                // font.
                if (ext.Contains("mat"))
                {
                    _fontMaterial = AssetManager.Instance.LoadAsset(assets[n], AssetManager.AssetStorage.PERMANENT) as Material;
                }

                if (ext.Contains("asset"))
                {
                    _font = AssetManager.Instance.LoadAsset(assets[n], AssetManager.AssetStorage.PERMANENT) as TMP_FontAsset;
                }
            }
        }

        // The font definition is reread only when both a font and a material were found.
        if (_font != null && _fontMaterial != null)
        {
            _font.ReadFontDefinition();
        }

        // Callback when all fonts and material have been loaded.
        cb();
    }

    /// <summary>
    /// Reads all of the loaded dictionary entries (that correspond to localized strings)
    /// and stacks the unique characters utilized in the set compiled and returns the
    /// value as a String instance.
    /// </summary>
    /// <returns>A string representation of unique characters utilized in the localized dictionary</returns>
    public string GetUniqueCharacters()
    {
        // List.Contains makes this quadratic in the number of distinct characters; order is first
        // appearance.
        List<char> str = new List<char>();

        foreach (string key in _lookupTable.Keys)
        {
            string this_str = _lookupTable[key];
            if (!string.IsNullOrEmpty(this_str))
            {
                for (int n = 0; n < this_str.Length; n++)
                {
                    if (!str.Contains(this_str[n]))
                    {
                        str.Add(this_str[n]);
                    }
                }
            }
        }

        string txtCharactersOnly = string.Empty;

        for (int t=0; t<str.Count; t++)
        {
            txtCharactersOnly += str[t];
        }

        return txtCharactersOnly;
    }
    
    //--------------------------------
    // Methods of Interest (cont.)
    //--------------------------------
    
    /// <summary>
    /// Changes the game language based on the given language code passed in.
    /// </summary>
    /// <param name="loc">A language code corresponding to a specific language in the game based on its locale</param>
    public void SetLanguage(string loc, Action cb)
    {
        // Locale is assigned unchecked; LoadLanguage may still reset it to the default.
        locale = loc;

        // Clearing to empty or "debug" drops fonts and all entries, then calls cb.
        if (string.IsNullOrEmpty(loc) || loc == "debug")
        {
            Destroy(_font);
            _font = null;
            Destroy(_fontMaterial);
            _fontMaterial = null;

            _dictionaries.Clear();
            _lookupTable.Clear();
            cb();
        }
        else
        {
            LoadLanguage(() => { cb(); });
        }
    }

    public static string GetOfflineErrorDataPath(string local)
    {
        return OFFLINE_DATA_FILE_PREFIX + local;
    }

    static string GetDefaultOfflineErrorDataPath()
    {
        return OFFLINE_DATA_FILE_PREFIX + "en";
    }


        /// <summary>
        /// Empty texts are skipped so they cannot block a later non-empty value for the same key.
        /// </summary>
        void LoadOfflineData(string lang)
    {
        Dictionary<string, string> data = ReadOfflineData(lang);
        foreach(var k in data.Keys)
        {
            if (string.IsNullOrEmpty(data[k])) continue;
            AddEntry(k, data[k]);
        }
    }

    public static Dictionary<string, string> ReadOfflineData(string lang)
    {
        Dictionary<string, string> returnData = new Dictionary<string, string>();

        TextAsset ta = null;

        // Looks up the scene object by the current Locale; the lang argument is not used for the
        // lookup.
        var asset = GameObject.Find(GetOfflineErrorDataPath(Locale));
        if (asset != null)
        {
            // The found object must carry a BootOfflineLoc component, otherwise this throws.
            ta = asset.GetComponent<BootOfflineLoc>().locData;
        }
        else
        {
            UnityEngine.Debug.LogError("FIND1: " + GetDefaultOfflineErrorDataPath());
            var asset2 = GameObject.Find(GetDefaultOfflineErrorDataPath());
            if (asset2 != null)
            {
                ta = asset2.GetComponent<BootOfflineLoc>().locData;
            }
        }

        // No data object for either locale or English yields an empty table, not an error.
        if (ta == null) return returnData;

        // Expects {"items":[{"id":..., "description":...}]}; malformed JSON throws here.
        JObject google_data = JObject.Parse(ta.text);
        if (google_data.SelectToken("items") != null)
        {
            JToken x = google_data.SelectToken("items");
            foreach (var item in x.Children())
            {
                try
                {
                    // Only FormatException is caught, so a missing field or a duplicate id still
                    // throws.
                    string desc = item.SelectToken("description").Value<string>();
                    string id = item.SelectToken("id").Value<string>();
                    returnData.Add(id, desc);
                }
                catch (FormatException)
                {
                }
            }
        }

        return returnData;
    }

    private void LoadDictionary()
    {
        // Rebuilding replaces any earlier table for this locale.
        _dictionaries[locale] = new Dictionary<string, string>();
        if (GamedataManager.Instance != null)
        {
            BELNEZA.Client.Gamedata.LocalizationWrapper loc = GamedataManager.Instance.Gamedata.Localization;
            if (locale != DEFAULT_LOCALE)
            {
                // Non-default locales read SettingsLocalization instead of Localization.
                loc = GamedataManager.Instance.Gamedata.SettingsLocalization;
            }

            if (loc != null)
            {
                foreach (BELNEZA.Client.Gamedata.LocalizationData item in loc.Items)
                {
                    // Add throws on a duplicate ID in the game data.
                    _dictionaries[locale].Add(item.ID, item.Text);
                }
            }
        }

        // The offline entries loaded next only fill keys the game data left out, since AddEntry
        // keeps the first value.
        _lookupTable = _dictionaries[locale];
        LoadOfflineData(GetOfflineErrorDataPath(locale));
    }


    /// <summary>
    /// This method is the primary basis from which localization occurs,
    /// parsing the string data passed in to find the localization ID for
    /// looking up in the loaded dictionary; if no such string is found,
    /// the id will remain unchanged. Then the string id is replaced with
    /// the localized value for the specific id that was read based on
    /// the assigned locale within the manager.
    /// </summary>
    /// <param name="input">String-based localization key</param>
    /// <returns>Localized string</returns>
    public string Localize(string input) 
    {
        string str = string.Empty;

        if (string.IsNullOrEmpty(input))
        {
            return str;
        }

        // Splits on single spaces only; words with attached punctuation such as "ID_X," are not
        // matched.
        string[] words = input.Split(' ');
        
        foreach (var key in words)
        {
            if (key.StartsWith("ID_"))
            {
                string value;
                if (_lookupTable.TryGetValue(key, out value))
                {
                    // Unknown "ID_" keys are kept verbatim so missing entries stay visible.
                    str += (value + " ");
                }
                else
                {
                    str += (key + " ");
                }
            }
            else
            {
                str += (key + " ");
            }            
        }
        
        // Removes the trailing space and also leading or trailing spaces from the input, e.g. "
        // ID_A " yields just the value.
        str = str.Trim();
                
        return str;
    }
}
