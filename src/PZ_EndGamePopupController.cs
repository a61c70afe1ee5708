/*
 * End of level popup. DisplayWithDatas shows the result and saves it: the last level played always,
 * and on a win the level won, the next level, the best score and the stars. Replay restarts the
 * level; Home goes back to the home screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PZ_EndGamePopupController : MonoBehaviour
{
    [Header("Game informations")]
    [SerializeField] private string _gamePathPrefix;

    [Header("Controllers")]
    [SerializeField] private PZ_GameController _gameController;
    [SerializeField] private PZ_HomeController _homeController;

    [Header("Texts")]
    [SerializeField] private Text _title;
    [SerializeField] private Text _score;

    [Header("Stars")]
    [SerializeField] private Image[] _stars;

    private int _level;

    public void DisplayWithDatas(bool win, int level, int bubz, int zeep, int numStars, int score)
    {
        // Kept so that ClickReplay restarts this same level after the popup has been hidden.
        _level = level;
        gameObject.SetActive(true);

        _title.text = Quavebex.Localization.GetText(win ? "popups.endGame.win" : "popups.endGame.lose").ToUpper();
        _score.text = score.ToString("n0");
        // With three star images and numStars = 2, indices 0 and 1 are shown and index 2 is
        // hidden; a numStars above the array length shows every image, and 0 or less hides all of
        // them.
        for (int i = 0; i < _stars.Length; i++)
        {
            _stars[i].enabled = i < numStars;
        }

        PZ_DatasController.SaveIntValue(_gamePathPrefix, "lastLevelPlayed", level);
        if (win)
        {
            if (!_homeController.IsLevelWin(level))
                PZ_DatasController.SaveStringValue(_gamePathPrefix, "keyLevelsWon", PZ_DatasController.RetrieveStringValue(_gamePathPrefix, "keyLevelsWon") + "#" + level);

            // The unlocked level is capped at the last index of PZ_PlayFabController.starsBubz:
            // with 10 entries, winning level 9 gives Min(10, 9) = 9. It is only ever raised above
            // the stored value, which defaults to 1, so winning an earlier level again leaves it
            // as it is.
            int nextLevel = Mathf.Min(level + 1, PZ_PlayFabController.starsBubz.Count - 1);
            if (nextLevel > PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyLevel", 1))
                PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyLevel", nextLevel);

            // Best score and stars are written only when strictly greater than the stored value,
            // which defaults to 0, so a score or star count of 0 is never saved.
            if (score > PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyBestScoreLevel" + level))
                PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyBestScoreLevel" + level, score);

            if (numStars > PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyStarsLevel" + level))
                PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyStarsLevel" + level, numStars);
        }

        if (bubz > 0)
            _gameController.LaunchBubzParticleHUD(transform.localPosition, bubz);
        if (zeep > 0)
            _gameController.LaunchZeepParticleHUD(transform.localPosition, zeep);
    }

    public void ClickReplay()
    {
        gameObject.SetActive(false);

        int bestScore = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyBestScoreLevel" + _level);
        // The int overload of Random.Range excludes its max, so the + 1 lets the max bubz be
        // drawn: a min of 2 and a max of 5 give a value from 2 to 5.
        int gameBubz = Random.Range(PZ_PlayFabController.GetMinInGameBubz(_level), PZ_PlayFabController.GetMaxInGameBubz(_level) + 1);
        _gameController.RestartGame(_level, PZ_PlayFabController.GetStarsZeep(_level), gameBubz, PZ_PlayFabController.GetStarsBubz(_level), bestScore);
    }

    public void ClickHome()
    {
        gameObject.SetActive(false);

        _gameController.DestroyGame();
        _homeController.gameObject.SetActive(true);
    }
}
