/*
 * Gives one localization component through the lazily created Instance and answers text lookups by
 * key from a shared dictionary. When no text is found, it returns the key wrapped in markers.
 */
using System.Collections.Generic;

using UnityEngine;

public class PZ_LocalizationController : MonoBehaviour
{
    private static Dictionary<string, string> _gameTexts;

    private static PZ_LocalizationController _instance;
    
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;
  
    public static PZ_LocalizationController Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            // On first use it reuses a scene instance if one exists, returns it as is when several
            // exist, and otherwise builds a persistent GameObject that carries the component.
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (PZ_LocalizationController)FindObjectOfType(typeof(PZ_LocalizationController));

                    if (FindObjectsOfType(typeof(PZ_LocalizationController)).Length > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<PZ_LocalizationController>();
                        singleton.name = "(singleton) " + typeof(PZ_LocalizationController);

                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }

    void Awake()
    {
       
    }

    public void OnDestroy()
    {
        
    }

    public static string GetText(string key)
    {
        return Instance.GetTextByKey(key);
    }

    public static string GetTextWithValues(string key, params object[] values)
    {
        // A missing key yields a marker with no placeholders, so the values are dropped; a text
        // with more placeholders than values makes string.Format throw a FormatException.
        return string.Format(Instance.GetTextByKey(key), values);
    }

    public string GetTextByKey(string key)
    {
        if (_gameTexts != null && _gameTexts.ContainsKey(key))
            return _gameTexts[key];

        // E.g. key menu.play with no entry returns #menu.play#, which makes missing texts visible
        // on screen.
        return "#" + key + "#";
    }
}
