// The home screen's jobs (launch, tutorial, worlds, levels, starting a level, sound toggles,
// settings, language, reset) played through the scene and the typed commands, as the program does,
// and the rules they rest on.
using System;
using System.Globalization;
using System.Reflection;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    const string P = "SplashEscape";
    /// <summary>
    /// In Show paths, the (Clone) children carry an index from 1, e.g. W + "[2]" is the second
    /// world panel.
    /// </summary>
    const string W = "Canvas/Home/Worlds/Container/World(Clone)";
    const string L = "Canvas/Home/Levels/Container/Level(Clone)";
    const string Elite = "Canvas/Home/Levels/Container/LevelElite(Clone)";
    const string Page = "Canvas/Home/Tutorial/Container/Page(Clone)";
    const string Dot = "Canvas/Home/Paging/Dot(Clone)";
    const string Settings = "Canvas/Popups/Settings/";
    const string Confirm = "Canvas/Popups/Confirm/";

    // A launch: the scene unloaded and prefs cleared, the situation seeded, then the scene started.
    static void Launch(Action seed = null)
    {
        Host.Reset();
        // English goes in after the reset and before the seed, which may still change it.
        PlayerPrefs.SetString("lang", "English");
        seed?.Invoke();
        SceneBuilder.Launch();
    }

    // A player who has seen the tutorial and won a level.
    static void Returning(Action seed = null)
    {
        Launch(() =>
        {
            // keyDisplayTutorial 0 skips the tutorial, and keyLevel 2 puts the player past level
            // 1.
            Save("keyDisplayTutorial", 0);
            Save("keyLevel", 2);
            // The caller's seed runs last, so it can override these two values.
            seed?.Invoke();
        });
    }

    /// <summary>
    /// Both use the game prefix. Saved returns byDefault for a key never saved, e.g.
    /// Saved("keyWorld", 1).
    /// </summary>
    static void Save(string key, int value) => PZ_DatasController.SaveIntValue(P, key, value);
    static int Saved(string key, int byDefault = 0) => PZ_DatasController.RetrieveIntValue(P, key, byDefault);

    /// <summary>
    /// Saves the same star count for every level from first to last inclusive.
    /// </summary>
    static void Stars(int first, int last, int stars)
    {
        for (int l = first; l <= last; l++) Save("keyStarsLevel" + l, stars);
    }

    /// <summary>
    /// Won levels are kept in one string of #-prefixed numbers, e.g. "#1#2".
    /// </summary>
    static void Won(string levels) => PZ_DatasController.SaveStringValue(P, "keyLevelsWon", levels);

    static string Run(string command) => Commands.Run(command);
    /// <summary>
    /// Builds a text line the way Show prints it: the path, a colon, then the quoted text.
    /// </summary>
    static string Line(string path, string text) => path + ": \"" + text + "\"";
    static bool Shows(string line) => Commands.Show().Contains(line);
    /// <summary>
    /// A prefix match, used to tell whether an object or any of its children is shown at all.
    /// </summary>
    static bool ShowsAny(string start) => Commands.Show().Exists(l => l.StartsWith(start));
    static T Find<T>(string path) where T : Component => Commands.Find<T>(path, 1);

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void LaunchPlaysTheMusicAndShowsTheWorldsToAReturningPlayer()
    {
        // Music plays from launch, and with the tutorial already seen the worlds grid shows and no
        // tutorial page does.
        Returning();

        Assert.True(Shows("Systems/Music (audio: music_game playing)"));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Title", "WORLD 01")));
        Assert.True(Shows(Line("Canvas/Home/ButtonTutorial/Label", "Tutorial")));
        Assert.False(ShowsAny(Page));
    }

    [Fact]
    public void TutorialShowsLocalizedPagesWithTheirLabelsPagesWithRightAndLevelsGoesToTheWorlds()
    {
        // The labels' anchors are read the same on a machine that writes decimals with a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            // Only the launch runs under fr-FR, and the culture is restored even if the launch
            // throws.
            Launch();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.True(Shows(Page + "[1]/Image [tuto-01]"));
        Assert.True(Shows(Line(Page + "[1]/Description", "TAP THE SCREEN TO MAKE THE BUBBLE RISE.")));
        Assert.True(Shows(Line(Page + "[1]/Image/Label1", "TAP!")));
        // Page 1 has a single label; page 2's second label reads PILLAR and is anchored at 0.55,
        // 0.35.
        Assert.False(ShowsAny(Page + "[1]/Image/Label2"));
        Assert.True(Shows(Line(Page + "[2]/Image/Label2", "PILLAR")));
        Assert.Equal(new Vector2(0.55f, 0.35f), Find<RectTransform>(Page + "[2]/Image/Label2").anchorMin);
        Assert.True(Shows(Page + "[3]/Image [tuto-03]"));
        Assert.True(Shows(Dot + "[1] [ui-navigation-on]"));

        // Change lines starting with + list what the click altered: paging right turns dot 1 off
        // and dot 2 on.
        string changes = Run("click ButtonRight");
        Assert.Contains("+ " + Dot + "[1] [ui-navigation-off]", changes);
        Assert.Contains("+ " + Dot + "[2] [ui-navigation-on]", changes);

        // Levels leaves the tutorial for the worlds grid.
        Run("click ButtonLevels");
        Assert.False(ShowsAny(Page));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Title", "WORLD 01")));
    }

    [Fact]
    public void WorldsShowProgressLockedWorldsAnswerClicksAndReachedWorldsUnlockOrComplete()
    {
        Returning(() =>
        {
            // World 1's 21 levels at 3 stars each make 63 stars, and the best scores add up to 300
            // + 450 = 750.
            Stars(1, 21, 3);
            Save("keyBestScoreLevel1", 300);
            Save("keyBestScoreLevel2", 450);
        });

        Assert.True(Shows(Line(W + "[1]/PanelWorld/Title", "WORLD 01")));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Score", "750")));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Stars", "63/63")));
        // World 2 shows 0/63 for its own stars. Each lock panel compares the 63 total with that
        // world's threshold: 30 for world 2 and 90 for world 3.
        Assert.True(Shows(Line(W + "[2]/PanelWorld/Stars", "0/63")));
        Assert.True(Shows(Line(W + "[3]/PanelLock/Label", "UNLOCK")));
        Assert.True(Shows(Line(W + "[3]/PanelLock/Stars", "63/90")));
        // All 63 stars: the completed clip plays and is remembered.
        Assert.Equal("unlocked", Find<GAFMovieClip>(W + "[1]/AnimCompleted").currentSequence.name);
        Assert.Equal(1, Saved("keyIsWorldCompleted1"));
        Assert.Null(Find<GAFMovieClip>(W + "[2]/AnimCompleted"));

        // 63 stars reach world 2's 30: it opens, with its sound, and is saved.
        Assert.True(Shows(Line(W + "[2]/PanelLock/Stars", "63/30")));
        // World 2's unlock is saved as keyWorld 2 at launch; its sound plays within two seconds
        // and its lock panel goes away.
        Assert.Equal(2, Saved("keyWorld", 1));
        string changes = Run("wait 2");
        Assert.Contains("last sound_world_unlocked)", changes);
        Assert.False(ShowsAny(W + "[2]/PanelLock"));

        // A locked world answers a click with the locked sound and clip, stays locked, and opens
        // no level grid.
        changes = Run("click World 3");
        Assert.Contains("+ Canvas/Home/HomeSounds (audio: -, last sound_world_locked)", changes);
        Assert.Equal("locked", Find<GAFMovieClip>(W + "[3]/AnimUnlocked").currentSequence.name);
        Assert.True(Shows(Line(W + "[3]/PanelLock/Stars", "63/90")));
        Assert.False(ShowsAny(L));
    }

    [Fact]
    public void LevelGridShowsNumbersScoresStarsAndLocksPagesAndPlayGoesBack()
    {
        Returning(() =>
        {
            // Levels 1 and 2 are won with 3 and 1 stars, and keyLevel 3 makes level 3 the next one
            // to play.
            Won("#1#2");
            Save("keyStarsLevel1", 3);
            Save("keyStarsLevel2", 1);
            Save("keyBestScoreLevel1", 700);
            Save("keyBestScoreLevel2", 350);
            Save("keyLevel", 3);
        });

        Run("click World 1");
        Assert.False(ShowsAny(W));
        // Numbers have two digits. A won level shows its best score and one star image per star,
        // an open unplayed level shows 0, and a locked level shows LOCKED and a lock image, with
        // no number and no interaction.
        Assert.True(Shows(Line(L + "[1]/Number", "01")));
        Assert.True(Shows(Line(L + "[1]/Score", "700")));
        Assert.True(Shows(L + "[1]/Star3 [star]"));
        Assert.True(Shows(Line(L + "[2]/Score", "350")));
        Assert.True(Shows(L + "[2]/Star1 [star]"));
        Assert.False(ShowsAny(L + "[2]/Star2"));
        Assert.True(Shows(Line(L + "[3]/Number", "03")));
        Assert.True(Shows(Line(L + "[3]/Score", "0")));
        Assert.False(ShowsAny(L + "[3]/Lock") || Shows(L + "[3] (not interactable)"));
        Assert.True(Shows(Line(L + "[4]/Score", "LOCKED")));
        Assert.True(Shows(L + "[4]/Lock [lock]"));
        Assert.True(Shows(L + "[4] (not interactable)"));
        Assert.False(ShowsAny(L + "[4]/Number"));
        // From the level grid, ButtonPlay shows the return sprite and leads back to the worlds.
        Assert.True(Shows("Canvas/Home/ButtonPlay [ui-bt-return-on]"));

        // With two pages, the left arrow is absent on the first page and the right arrow on the
        // last.
        Assert.True(Shows(Dot + "[1] [ui-navigation-on]"));
        Assert.Null(Find<Button>("Canvas/Home/ButtonLeft"));
        Assert.Contains("+ " + Dot + "[2] [ui-navigation-on]", Run("click ButtonRight"));
        Assert.Null(Find<Button>("Canvas/Home/ButtonRight"));
        Assert.Contains("+ " + Dot + "[1] [ui-navigation-on]", Run("click ButtonLeft"));

        Run("click ButtonPlay");
        Assert.False(ShowsAny(L));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Title", "WORLD 01")));
        Assert.True(Shows("Canvas/Home/ButtonPlay [ui-bt-play-on]"));
    }

    [Fact]
    public void StartingALevelLoadsItsWorldHidesTheHomeAndShowsItsConfig()
    {
        // A level button in world 2: world 2's resources, then that level's HUD.
        Returning(() => Save("keyWorld", 2));
        SpriteRenderer background = Find<SpriteRenderer>("Systems/Background");
        PZ_HomeController home = Find<PZ_HomeController>("Canvas/Home");
        // The background hue shift is 0 for world 1.
        Assert.Equal(0, background.material.GetInt("_HueShift"));

        Run("click World 2");
        Run("click Level 1");
        // A second later world 2's background sprite and its hue shift of 120 are loaded and the
        // home is hidden. Level 1 of world 2 is level 22, with 35 s and a goal of 5.
        Run("wait 1");
        Assert.Equal(120, background.material.GetInt("_HueShift"));
        Assert.Same(Resources.Load<Sprite>("Games/" + P + "/worldresources2/background"), background.sprite);
        Assert.False(home.gameObject.activeSelf);
        Assert.True(Shows(Line("Canvas/HUD/Level", "LEVEL 22")));
        Assert.True(Shows(Line("Canvas/HUD/Time", "0'35")));
        Assert.True(Shows(Line("Canvas/HUD/Goal", "0/5")));

        // Play on the worlds screen starts keyLevel.
        Returning(() => Save("keyLevel", 20));
        // ButtonPlay on the worlds grid starts keyLevel 20, with 45 s and a goal of 7.
        Run("click ButtonPlay");
        Run("wait 1");
        Assert.True(Shows(Line("Canvas/HUD/Level", "LEVEL 20")));
        Assert.True(Shows(Line("Canvas/HUD/Time", "0'45")));
        Assert.True(Shows(Line("Canvas/HUD/Goal", "0/7")));
        Assert.False(ShowsAny("Canvas/Home/"));
    }

    [Fact]
    public void SoundAndMusicTogglesOnHomeHudAndSettingsSaveMuteAndSwapSprites()
    {
        Returning();
        AudioSource sounds = Find<AudioSource>("Systems/Sounds"), loop = Find<AudioSource>("Systems/SoundsLoop");
        AudioSource music = Find<AudioSource>("Systems/Music");

        // Each toggle saves its state as 0 or 1 and mutes its sources at once: sound covers Sounds
        // and SoundsLoop, and music covers Music.
        Run("click Home/ButtonSound");
        Assert.Equal(0, Saved("keySoundState", 1));
        Assert.True(sounds.mute && loop.mute);
        Assert.True(Shows("Canvas/Home/ButtonSound [ui-bt-sound-off]"));

        Run("click HUD/ButtonMusic");
        Assert.Equal(0, Saved("keyMusicState", 1));
        Assert.True(music.mute);
        Assert.True(Shows("Canvas/HUD/ButtonMusic [ui-bt-music-off]"));

        // The settings popup reads the same saved states: both show as off, and clicking turns
        // them back on.
        Run("click ButtonSettings");
        Assert.True(Shows(Settings + "ButtonSound [Popup_SoundOff]"));
        Assert.True(Shows(Settings + "ButtonMusic [Popup_MusicOff]"));
        Run("click Settings/ButtonSound");
        Run("click Settings/ButtonMusic");
        Assert.Equal(1, Saved("keySoundState", 1));
        Assert.Equal(1, Saved("keyMusicState", 1));
        Assert.False(sounds.mute || loop.mute || music.mute);
        Assert.True(Shows(Settings + "ButtonSound [Popup_SoundOn]"));
        Assert.True(Shows(Settings + "ButtonMusic [Popup_MusicOn]"));

        // Closing waits one second for the popup's animation.
        Run("click ButtonClose");
        Run("wait 1");
    }

    [Fact]
    public void SettingsPopupShowsItsTextsAndCurrentLanguageClosesAfterItsAnimationAndOpensTheTutorial()
    {
        Returning();

        Run("click ButtonSettings");
        JS_PopupSettings settings = Find<JS_PopupSettings>("Canvas/Popups/Settings");
        Assert.True(Shows(Line(Settings + "Title", "SETTINGS")));
        Assert.True(Shows(Line(Settings + "Subtitle", "Language")));
        Assert.True(Shows(Line(Settings + "ReinitLabel", "Reset")));
        Assert.True(Shows(Line(Settings + "SoundLabel", "Sound")));
        Assert.True(Shows(Line(Settings + "MusicLabel", "Music")));
        Assert.True(Shows(Line(Settings + "ButtonTutorial/Label", "Tutorial")));
        Assert.True(Shows(Line(Settings + "Footer", "Version " + Application.version + " - All rights reserved")));
        // The current language's button is not interactable and carries the check; the other
        // languages are open and unchecked.
        Assert.True(Shows(Settings + "English (not interactable)"));
        Assert.True(Shows(Settings + "English/Check [check]"));
        Assert.False(Shows(Settings + "French (not interactable)") || ShowsAny(Settings + "French/Check"));

        // Close hides the popup only after its animation, within a second.
        Run("click ButtonClose");
        Run("wait 1");
        Assert.False(settings.gameObject.activeSelf);

        Run("click ButtonSettings");
        // The settings' tutorial button closes the popup and opens the tutorial's first page.
        Run("click Settings/ButtonTutorial");
        Run("wait 1");
        Assert.False(settings.gameObject.activeSelf);
        Assert.True(Shows(Line(Page + "[1]/Description", "TAP THE SCREEN TO MAKE THE BUBBLE RISE.")));

        // While the game's time is paused, the overlay still fades in and out, and the popup closes.
        Time.timeScale = 0f;
        Run("click ButtonSettings");
        // The overlay's alpha is 0.85 right after the click; after the close, the overlay is no
        // longer found.
        Assert.Equal(0.85f, Find<CanvasGroup>("Overlay").alpha);
        Run("click ButtonClose");
        Run("wait 1");
        Assert.True(settings.isHidden);
        Assert.Null(Find<CanvasGroup>("Overlay"));
    }

    [Fact]
    public void LanguageChangeTurnsEveryTextOfTheHome()
    {
        Returning();
        // Opening from the level grid lets the test check the translated LOCKED labels too.
        Run("click World 1");
        Run("click ButtonSettings");

        // Choosing French saves it as lang and translates the texts already shown, on the home,
        // the settings and the level grid alike, without a relaunch.
        Run("click French");
        Assert.Equal("French", PlayerPrefs.GetString("lang"));
        Assert.True(Shows(Line("Canvas/Home/ButtonSettings/Label", "Paramètres")));
        Assert.True(Shows(Line(Settings + "Title", "PARAMÈTRES")));
        Assert.True(Shows(Line(Settings + "Subtitle", "Langue")));
        Assert.True(Shows(Settings + "French (not interactable)"));
        Assert.False(Shows(Settings + "English (not interactable)"));
        Assert.True(Shows(Line(L + "[2]/Score", "VERROUILLÉ")));
        Run("click ButtonClose");
        Run("wait 1");

        // The worlds and the tutorial shown after the change come out in French as well.
        Run("click ButtonPlay");
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Title", "MONDE 01")));
        Assert.True(Shows(Line(W + "[2]/PanelLock/Label", "DÉBLOQUER")));

        Run("click ButtonTutorial");
        Assert.True(Shows(Line(Page + "[1]/Description", "TOUCHE L'ÉCRAN POUR FAIRE MONTER LA BULLE.")));
        Assert.True(Shows(Line(Page + "[2]/Image/Label1", "BOUCLIER")));
    }

    [Fact]
    public void ResetConfirmErasesProgressCancelKeepsItAndTheConfirmPopupAsksToQuit()
    {
        Returning(() =>
        {
            // Two won levels, 30 stars in world 1, a best score, and world 2 reached.
            Won("#1#2");
            Stars(1, 10, 3);
            Save("keyBestScoreLevel1", 500);
            Save("keyWorld", 2);
        });
        Run("click ButtonSettings");

        // Reinit asks first; Cancel closes the question and leaves the progress as it was.
        Run("click ButtonReinit");
        Assert.True(Shows(Line(Confirm + "Title", "CONFIRMATION")));
        Assert.True(Shows(Line(Confirm + "Subtitle", "Do you really want to erase all your progress? This cannot be undone.")));
        Assert.True(Shows(Line(Confirm + "ButtonValidate/Label", "CONFIRM")));
        Assert.True(Shows(Line(Confirm + "ButtonCancel/Label", "CANCEL")));
        Run("click ButtonCancel");
        Run("wait 1");
        Assert.False(ShowsAny(Confirm));
        Assert.Equal("#1#2", PZ_DatasController.RetrieveStringValue(P, "keyLevelsWon"));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Stars", "30/63")));

        // Validate erases the won levels, stars and scores, sets keyLevel and keyWorld back to 1,
        // and rebuilds the worlds grid with zeros.
        Run("click ButtonReinit");
        Run("click ButtonValidate");
        Run("wait 1");
        Assert.Equal("", PZ_DatasController.RetrieveStringValue(P, "keyLevelsWon"));
        Assert.Equal(1, Saved("keyLevel"));
        Assert.Equal(1, Saved("keyWorld"));
        Assert.Equal(0, Saved("keyStarsLevel1"));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Stars", "0/63")));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Score", "0")));
        Assert.True(Shows(Line(W + "[2]/PanelLock/Stars", "0/30")));
        Run("click ButtonClose");
        Run("wait 1");

        int called = 0;
        // The KillApp popup shows the quit question and runs the callback on Validate; the counter
        // shows it ran exactly once.
        JS_PopupConfirm.ShowPopupStatic(JS_PopupType.KillApp, () => called++);
        Run("wait 1");
        Assert.True(Shows(Line(Confirm + "Subtitle", "Do you really want to quit the game?")));
        Assert.True(Shows(Line(Confirm + "ButtonValidate/Label", "QUIT")));
        Assert.True(Shows(Line(Confirm + "ButtonCancel/Label", "CANCEL")));
        Assert.True(Shows(Confirm + "Icon [Game_PopupKoulapic02]"));
        Run("click ButtonValidate");
        Run("wait 1");
        Assert.Equal(1, called);
        Assert.False(ShowsAny(Confirm));

        // After the reset the language is chosen again: one is checked, and another can be chosen.
        Run("click ButtonSettings");
        // Asserts that exactly one check is shown among all the settings lines.
        Assert.Single(Commands.Show().FindAll(l => l.StartsWith(Settings) && l.EndsWith("/Check [check]")));
        Run("click Polish");
        Assert.True(Shows(Settings + "Polish/Check [check]"));
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void LevelGridOpensWonLevelsAndTheFirstNotWonOnlyAndTheEliteLevelNeedsSixtyStars()
    {
        Returning(() =>
        {
            // Levels 1 to 20 and level 22 are won, levels 1 to 20 hold 59 stars, and keyLevel is
            // 23.
            Won("#1#2#3#4#5#6#7#8#9#10#11#12#13#14#15#16#17#18#19#20#22");
            Stars(1, 19, 3);
            Save("keyStarsLevel20", 2);
            Save("keyWorld", 2);
            Save("keyLevel", 23);
        });

        // World 2 (levels 22-42): 22 won, 23 the first not won, 24 on locked.
        Run("click World 2");
        Assert.True(Shows(Line(L + "[1]/Number", "22")));
        Assert.True(Shows(Line(L + "[2]/Number", "23")));
        Assert.False(Shows(L + "[2] (not interactable)"));
        Assert.True(Shows(Line(L + "[3]/Score", "LOCKED")));
        Assert.True(Shows(L + "[3] (not interactable)"));
        // The elite level shows the stars collected against 60: none in world 2, and 19 × 3 + 2 =
        // 59 in world 1.
        Assert.True(Shows(Line(Elite + "/Score", "0/60")));

        // World 1: 20 won levels with 59 stars keep the elite level locked.
        Run("click ButtonPlay");
        Run("click World 1");
        Assert.False(Shows(L + "[20] (not interactable)"));
        Assert.True(Shows(Elite + " (not interactable)"));
        Assert.True(Shows(Line(Elite + "/Score", "59/60")));
        Assert.True(Shows(Elite + "/Lock [lock]"));

        // 60 stars open it.
        Save("keyStarsLevel20", 3);
        // Leaving and reopening the grid rebuilds it with the new star count.
        Run("click ButtonPlay");
        Run("click World 1");
        Assert.False(Shows(Elite + " (not interactable)") || ShowsAny(Elite + "/Lock"));
        Assert.True(Shows(Line(Elite + "/Number", "21")));
    }

    [Fact]
    public void WorldsUnlockAtTheirThresholdOfAllStarsAndCompleteWithAllTheirStars()
    {
        // 29 stars: world 2 (30) stays locked.
        Returning(() =>
        {
            // 9 × 3 + 2 = 29 stars, one short of world 2's threshold of 30.
            Stars(1, 9, 3);
            Save("keyStarsLevel10", 2);
        });
        // The wait leaves time for any unlock to happen, and keyWorld still stays 1.
        Run("wait 3");
        Assert.True(Shows(Line(W + "[2]/PanelLock/Stars", "29/30")));
        Assert.Equal(1, Saved("keyWorld", 1));

        // 62 in world 1 and 28 in world 2: exactly 90 opens worlds 2 and 3; 62/63 is not complete.
        Returning(() =>
        {
            // World 1 holds 20 × 3 + 2 = 62 and world 2 holds 9 × 3 + 1 = 28, for 90 in all.
            Stars(1, 20, 3);
            Save("keyStarsLevel21", 2);
            Stars(22, 30, 3);
            Save("keyStarsLevel31", 1);
        });
        // Completion needs all 63 of the world's own stars, so there is no completed clip and
        // keyIsWorldCompleted1 stays 0.
        Assert.Null(Find<GAFMovieClip>(W + "[1]/AnimCompleted"));
        Run("wait 3");
        Assert.False(ShowsAny(W + "[2]/PanelLock") || ShowsAny(W + "[3]/PanelLock"));
        // Both thresholds are met at once, so keyWorld goes to 3.
        Assert.Equal(3, Saved("keyWorld", 1));
        Assert.Equal(0, Saved("keyIsWorldCompleted1"));
        Assert.True(Shows(Line(W + "[1]/PanelWorld/Stars", "62/63")));

        // A world already completed goes straight to its idle clip.
        Returning(() =>
        {
            Stars(1, 21, 3);
            // keyIsWorldCompleted1 set to 1 makes the clip start at its idle sequence.
            Save("keyIsWorldCompleted1", 1);
        });
        Assert.Equal("unlocked idle", Find<GAFMovieClip>(W + "[1]/AnimCompleted").currentSequence.name);
    }

    [Fact]
    public void FirstLaunchShowsTheTutorialOnceAndSoDoesLevelOne()
    {
        // With no keyDisplayTutorial saved, the tutorial shows even though keyLevel is 5, and
        // showing it saves the flag as 0.
        Launch(() => Save("keyLevel", 5));
        Assert.True(Shows(Line(Page + "[1]/Description", "TAP THE SCREEN TO MAKE THE BUBBLE RISE.")));
        Assert.False(ShowsAny(W));
        Assert.Equal(0, Saved("keyDisplayTutorial", 1));

        // With the flag off, keyLevel 1 still opens the tutorial instead of the worlds.
        Launch(() =>
        {
            Save("keyDisplayTutorial", 0);
            Save("keyLevel", 1);
        });
        Assert.True(ShowsAny(Page + "[1]/Description"));
        Assert.False(ShowsAny(W));
    }

    [Fact]
    public void APopupThatWakesLateKeepsTheWaitingPopupsAndOneDestroyedKeepsTheOverlays()
    {
        Returning();
        // singleton is the settings popup that the scene built.
        JS_PopupSettings settings = JS_PopupSettings.singleton;

        // The settings wait under the quit question; a popup that wakes then leaves them waiting.
        JS_PopupConfirm.ShowPopupStatic(JS_PopupType.KillApp, null);
        Run("wait 1");
        JS_PopupSettings.ShowPopupStatic();
        Run("wait 1");
        Assert.True(settings.isHidden);
        // A JS_Popup created now, while the settings wait hidden behind the question, must not
        // drop them: Cancel brings the settings back.
        JS_Popup late = new GameObject("LatePopup").AddComponent<JS_Popup>();
        Run("click ButtonCancel");
        Run("wait 1");
        Assert.False(settings.isHidden);

        // A popup destroyed while the overlays are hidden, then another that wakes: the next popup
        // still gets its overlay.
        Run("click ButtonClose");
        UnityEngine.Object.Destroy(late.gameObject);
        Run("wait 1");
        new GameObject("LatePopup").AddComponent<JS_Popup>();
        Run("click ButtonSettings");
        // The overlay is the sibling just before the settings popup, and its alpha of 0.85 shows
        // it came back.
        Assert.Equal(0.85f, settings.transform.parent.GetChild(settings.transform.GetSiblingIndex() - 1).GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void TintedImagesSharingAMaterialEachTakeTheirOwnHueForTheLoadedWorld()
    {
        // The controller sits on an inactive object, so its private array fields can be filled
        // with empty arrays and tintImage set before it starts.
        Host.Reset();
        GameObject node = new GameObject("Resources");
        node.SetActive(false);
        PZ_WorldResourcesController resources = node.AddComponent<PZ_WorldResourcesController>();
        foreach (FieldInfo f in typeof(PZ_WorldResourcesController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (f.FieldType.IsArray) f.SetValue(resources, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        }
        Material shared = new Material();
        Image sky = new GameObject("Sky", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        Image ground = new GameObject("Ground", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        // Both images share one material yet must each end with their own hue; a hue set only on
        // the shared material would leave the two equal.
        sky.material = ground.material = shared;
        SceneBuilder.Set(resources, "tintImage", new[] {
            new PZ_WorldResourcesController.TintImage { Image = sky, HueShiftW2 = 120 },
            new PZ_WorldResourcesController.TintImage { Image = ground, HueShiftW2 = 240 } });
        node.SetActive(true);

        resources.LoadWorldResources(2);
        Assert.Equal(120, sky.material.GetInt("_HueShift"));
        Assert.Equal(240, ground.material.GetInt("_HueShift"));
    }

    [Fact]
    public void LanguageComesFromTheSavedChoiceThenTheSystemAndEgyptFromTheGeoCode()
    {
        // CurrentUICulture plays the system language here. The finally block restores it, the
        // prefs and the English localization for the tests that follow.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
            Host.Reset();
            // A saved lang wins over the system culture: French is used under es-ES.
            PlayerPrefs.SetString("lang", "French");
            Quavebex.Localization.Synchronize();
            Assert.Equal("fr", Quavebex.Localization.LangCode);
            Assert.Equal("Monde", Quavebex.Localization.GetText("games.ui.world"));
            Assert.Equal("#no.such.key#", Quavebex.Localization.GetText("no.such.key"));

            // With no saved lang the system culture decides and the choice is saved: fr-FR gives
            // French, and de-DE falls back to English.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Host.Reset();
            Quavebex.Localization.Synchronize();
            Assert.Equal("fr", Quavebex.Localization.LangCode);
            Assert.Equal("French", PlayerPrefs.GetString("lang"));

            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Host.Reset();
            Quavebex.Localization.Synchronize();
            Assert.Equal("en", Quavebex.Localization.LangCode);
            Assert.Equal("English", PlayerPrefs.GetString("lang"));

            Host.Reset();
            // A saved Arabic without the EG geo code falls back to English.
            PlayerPrefs.SetString("lang", "Arabic");
            Quavebex.Localization.Synchronize();
            Assert.Equal("en", Quavebex.Localization.LangCode);
            Assert.False(Quavebex.Localization.isArabic);
            Assert.Equal("World", Quavebex.Localization.GetText("games.ui.world"));

            // GeoCode EG switches to the eg localization and sets isArabic.
            PlayerPrefs.SetString("GeoCode", "EG");
            Quavebex.Localization.Synchronize();
            Assert.Equal("eg", Quavebex.Localization.LangCode);
            Assert.True(Quavebex.Localization.isArabic);
            Assert.Equal("عالم", Quavebex.Localization.GetText("games.ui.world"));

            // Synchronize(true) with GeoCode EG still picks eg over a saved French, and rewrites
            // lang to Egyptian.
            PlayerPrefs.SetString("lang", "French");
            Quavebex.Localization.Synchronize(true);
            Assert.Equal("eg", Quavebex.Localization.LangCode);
            Assert.Equal("Egyptian", PlayerPrefs.GetString("lang"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
            Host.Reset();
            PlayerPrefs.SetString("lang", "English");
            Quavebex.Localization.Synchronize();
        }
    }
}
