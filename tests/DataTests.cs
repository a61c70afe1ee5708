/*
 * Loads every key of the English localization file, then for each other language switches the
 * saved lang pref and resynchronizes, checking that each key resolves to a real translation.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void EveryLanguageLoadsEveryKeyTranslated()
    {
        Host.Reset();
        string[] keys = JObject.Parse(Resources.Load<TextAsset>("localization/English").text).Properties().Select(p => p.Name).ToArray();
        PlayerPrefs.SetString("lang", "English");
        Quavebex.Localization.Synchronize();
        string[] english = keys.Select(Quavebex.Localization.GetText).ToArray();

        foreach (string lang in new[] { "French", "Spanish", "Polish", "Egyptian" })
        {
            PlayerPrefs.SetString("lang", lang);
            Quavebex.Localization.Synchronize();
            string[] texts = keys.Select(Quavebex.Localization.GetText).ToArray();
            Assert.DoesNotContain(texts, t => t.StartsWith("#"));
            // Texts are compared by index with the English array; three or more identical entries
            // fail the test, and the message names the language.
            Assert.True(texts.Where((t, i) => t == english[i]).Count() <= 2, lang + " repeats English");
        }
    }
}
