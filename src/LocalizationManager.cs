/*
 * A single shared instance holds the translated strings for the current language and turns keys
 * into display text. The language comes from the saved user setting, or else from the device
 * language if it is in SupportedLocales, or else English. LoadLocalization reads the matching
 * localization_<code> text resource, either directly or in a coroutine that ends with a callback,
 * and falls back to English when that resource is missing. LoadLocalizationFile parses the
 * resource's key;value lines into a lowercase-keyed table. Localize looks up a key, expands nested
 * $key references and fixes spacing; Format, LocalizePlural, LocalizeTime and PrettyPrint all
 * build on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

#region Localization manager
public class LocalizationManager
{
    private string _localizationFile;
    /// <summary>
    /// Matches '$' followed by word characters, for example "$gold" in "Earn $gold"; Localize uses
    /// it to find nested references.
    /// </summary>
    private Regex _regex;
	/// <summary>
	/// Set by InitLocale for the Chinese, Japanese and Korean codes and read through
	/// NeedsInternationnalFont.
	/// </summary>
	private bool _needsInternationnalFont = false;
	public bool ForceInternationnalFont = false;

    /// <summary>
    /// Maps each lowercased key to its translated text. LoadLocalization(string) replaces this
    /// table, and LoadLocalizationFile fills it.
    /// </summary>
    private Dictionary<string, string> _localizer = new Dictionary<string, string>();
    /// <summary>
    /// Filled only when LoadLocalizationFile is called with loadCurrencies set to true; unlike
    /// _localizer, its keys keep their original case.
    /// </summary>
    public Dictionary<string, string> Currencies = new Dictionary<string, string>();
    /// <summary>
    /// Maps each element name to a hex color for PrettyPrint. It is emptied after every file load
    /// so that it is rebuilt in the new language the next time it is used.
    /// </summary>
    private Dictionary<string, string> _substitutions = new Dictionary<string, string>();

    public static List<string> SupportedLocales = new List<string>() { "de", "en", "es", "fr", "it" };

    /// <summary>
    /// Returns the language's own name in title case, for example "français" becomes "Français". An
    /// invalid code makes the CultureInfo constructor throw; that exception is swallowed and the
    /// method returns "Unknown". With no argument, the current language is used.
    /// </summary>
    public string GetLanguageNativeName(string code = null)
    { 
        if (code == null)
            code = LanguageCodeSuffix;
        
        string result = "Unknown";
        if (code == "ms")
        {
            result = "Bahasa Melayu"; // don't exist in cultures
        }
        else if (code == "nb")
        {
            result = "Norsk bokmål"; // don't exist in cultures. Normal Norwegian (Norge, spoken in Norway)
        }
        else
        {
            System.Globalization.CultureInfo culture = null;
            try
            {
                culture = new System.Globalization.CultureInfo(code);
            }
            catch{}

            if (culture != null)
                result = culture.TextInfo.ToTitleCase(culture.NativeName);
        }
        return result;
    }

    /// <summary>
    /// Builds the language picker list: the native names of the supported locales in sorted order.
    /// When the device language is supported, its name is kept out of the sort and inserted first,
    /// so a device set to "fr" shows Français and then the other four names alphabetically.
    /// </summary>
    public List<string> LanguagesNamesList()
    {
        string deviceLanguageCode = NativeFeaturesManager.Instance.GetDeviceLanguageCode();

        List<string> result = new List<string>();
        bool bIsSupported = false;
        foreach(string lg in SupportedLocales)
        {
            if (lg == deviceLanguageCode)
            {
                bIsSupported = true;
                continue;
            }

            result.Add(GetLanguageNativeName(lg));
        }
        result.Sort();
        if (bIsSupported)
            result.Insert(0, GetLanguageNativeName(deviceLanguageCode));   // The default language of the system should always appears first.
        return result;
    }

    /// <summary>
    /// Reverses GetLanguageNativeName, but only over SupportedLocales; it returns "--" when no
    /// supported code has that name.
    /// </summary>
    public string GetLanguageCodeFromName(string name)
    {
        foreach(string lg in LocalizationManager.SupportedLocales)
        {
            if(LocalizationManager.Instance.GetLanguageNativeName(lg) == name)
                return lg;
        }
        return "--";
    }

	/// <summary>
	/// ForceInternationnalFont turns this on whatever the current language is.
	/// </summary>
	public bool NeedsInternationnalFont
	{
		get
		{
			return _needsInternationnalFont || ForceInternationnalFont;
		}
	}

    private LocalizationManager()
    {
        const string keyRegexp =
            @"\$[\w]+";
        _regex = new Regex(keyRegexp,
                     RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Created when the class is first used; because the constructor is private, this is the only
    /// instance.
    /// </summary>
    private static LocalizationManager _instance = new LocalizationManager();
    public static LocalizationManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// A saved Locale is returned as it is, even when it is not in SupportedLocales. Without a
    /// saved Locale, the device code is used only if it is supported; otherwise the result is "en".
    /// </summary>
    public string LanguageCodeSuffix
    {
        get
        {
            string localeFromConfig = UserSettings.Instance.CurrentSettings.Locale;
            if (localeFromConfig != null)
                return localeFromConfig ?? "en";
            
            localeFromConfig = NativeFeaturesManager.Instance.GetDeviceLanguageCode();
            if (SupportedLocales.Contains(localeFromConfig))
                return localeFromConfig;
            
            return "en";
        }
    }


    public string LocalizationFileName
    {
        get
        {
            // For example, the code "fr" gives "localization_fr", the name of the TextAsset loaded
            // from Resources.
            string locFilename = string.Format("localization_{0}", LanguageCodeSuffix);
            return locFilename;
        }
    }

    /// <summary>
    /// Uppercases every lowercase letter that starts the string or follows whitespace, punctuation
    /// or a separator, so "hello world-x" becomes "Hello World-X". Null or empty input returns an
    /// empty string.
    /// </summary>
    public static string AutoCaps(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        // True when the previous character ends a word; it starts as true so that the first letter
        // gets capitalized.
        bool lastChar = true;
        for (int i = 0; i < input.Length; i++)
        {
            char ch = input[i];
            if (lastChar && char.IsLower(ch))
            {
                input = input.Substring(0, i) + ch.ToString().ToUpper() + input.Substring(i + 1);
            }

            lastChar = char.IsWhiteSpace(ch) || char.IsPunctuation(ch) || char.IsSeparator(ch);
        }

        return input;
    }

    /// <summary>
    /// Clears all three tables, then saves languageCode as the user's locale before loading,
    /// because LanguageCodeSuffix and LocalizationFileName read that setting. If no resource exists
    /// for the code, the saved locale is reset to "en" and the English file is loaded instead.
    /// </summary>
    public void LoadLocalization(string languageCode)
    {
        _localizer = new Dictionary<string, string>();
        Currencies = new Dictionary<string, string>();
        _substitutions = new Dictionary<string, string>();

        UserSettings.Instance.CurrentSettings.Locale = languageCode;
        UserSettings.Instance.SaveSettings();
        InitLocale(LanguageCodeSuffix);
        TextAsset locFile = Resources.Load<TextAsset>(LocalizationFileName);
        if (locFile == null)
        {
            Debug.LogWarning("Couldn't find localization file for language : " + languageCode);
            UserSettings.Instance.CurrentSettings.Locale = "en";
            UserSettings.Instance.SaveSettings();
            InitLocale(LanguageCodeSuffix);
            locFile = Resources.Load<TextAsset>(LocalizationFileName);
        }
        LoadLocalizationFile(locFile.text, false);
    }

    /// <summary>
    /// Holds the callback for the async load and is cleared after it fires, so it runs only once.
    /// </summary>
    private CallbackInvoker.EventCallback _loadingComplete = null;

    public void LoadLocalization(CallbackInvoker.EventCallback loadingCallback)
    {
        _loadingComplete = loadingCallback;
        // The coroutine runs on CallbackInvoker, because StartCoroutine needs a MonoBehaviour and
        // this class is not one.
        CallbackInvoker.Instance.StartCoroutine(LoadLocContentAsync());        
    }

    /// <summary>
    /// Unlike LoadLocalization(string), this falls back to English without changing the saved
    /// locale setting.
    /// </summary>
    System.Collections.IEnumerator LoadLocContentAsync()
    {
        string locFileName = LocalizationFileName;
        Debug.Log("Loading loc : " + locFileName);
        InitLocale(LanguageCodeSuffix);
        ResourceRequest request = Resources.LoadAsync<TextAsset>(locFileName);
        yield return request;
        if (request == null || request.asset == null)
        {
            Debug.LogWarning("Loc file not found for language suffix : " + LanguageCodeSuffix);
            InitLocale("en");
            request = Resources.LoadAsync<TextAsset>("localization_en");
            yield return request;
        }
        LoadLocalizationFile((request.asset as TextAsset).text);
        Debug.Log("Loading loc complete");
        if (_loadingComplete != null)
        {
            _loadingComplete(null);
            _loadingComplete = null;
        }
    }

    private void InitLocale(string languageCodeSuffix)
    {
		_needsInternationnalFont = languageCodeSuffix == "zh" || languageCodeSuffix == "zh-hans" || languageCodeSuffix == "zh-hant" || languageCodeSuffix == "ja" || languageCodeSuffix == "ko";
    }

    /// <summary>
    /// Splits each line at its first ';' into a key and a value, so values may themselves contain
    /// ';'. For example, "play;Play; now" gives the key play and the value "Play; now". Lines with
    /// no ';', or with ';' as the first character, are skipped. A repeated key keeps its last
    /// value, and existing entries are not cleared here.
    /// </summary>
    public void LoadLocalizationFile(string content, bool loadCurrencies = false)
    {
        _localizationFile = content;
        StringReader reader = new StringReader(_localizationFile);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            int pos = line.IndexOf(';');
            if (pos > 0)
            {
                string key = line.Substring(0, pos);
                string value = line.Substring(pos + 1);
                if (!loadCurrencies)
                {
                    _localizer[key.ToLower()] = value;
                }
                else
                {
                    Currencies[key] = value;
                }
            }
        }
        // Resetting this makes PrettyPrint rebuild its colored names from the newly loaded
        // strings.
        _substitutions = new Dictionary<string, string>();
    }

    /// <summary>
    /// Looks keys up without regard to case. A missing key returns the key itself, so untranslated
    /// text shows up raw; a null key gives an empty string.
    /// </summary>
    private string GetVal(string key)
    {
        if (key == null)
        {
            return string.Empty;
        }
        string val;
        string keyl = key.ToLower();
        if (_localizer.TryGetValue(keyl, out val))
        {
            return val;
        }
        return key;
    }

    /// <summary>
    /// Uses the key_plural entry when one exists; otherwise it appends "s" to the singular, so
    /// "coin" with no "coin_plural" entry gives Localize("coin") + "s".
    /// </summary>
    public string LocalizePlural(string key)
    {
        string val;
        string keyl = key.ToLower();
        string pKey = keyl + "_plural";
        if (_localizer.TryGetValue(pKey, out val))
        {
            return val;
        }
        return Localize(key) + "s";
    }

    /// <summary>
    /// Only amounts above 1 count as plural, so 0 and 1 both use the singular.
    /// </summary>
    public string Localize(string text, long amount)
    {
        return (amount > 1) ? LocalizePlural(text) : Localize(text);
    }

    /// <summary>
    /// Null elements stay null in the result, and a null array gives an empty array.
    /// </summary>
    public string[] Localize(string[] text)
    {
        if (text == null)
        {
            return new string[] { };
        }
        string[] result = new string[text.Length];

        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] != null)
            {
                result[i] = Localize(text[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Looks up the text, then replaces each $key reference with Localize(key), which expands
    /// recursively. A reference followed by {a,b} uses the brace contents, split on ',' or ';', as
    /// string.Format arguments for the referenced string, and the braces are removed. For example,
    /// "Win $reward{5}" with reward = "{0} gems" becomes "Win 5 gems". Last, a literal \n becomes a
    /// newline, and the space before ?, ! or :, as well as &amp;nbsp;, becomes a non-breaking
    /// space.
    /// </summary>
    public string Localize(string text)
    {
        string val = GetVal(text);

        string localized = null;
        MatchCollection matches = _regex.Matches(val);

        localized = val;

        if (matches.Count > 0)
        {
            foreach (Match match in matches)
            {

                string keywordKey = match.Value.Substring(1);
                // Earlier replacements change the text before this match only, so its place in
                // localized is shifted by the change in length.
                int matchIndex = match.Index + localized.Length - val.Length;
                int keywordPos = matchIndex + match.Length;

                // Checks the character right after the $key for an opening brace.
                if (keywordPos < localized.Length && localized[keywordPos] == '{')
                {
                    List<string> keywords = new List<string>();
                    string currentKeyword = string.Empty;

                    // Stops at '}' or at the end of the text, leaving keywordPos on the '}' or
                    // past the end.
                    for(keywordPos++; keywordPos < localized.Length && localized[keywordPos] != '}'; keywordPos++)
                    {
                        if (localized[keywordPos] == ',' || localized[keywordPos] == ';')
                        {
                            keywords.Add(currentKeyword);
                            currentKeyword = string.Empty;
                        }
                        else
                        {
                            currentKeyword += localized[keywordPos];
                        }
                    }

                    // An empty trailing item is dropped, so "{a,}" yields only "a".
                    if (currentKeyword != string.Empty)
                    {
                        keywords.Add(currentKeyword);
                    }

                    // Keywords are now contained in the keywords list

                    string currentLocalized = localized.Substring(0, matchIndex + match.Length);
                    // Rebuilds the text without the {...} block: everything up to the end of the
                    // $key, followed by whatever comes after '}'.
                    if (keywordPos + 1 < localized.Length)
                    {
                        currentLocalized += localized.Substring(keywordPos + 1);
                    }

                    // A count of 1 replaces the first $key still in the text, which is expected to
                    // be this match because earlier matches are already replaced.
                    localized = _regex.Replace(currentLocalized, string.Format(Localize(keywordKey), keywords.ToArray()), 1);
                }
                else
                {
                    localized = _regex.Replace(localized, Localize(match.Value.Substring(1)), 1);
                }
            }
        }
		return localized.Replace("\\n", "\n").Replace(" ?", "\xa0?").Replace(" !", "\xa0!").Replace(" :", "\xa0:").
            Replace("&nbsp;","\xa0");
    }

    /// <summary>
    /// Localizes both the key and each argument before formatting, so {0} receives the translation
    /// of the first argument.
    /// </summary>
    public string Format(string key, params string[] args)
    {
        return string.Format(Localize(key), (object[])Localize(args));
    }

    /// <summary>
    /// Maps the translated element names to hex colors; AddEntry also adds a form with the first
    /// letter capitalized.
    /// </summary>
    private void buildSubstitutions()
    {
        _substitutions = new Dictionary<string, string>();
        AddEntry(Instance.Localize("element_wood"), "00FF00");
        AddEntry(Instance.Localize("element_fire"), "FF0000");
        AddEntry(Instance.Localize("element_water"), "00CDE8");
        AddEntry(Instance.Localize("element_shadow"), "FF00FF");
        AddEntry(Instance.Localize("element_light"), "FFFF00");
    }

    // this method adds both lower and upper case entry
    private void AddEntry(string str, string color)
    {
        _substitutions[str] = color;
        str = capitalize(str);
        _substitutions[str] = color;
    }

    /// <summary>
    /// Wraps each whole-word occurrence of an element name in a rich-text color tag, building the
    /// table on first use. Each color channel is multiplied by mulColor, shifted by addcolor and
    /// clamped to the range 0 to 1, so mulColor 0.5 halves every channel.
    /// </summary>
    public string PrettyPrint(string text, float mulColor = 1.0f, float addcolor = 0.0f)
    {
        if (_substitutions == null || _substitutions.Count == 0)
        {
            buildSubstitutions();
        }

        string REPLACEMENT_HOLDER = "<color=#{0}>{1}</color>";

        foreach (KeyValuePair<string, string> sub in _substitutions)
        {
            if (text.Contains(sub.Key))
            {
                string newColor = sub.Value;
                
                if (mulColor != 1.0f || addcolor != 0.0f)
                {
                    Color c = HypercubeUtils.ParseColor(newColor);
                    c.r = Mathf.Clamp01(c.r * mulColor + addcolor);
                    c.g = Mathf.Clamp01(c.g * mulColor + addcolor);
                    c.b = Mathf.Clamp01(c.b * mulColor + addcolor);
                    newColor = HypercubeUtils.RGBToHex(c);
                }
                text = ReplaceFullWords(text, sub.Key, string.Format(REPLACEMENT_HOLDER, newColor, sub.Key));
            }
        }
        return text;
    }

    /// <summary>
    /// Replaces only matches bounded by string ends or by characters that are not letters or
    /// digits, so it matches "Fire" in "Fire!" but not in "Firewall". After each replacement the
    /// search resumes past the inserted text, so a replacement that contains the search term is not
    /// matched again.
    /// </summary>
    private string ReplaceFullWords(string text, string search, string replaceBy)
    {
        for (int pos = text.IndexOf(search, 0); pos >= 0; pos = text.IndexOf(search, pos))
        {
            bool startOfWord = (pos == 0) || (!Char.IsLetterOrDigit(text[pos - 1]));

            int endOfWordPos = pos + search.Length;
            bool endOfWord = (endOfWordPos >= text.Length) || (!Char.IsLetterOrDigit(text[endOfWordPos]));

            if (startOfWord && endOfWord)
            {
                text = text.Substring(0, pos) + replaceBy + text.Substring(endOfWordPos);
                pos += replaceBy.Length;
            }
            else
            {
                pos = endOfWordPos;
            }
        }
        return text;
    }

    /// <summary>
    /// Uppercases the first character only when it is a letter and the string has at least two
    /// characters; in all other cases str is returned unchanged.
    /// </summary>
    private string capitalize(string str)
    {
        if (str != null && str.Length > 1 && Char.IsLetter(str[0]))
        {
            string toseek = str.Remove(1);
            toseek = toseek.ToUpper();
            return toseek + str.Substring(1);
        }
        return str;
    }

    /// <summary>
    /// Shows the two largest units: days with hours, hours with minutes, minutes with seconds, or
    /// seconds alone. A smaller unit that is zero is left empty. shortTime selects abbreviated unit
    /// keys, and lowPrecision drops the seconds when minutes are shown. Each unit string is a
    /// format string that takes the count; Trim removes spaces left at the ends by empty parts.
    /// </summary>
    public string LocalizeTime(TimeSpan span, bool shortTime = false, bool lowPrecision = false)
    {

        // Days are whole days; hours, minutes and seconds are the remainders, so a span of 27
        // hours gives 1 day and 3 hours.
        int days = Mathf.FloorToInt((float)span.TotalDays);
        // The long form uses the plural key when the count is above 1. Abbreviated keys stay
        // untranslated here and are localized when they are formatted below.
        string localizedDays = shortTime ? "short_time_day" : Localize((days > 1) ? "long_time_days" : "long_time_day");

        int hours = span.Hours;
        string localizedHours = shortTime ? "short_time_hour" : Localize((hours > 1) ? "long_time_hours" : "long_time_hour");

        int minutes = span.Minutes;
        string localizedMinutes = shortTime ? "short_time_min" : Localize((minutes > 1) ? "long_time_mins" : "long_time_min");

        int seconds = span.Seconds;
        string localizedSeconds = shortTime ? "short_time_sec" : Localize((seconds > 1) ? "long_time_secs" : "long_time_sec");

        string formattedTime;

        // ex : 42d 11h
        if (days > 0)
        {
            formattedTime = string.Format(Localize("time_dh"),
               (days > 0 ? string.Format(Localize(localizedDays), days) : string.Empty),
               (hours > 0 ? string.Format(Localize(localizedHours), hours) : string.Empty)
               );
        }
        else if (hours > 0) // ex : 11h 42m
        {
            formattedTime = string.Format(Localize("time_hm"),
               (hours > 0 ? string.Format(Localize(localizedHours), hours) : string.Empty),
               (minutes > 0 ? string.Format(Localize(localizedMinutes), minutes) : string.Empty)
               );
        }
        else if (minutes > 0) // ex : 42m 07s
        {
            formattedTime = string.Format(Localize("time_ms"),
               (minutes > 0 || lowPrecision ? string.Format(Localize(localizedMinutes), minutes) : string.Empty),
               (!lowPrecision && (seconds > 0 || minutes == 0) ? string.Format(Localize(localizedSeconds), seconds) : string.Empty)
               );
        }
        else // remaining seconds only <  1 min
        {
            // Reached for spans under one minute; a zero span still shows 0 seconds.
            formattedTime = string.Format(Localize("time_ms"),
               (seconds >= 0 ? string.Format(Localize(localizedSeconds), seconds) : string.Empty), string.Empty);
        }
        return formattedTime.Trim();
    }
}
#endregion
