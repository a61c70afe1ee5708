/*
 * Chooses the game language, loads its JSON text table from Resources and answers text lookups by
 * key. Synchronize settles the language from the stored lang value or the system language, and
 * maps Arabic and a stored GeoCode to an Egyptian table. It then sets LangCode and isArabic, fills
 * the key/value table from the file's top-level entries, and raises OnChangeLang so listeners
 * redraw. Lookups return a marked key when a text is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace Quavebex
{
    public class Localization : MonoBehaviour
    {
        public static string LangCode;
        public static bool isArabic;

        /// <summary>
        /// Null before the first Synchronize and briefly during one; lookups then return the marked
        /// key.
        /// </summary>
        private static Dictionary<string, string> _gameTexts;

        /// <summary>
        /// Languages that can be taken from the system setting; any other system language starts as
        /// English.
        /// </summary>
        public static readonly SystemLanguage[] LANGUAGES = {
            SystemLanguage.English,
            SystemLanguage.French,
            SystemLanguage.Spanish,
            SystemLanguage.Polish,
            SystemLanguage.Arabic
        };


        private enum ArabicLanguage
        {
            Egyptian,
            Moroccan
        }

        public delegate void ChangeLangAction();

        public static event ChangeLangAction OnChangeLang;

        public delegate void GetTextAction();

        public static event GetTextAction OnTranslateOver;

        void Awake()
        {
            Synchronize(false);
        }

        public static void Synchronize(bool start = false)
        {
            if (_gameTexts != null)
            {
                _gameTexts.Clear();
                _gameTexts = null;
            }

            // Example: with no stored lang and a German system, German is not listed, so English
            // is stored and LangCode becomes "en".
            string lang = PlayerPrefs.GetString("lang", "");

            if (lang == "")
            {
                var sysLang = Application.systemLanguage;
                Debug.LogWarning("Language Sys = " + sysLang);
                if (Array.IndexOf(LANGUAGES, sysLang) == -1)
                {
                    lang = LANGUAGES[0].ToString();
                }
                else
                {
                    lang = sysLang.ToString();
                }
                PlayerPrefs.SetString("lang", lang);
            }

            // & evaluates both sides but gives the same result as && here; the forced Egyptian
            // choice applies only when start is true, which Awake does not pass.
            if (PlayerPrefs.GetString("GeoCode", "") == "EG" & start)
            {
                lang = ArabicLanguage.Egyptian.ToString();
                PlayerPrefs.SetString("lang", lang);
            }

            // A stored Arabic is resolved for this load only, to Egyptian when GeoCode is EG and
            // to English otherwise; the stored lang stays Arabic.
            if (lang == "Arabic")
            {
                if (PlayerPrefs.GetString("GeoCode", "") == "EG")
                {
                    lang = ArabicLanguage.Egyptian.ToString();
                }
                else
                {
                    lang = "English";
                }
            }

            if (lang == ArabicLanguage.Egyptian.ToString())
            {
                isArabic = true;
            }
            else
            {
                isArabic = false;
            }

            // Any name not matched below gets "en".
            switch (lang)
            {
                case "English":
                    LangCode = "en";
                    break;
                case "French":
                    LangCode = "fr";
                    break;
                case "Spanish":
                    LangCode = "es";
                    break;
                case "Portuguese":
                    LangCode = "pt";
                    break;
                case "Polish":
                    LangCode = "pl";
                    break;
                case "Italian":
                    LangCode = "it";
                    break;
                case "German":
                    LangCode = "de";
                    break;
                case "Russian":
                    LangCode = "ru";
                    break;
                case "Chinese":
                    LangCode = "zh";
                    break;
                case "Japanese":
                    LangCode = "ja";
                    break;
                case "Korean":
                    LangCode = "ko";
                    break;
                case "Egyptian":
                    LangCode = "eg";
                    break;
                default:
                    LangCode = "en";
                    break;
            }
            Debug.LogWarning("Synchronize Lang : " + lang + " (" + LangCode + ")");

            // The file is named after the language, e.g. localization/French.
            var jsonTextAsset = Resources.Load<TextAsset>("localization/" + lang);

            JSONNode json = JSON.Parse(jsonTextAsset.text);

            _gameTexts = new Dictionary<string, string>(json.Count);

            // Each top-level JSON value is stored in its SimpleJSON string form.
            foreach (var element in json.AsObject)
            {
                _gameTexts.Add(element.Key, element.Value);
            }

            if (OnChangeLang != null)
                OnChangeLang();
        }

        public static string GetText(string key)
        {
            return GetTextByKey(key);
        }

        public static string GetTextWithValues(string key, params System.Object[] values)
        {
            // Placeholders such as {0} in the looked-up text are filled from values.
            return string.Format(GetTextByKey(key), values);
        }

        public static string GetTextByKey(string key)
        {
            if (_gameTexts != null && _gameTexts.ContainsKey(key))
                return _gameTexts[key];
            // A missing key comes back wrapped, e.g. "#games.ui.music#", so gaps show on screen.
            return "#" + key + "#";
        }

    }

}
