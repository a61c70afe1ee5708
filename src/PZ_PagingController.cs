/*
 * Builds a centred row of page dots from a prefab and lights one of them. InitializeWithDatas
 * destroys the old dots, lays out new ones side by side in anchor space and selects the default
 * page. SelectScreen then moves the lit sprite from the current dot to the requested one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PZ_PagingController : MonoBehaviour
{
    [Header("Prefab")]
    [SerializeField] private GameObject pagingPrefab = null;

    private Image[] _images;
    private int _currentScreen;

    void Start()
    {
    }

    public void InitializeWithDatas(int numScreens, int defaultScreen = 0)
    {
        DestroyPaging();

        // -1 means no dot is lit yet, so the first SelectScreen neither returns early nor turns
        // off a stale dot.
        _currentScreen = -1;
        _images = new Image[numScreens];
        RectTransform rectTransform = null;
        GameObject pagingCopy;

        float width = -1.0f;
        float x = -1.0f;

        for (int i = 0; i < numScreens; i++)
        {
            pagingCopy = GameObject.Instantiate<GameObject>(this.pagingPrefab);
            pagingCopy.transform.SetParent(this.gameObject.transform);
            pagingCopy.transform.localPosition = Vector3.zero;
            pagingCopy.transform.localScale = Vector3.one;
            _images[i] = pagingCopy.GetComponent<Image>();

            rectTransform = pagingCopy.GetComponent<RectTransform>();
            if (x < 0)
            {
                width = rectTransform.anchorMax.x - rectTransform.anchorMin.x;
                // The first dot's anchor span sets the dot width, and the row starts left of
                // centre by half its total width: width 0.1 and 5 screens give x = 0.25, so the
                // dots span 0.25 to 0.75.
                x = 0.5f - width / 2 * numScreens;
            }

            rectTransform.anchorMin = new Vector2(x, 0.0f);
            rectTransform.anchorMax = new Vector2(x + width, 1.0f);
            rectTransform.offsetMin = rectTransform.offsetMax = Vector2.zero;
            x += width;
        }

        this.SelectScreen(defaultScreen);
        // A single page, or none, hides the whole row.
        this.gameObject.SetActive(numScreens > 1);
    }

    private void DestroyPaging()
    {
        if (_images != null)
        {
            for (int i = 0; i < _images.Length; i++)
            {
                GameObject.Destroy(_images[i].gameObject);
            }

            _images = null;
        }
    }

    public void SelectScreen(int screenId)
    {
        if (_currentScreen == screenId)
        {
            return;
        }

        // Out-of-range ids are ignored and leave the current dot lit.
        if (screenId >= 0 && screenId < _images.Length)
        {
            if (_currentScreen >= 0)
            {
                _images[_currentScreen].sprite = Resources.Load<Sprite>("Games/QuavebexGames/ui/ui-navigation-off");
            }

            _currentScreen = screenId;
            _images[_currentScreen].sprite = Resources.Load<Sprite>("Games/QuavebexGames/ui/ui-navigation-on");
        }
    }
}
