/*
 * Keeps a UI Text showing the localized text for its key, refreshing it on enable and whenever
 * Localization raises OnChangeLang.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quavebex
{
    public class Translate : MonoBehaviour
    {
        [SerializeField]
        private string key;
        private bool updated;
        private bool isNull;

        void Awake()
        {
            UpdateText();
            Localization.OnChangeLang += UpdateText;
            updated = true;
        }

        void OnEnable()
        {
            isNull = false;
            // Skips the OnEnable right after Awake, which already updated and subscribed; removing
            // before adding keeps a single handler.
            if (updated)
            {
                updated = false;
                return;
            }
            UpdateText();
            Localization.OnChangeLang -= UpdateText;
            Localization.OnChangeLang += UpdateText;
        }

        void OnDestroy()
        {
            Localization.OnChangeLang -= UpdateText;
            isNull = true;
        }

        void UpdateText()
        {
            // isNull stops updates after destruction.
            if (isNull) return;
            var txt = GetComponent<Text>();
            if (txt != null)
            {
                txt.text = Localization.GetText(key);
            }
        }
    }
}
