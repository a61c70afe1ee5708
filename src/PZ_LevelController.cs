/*
 * Sets up one level button. InitializeWithDatas fills in the number, the best score or a localized
 * locked word, the stars, the background material and whether the button can be clicked.
 * UpdateTotalStars can then turn a locked label into a star count. LevelClicked passes the level
 * to the PZ_HomeController found among the parents, guarded by the static isClicked flag that all
 * buttons share.
 */
using UnityEngine;
using UnityEngine.UI;

public class PZ_LevelController : MonoBehaviour
{
    /// <summary>
    /// Shared by every button; any button being enabled or disabled clears it, which lets clicks
    /// through again.
    /// </summary>
    public static bool isClicked = false;


    [Header("Labels")]
    [SerializeField] private Text levelLabel = null;
    [SerializeField] private Text bestScoreLabel = null;
    

    [Header("Lock")]
    [SerializeField] private Image lockImage = null;

    [Header("Stars")]
    [SerializeField] private Image[] stars = null;

    [Header("Images")]
    [SerializeField] private Image background = null;

    [Header("Materials")]
    [SerializeField] private Material hueMaterial = null;

    private int _level;
    private int _bestScore;
    private bool _isUnlocked;

    public int Level { get { return _level; } }


    void Awake()
    {
        Quavebex.Localization.OnChangeLang += UpdateTexts;
    }

    void OnEnable()
    {
        isClicked = false;
    }

    void OnDisable()
    {
        isClicked = false;
    }

    void OnDestroy()
    {
        Quavebex.Localization.OnChangeLang -= UpdateTexts;
    }

    public void InitializeWithDatas(int level, bool isUnlocked, int bestScore, int numStars, Color32 textColor)
    {
        _level = level;
        _isUnlocked = isUnlocked;
        _bestScore = bestScore;

        // d2 pads to two digits, so level 3 shows as 03.
        this.levelLabel.text = _level.ToString("d2");
        this.levelLabel.enabled = _isUnlocked;

        // n0 adds group separators and no decimals, e.g. 12345 shows as 12,345 under an English
        // culture.
        this.bestScoreLabel.text = _isUnlocked ? bestScore.ToString("n0") : Quavebex.Localization.GetText("games.ui.locked").ToUpper();
        this.bestScoreLabel.color = _isUnlocked ? textColor : new Color32(75, 75, 75, 255);
        this.bestScoreLabel.alignment = TextAnchor.MiddleCenter;

        this.background.material = _isUnlocked ? this.hueMaterial : Resources.Load<Material>("Games/QuavebexGames/Materials/HueGrey");

        this.lockImage.enabled = !_isUnlocked;

        // With numStars 2, stars 0 and 1 show and the rest hide; a numStars past the array length
        // shows them all.
        for (int i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].enabled = i < numStars;
        }

        // Needs a Button on the same object; locked buttons cannot be pressed.
        this.gameObject.GetComponent<Button>().interactable = _isUnlocked;
    }

    public void UpdateDatas(int level, bool isUnlocked, int bestScore, int numStars, Color32 textColor)
    {
        InitializeWithDatas(level, isUnlocked, bestScore, numStars, textColor);
    }

    /// <summary>
    /// Only locked buttons change, e.g. 12 and 30 show as 12/30, right-aligned; InitializeWithDatas
    /// resets the alignment to centre, so call this after it.
    /// </summary>
    public void UpdateTotalStars(int numStars, int numTotalStars)
    {
        if (!_isUnlocked)
        {
            this.bestScoreLabel.text = numStars.ToString() + "/" + numTotalStars.ToString();
            this.bestScoreLabel.alignment = TextAnchor.MiddleRight;
        }
    }

    public void SetHue(Material hueMaterial)
    {
        // GetComponentInChildren searches this object first, so if the Image it finds is the
        // background, the next line sets that Image's final material.
        this.GetComponentInChildren<Image>().material = hueMaterial;
        this.background.material = _isUnlocked ? hueMaterial : Resources.Load<Material>("Games/QuavebexGames/Materials/HueGrey");
    }

    public void LevelClicked()
    {
        if (_isUnlocked)
        {
            PZ_HomeController homeController = this.GetComponentInParent<PZ_HomeController>();
            // The first click through the shared guard wins; later clicks on any button are
            // ignored until isClicked is cleared.
            if (homeController != null && !isClicked)
            {
                PZ_LevelController.isClicked = true;
                homeController.StartLevel(_level);
            }
        }
    }

    private void UpdateTexts()
    {
        // Unlocked buttons show a number and UpdateTotalStars right-aligns a star count, so only
        // locked ones with the centred locked word rewrite their text on a language change.
        if(!_isUnlocked && this.bestScoreLabel.alignment == TextAnchor.MiddleCenter)
            this.bestScoreLabel.text = _isUnlocked ? _bestScore.ToString("n0") : Quavebex.Localization.GetText("games.ui.locked").ToUpper();
    }
}
