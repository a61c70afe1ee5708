/*
 * Drives the end-of-game popup directly, without the scene, and checks what it saves under the
 * game's prefix through PZ_DatasController. MakePopup calls Host.Reset first, so each test starts
 * from empty saved data. It then wires an inactive home controller and a popup through their
 * private fields, both with the same prefix. A win records the last level played, appends it to
 * the won list, advances keyLevel only past the highest level won and never beyond 63, and keeps
 * the best score and stars. A loss records only the last level.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndGamePopupTests
{
    const string Prefix = "SplashEscape";

    static PZ_EndGamePopupController MakePopup()
    {
        Host.Reset();
        GameObject holder = new GameObject("Holder");
        // The holder stays inactive, so the home controller added to it does not wake up while its
        // fields are being set.
        holder.SetActive(false);
        PZ_HomeController home = holder.AddComponent<PZ_HomeController>();
        SceneBuilder.Set(home, "gamePathPrefix", Prefix);

        GameObject go = new GameObject("EndPopup", typeof(RectTransform));
        go.SetActive(false);
        PZ_EndGamePopupController popup = go.AddComponent<PZ_EndGamePopupController>();
        SceneBuilder.Set(popup, "_gamePathPrefix", Prefix);
        SceneBuilder.Set(popup, "_homeController", home);
        SceneBuilder.Set(popup, "_title", go.AddComponent<Text>());
        SceneBuilder.Set(popup, "_score", go.AddComponent<Text>());
        SceneBuilder.Set(popup, "_stars", new Image[0]);
        return popup;
    }

    [Fact]
    public void WinSavesLevelNextLevelBestScoreAndStarsKeepingTheHighest()
    {
        PZ_EndGamePopupController popup = MakePopup();

        popup.DisplayWithDatas(true, 5, 0, 0, 2, 3000);
        // A weaker second win on level 5 must not lower the 3000 score or the 2 stars saved by the
        // first win.
        popup.DisplayWithDatas(true, 5, 0, 0, 1, 1000);

        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(5, PZ_DatasController.RetrieveIntValue(Prefix, "lastLevelPlayed"));
        Assert.Equal("#5", PZ_DatasController.RetrieveStringValue(Prefix, "keyLevelsWon"));
        Assert.Equal(6, PZ_DatasController.RetrieveIntValue(Prefix, "keyLevel", 1));
        Assert.Equal(3000, PZ_DatasController.RetrieveIntValue(Prefix, "keyBestScoreLevel5"));
        Assert.Equal(2, PZ_DatasController.RetrieveIntValue(Prefix, "keyStarsLevel5"));

        // Winning level 2 after level 5 leaves keyLevel at 6, and the won list appends #2 in the
        // order the levels were played.
        popup.DisplayWithDatas(true, 2, 0, 0, 3, 500);
        Assert.Equal(6, PZ_DatasController.RetrieveIntValue(Prefix, "keyLevel", 1));
        Assert.Equal("#5#2", PZ_DatasController.RetrieveStringValue(Prefix, "keyLevelsWon"));
    }

    [Fact]
    public void LossSavesOnlyTheLastLevelPlayed()
    {
        PZ_EndGamePopupController popup = MakePopup();

        popup.DisplayWithDatas(false, 4, 0, 0, 0, 0);

        Assert.Equal(4, PZ_DatasController.RetrieveIntValue(Prefix, "lastLevelPlayed"));
        Assert.Equal("", PZ_DatasController.RetrieveStringValue(Prefix, "keyLevelsWon"));
        Assert.Equal(1, PZ_DatasController.RetrieveIntValue(Prefix, "keyLevel", 1));
        Assert.Equal(0, PZ_DatasController.RetrieveIntValue(Prefix, "keyStarsLevel4"));
    }

    [Fact]
    public void KeyLevelNeverPassesTheLastLevel()
    {
        PZ_EndGamePopupController popup = MakePopup();

        popup.DisplayWithDatas(true, 63, 0, 0, 3, 9000);

        Assert.Equal(63, PZ_DatasController.RetrieveIntValue(Prefix, "keyLevel", 1));
    }
}
