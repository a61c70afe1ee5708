// The game itself (DESIGN.md section 2, jobs 6 to 12 and 17), played through the scene that the
// example builds and the commands that the program reads, then the rules those jobs rest on.
using System;
using System.Linq;
using GAF.Assets;
using GAF.Core;
using GAFInternal.Core;
using GAFInternal.Data;
using GAFInternal.Objects;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Save-key prefix shared with the popup and data tests; Launch seeds prefs under it.
    /// </summary>
    const string Prefix = "SplashEscape";

    /// <summary>
    /// Each accessor looks its object up again every time it is read, so after a relaunch it
    /// reaches the new scene's object. Item stays null until that item has spawned.
    /// </summary>
    static SE_HudController Hud => Commands.Find<SE_HudController>("HUD", 1);
    static SE_GameController Game => Commands.Find<SE_GameController>("Game", 1);
    static SE_PlayerController Player => Commands.Find<SE_PlayerController>("Player", 1);
    static SE_ObstacleController Pillar(string name) => Commands.Find<SE_ObstacleController>(name, 1);
    static SE_ItemController Item(string name) => Commands.Find<SE_ItemController>(name, 1);
    static GameObject EndPopup => Hud.transform.parent.Find("EndPopup").gameObject;
    /// <summary>
    /// Name of the clip last played as a one-shot on the Sounds source, or null when none has
    /// played.
    /// </summary>
    static string LastSound => Commands.Find<AudioSource>("Systems/Sounds", 1).lastOneShot?.name;

    // The text shown at this object path, or null.
    static string Shown(string path)
    {
        // Show lines look like path: "text". The head includes the opening quote, so a path cannot
        // match a longer path that shares its start. The substring then drops the head and the
        // closing quote, e.g. Canvas/HUD/Time: "0'30" gives 0'30.
        string head = path + ": \"";
        string line = Commands.Show().FirstOrDefault(l => l.StartsWith(head));
        return line?.Substring(head.Length, line.Length - head.Length - 1);
    }

    static void Launch(int seed, params (string key, int value)[] saved)
    {
        Host.Reset();
        // Seeding Unity's random generator makes each level's draws repeat, such as the three
        // in-game bubz that seed 1 gives level 1.
        UnityEngine.Random.InitState(seed);
        // Saved values go in before the scene launches, so its startup reads them.
        foreach ((string key, int value) in saved) PZ_DatasController.SaveIntValue(Prefix, key, value);
        SceneBuilder.Launch();
    }

    // Level 1 from the worlds' grid, as a first-time player starts it.
    static void StartLevel1(params (string key, int value)[] saved)
    {
        // Seed 1 and no keyDisplayTutorial, so the tutorial opens first and ButtonLevels leaves it
        // for the worlds grid.
        Launch(1, saved);
        Commands.Run("click ButtonLevels");
        Commands.Run("click World 1");
        Commands.Run("click Level 1");
    }

    // Runs frames until the condition holds (at most the given seconds); tells whether it held.
    static bool WaitFor(Func<bool> condition, float seconds)
    {
        // Allows 60 frames per second of the given time, so 31 s is 1860 frames. The condition is
        // checked before each frame and once more after the last one.
        for (int f = 0; f < seconds * 60; f++)
        {
            if (condition()) return true;
            Host.Frame();
        }
        return condition();
    }

    // Waits for the item to be shown and collectable, then the bubble (or OTHER) touches it.
    static string HitWhenReady(string item, string other = "")
    {
        // A missing item fails here with its name, instead of failing later on the hit command. An
        // empty other still leaves a trailing space in the command.
        Assert.True(WaitFor(() => Item(item) != null && !Item(item).IsDead, 10f), item + " never ready");
        return Commands.Run("hit " + item + " " + other);
    }

    // Forces an alert on this pillar; the game's own clip closes it about two seconds later.
    static void ClosePillar(string name)
    {
        // Alert starts this pillar's alert at once instead of waiting for its turn. If it is not
        // closing two seconds later, the test stops here.
        Pillar(name).Alert();
        Commands.Run("wait 2");
        Assert.True(Pillar(name).IsClosing);
    }

    static void WaitForTimeOut()
    {
        // Level 1 runs 30 s from the first tap; 31 s leaves a margin for the timer to reach zero.
        Assert.True(WaitFor(() => !Hud.IsRunning, 31f));
    }

    // ---------------------------------------------------------------- the jobs

    [Fact]
    public void Play_FirstTapStartsTimerPillarsAndItems_TapsMoveTheBubble_PillarsAlertCloseShakeAndGoBack()
    {
        StartLevel1();
        // Before the first tap nothing runs: three seconds later the timer still reads 0'30, no
        // star has spawned and no pillar is processing.
        Commands.Run("wait 3");
        Assert.Equal("0'30", Shown("Canvas/HUD/Time"));
        Assert.Null(Item("ItemStar"));
        Assert.DoesNotContain(Game.GetComponentsInChildren<SE_ObstacleController>(), p => p.IsProcessing);

        string tap = Commands.Run("tap");
        Rigidbody2D body = Player.GetComponent<Rigidbody2D>();
        Assert.True(Hud.IsRunning);
        // A tap sets the bubble's vertical velocity to 1200 outright rather than adding to it, as
        // the second tap below shows after the velocity is zeroed.
        Assert.Equal(new Vector2(0, 1200), body.velocity);
        Assert.Contains("last sound_player_move", tap);
        // The first star appears between 0.9 and 1.1 s after the first tap.
        Commands.Run("wait 0.9");
        Assert.Null(Item("ItemStar"));
        Commands.Run("wait 0.2");
        Assert.NotNull(Item("ItemStar"));
        Assert.Equal("0'28", Shown("Canvas/HUD/Time"));

        body.velocity = Vector2.zero; // as gravity would have slowed it
        Commands.Run("tap");
        Assert.Equal(new Vector2(0, 1200), body.velocity);

        Commands.Run("wait 1.5"); // 2.6 s after the first tap: delayRoot 2.5 has passed
        // Exactly one pair alerts at a time, a left pillar and its matching right one. It is not
        // yet closing at 2.6 s.
        SE_ObstacleController[] alerted = Game.GetComponentsInChildren<SE_ObstacleController>().Where(p => p.IsProcessing).ToArray();
        Assert.Equal(2, alerted.Length);
        Assert.Equal(alerted[0].name.Replace("Left", "Right"), alerted[1].name);
        Assert.False(alerted[0].IsClosing);

        bool closed = false;
        float shake = 0, gap = 800;
        // The condition never returns true, so this runs the full 2.5 s while sampling three
        // things: whether both pillars closed, the largest camera x offset (the shake), and the
        // smallest gap between the pair.
        WaitFor(() =>
        {
            closed |= alerted.All(p => p.IsClosing);
            shake = Mathf.Max(shake, System.Math.Abs(Camera.main.transform.position.x));
            gap = Mathf.Min(gap, alerted[1].transform.localPosition.x - alerted[0].transform.localPosition.x);
            return false;
        }, 2.5f);
        Assert.True(closed);
        Assert.True(shake > 0.5f);
        // Closed pillars nearly meet: their x gap falls under 10, from 800 apart at rest.
        Assert.True(gap < 10f);

        // After the cycle both pillars stop processing and are back at -400 and 400 in local x,
        // compared to whole units.
        Commands.Run("wait 1.5");
        Assert.All(alerted, p => Assert.False(p.IsProcessing));
        Assert.Equal(-400f, alerted[0].transform.localPosition.x, 0);
        Assert.Equal(400f, alerted[1].transform.localPosition.x, 0);
    }

    [Fact]
    public void Hits_ClosingPillarCrushesThenKills_LevelLostPopupAfterItsDelays_AvoidanceScores_ReplayRestarts()
    {
        StartLevel1();
        Commands.Run("tap");
        Commands.Run("hit PillarLeft4/ObstacleDetection"); // open: nothing
        Assert.True(Player.HasShield);

        ClosePillar("PillarLeft4");
        // Passing a closing pillar's avoidance trigger adds SCORE_OBSTACLE_AVOIDANCE to a score
        // that was 0.
        string avoided = Commands.Run("hit PillarLeft4/ObstacleAvoidance");
        Assert.Equal(SE_Constants.SCORE_OBSTACLE_AVOIDANCE, Hud.Score);
        Assert.Contains("last sound_avoidance", avoided);

        // The first crush by a closing pillar costs the shield rather than the life: the crush
        // sound plays, and 0.4 s later HasShield is false while the pillar is still closing.
        Assert.Contains("last sound_player_crush", Commands.Run("hit PillarLeft4/ObstacleDetection"));
        Commands.Run("wait 0.4");
        Assert.False(Player.HasShield);
        Assert.True(Pillar("PillarLeft4").IsClosing);
        Commands.Run("hit PillarLeft4/ObstacleDetection"); // injured for 1 s: spared
        Assert.False(Player.IsDead);

        // Without its shield the bubble dies on the next crush: the lose sound plays, IsDead is
        // set and the timer stops.
        ClosePillar("PillarLeft5");
        Assert.Contains("last sound_lose", Commands.Run("hit PillarLeft5/ObstacleDetection"));
        Assert.True(Player.IsDead);
        Assert.False(Hud.IsRunning);
        // The end popup is still hidden 3.4 s after the death and is shown by 3.6 s, with the loss
        // title.
        Commands.Run("wait 3.4");
        Assert.False(EndPopup.activeSelf);
        Commands.Run("wait 0.2");
        Assert.True(EndPopup.activeSelf);
        Assert.Equal("TRY AGAIN", Shown("Canvas/EndPopup/Title"));

        // Replay resets the level in place: the popup is hidden, the shield is back, the score is
        // 0 and the timer is full again.
        Commands.Run("click ButtonReplay");
        Assert.False(EndPopup.activeSelf);
        Assert.True(Player.HasShield);
        Assert.False(Player.IsDead);
        Assert.Equal(0, Hud.Score);
        Assert.Equal("0'30", Shown("Canvas/HUD/Time"));
        Commands.Run("tap");
        Assert.True(WaitFor(() => Item("ItemBubz") != null, 15.1f)); // Replay hands in-game bubz too
    }

    [Fact]
    public void StarItem_AddsGoalAndChainScore_ShowsTheChain_PillarDestroyingItResetsTheChain()
    {
        StartLevel1();
        Commands.Run("tap");
        ParticleSystem chainParticles = Player.transform.Find("ParticlesChain").GetComponent<ParticleSystem>();
        // Chain scores: the first star of a chain gives 500 and each next one 100 more, hence 500
        // + 600 + 700 in the end test.
        int[] scores = { 500, 600 };
        for (int chain = 1; chain <= 2; chain++)
        {
            Assert.Contains("last sound_star_collect", HitWhenReady("ItemStar"));
            // The chain display is the Chains child one past the star's IndexPosition, e.g.
            // IndexPosition 0 shows in Chain1.
            string shown = "Canvas/Chains/Chain" + (Item("ItemStar").IndexPosition + 1);
            Assert.Equal(chain, Hud.Goal);
            Assert.Equal(scores.Take(chain).Sum(), Hud.Score);
            Assert.Equal(scores[chain - 1].ToString("n0"), Shown(shown + "/Score"));
            // Number2 shows the sprite chain_0N for a chain of N.
            Assert.Contains(shown + "/Number2 [chain_0" + chain + "]", Commands.Show());
        }
        Assert.Equal(4, chainParticles.main.maxParticles); // the bubble's chain effect at chain 3

        // A pillar that hits the star destroys it: the goal stays at 2, and the chain and its
        // particles reset to zero.
        Assert.Contains("last sound_star_destruct", HitWhenReady("ItemStar", "PillarLeft4/ObstacleDetection"));
        Assert.Equal(2, Hud.Goal);
        Assert.Equal(0, chainParticles.main.maxParticles);

        // After the reset the next star scores 500 again: 1100 + 500 = 1600, goal 3, and the chain
        // display is back to chain_01.
        HitWhenReady("ItemStar");
        Assert.Equal(1600, Hud.Score);
        Assert.Equal(3, Hud.Goal);
        Assert.Contains("Canvas/Chains/Chain" + (Item("ItemStar").IndexPosition + 1) + "/Number2 [chain_01]", Commands.Show());
    }

    [Fact]
    public void TimerBonusItem_ShownThreeSecondsThenDisappears_CollectedAddsTheLevelsTimerValue()
    {
        // Level 8 (35 s, two timer bonuses of 5 s): the first at 20% of the time plus a third of the rest.
        Launch(1, ("keyDisplayTutorial", 0), ("keyLevel", 8));
        // keyLevel 8 with the tutorial already seen, so Play starts level 8 straight away.
        Commands.Run("click ButtonPlay");
        Commands.Run("tap");
        // The first bonus appears between 13.9 and 14.1 s after the tap, with the pop sound.
        Commands.Run("wait 13.9");
        Assert.Null(Item("ItemBonus"));
        Assert.True(WaitFor(() => Item("ItemBonus") != null, 0.2f));
        Assert.Equal("sound_bonus_pop", LastSound);
        // It stays collectable for about three seconds, then dies with the disappear sound and is
        // gone a second later.
        Commands.Run("wait 2.9");
        Assert.False(Item("ItemBonus").IsDead);
        Assert.True(WaitFor(() => Item("ItemBonus").IsDead, 0.2f));
        Assert.Equal("sound_bonus_disapear", LastSound);
        Commands.Run("wait 1.1");
        Assert.Null(Item("ItemBonus"));

        Assert.True(WaitFor(() => Item("ItemBonus") != null, 3.5f)); // the second, 7 s after the first
        Assert.Equal("0'13", Shown("Canvas/HUD/Time"));
        // The 5 s are added only when the collect particle reaches the timer, between 0.5 and 0.8
        // s after the hit.
        HitWhenReady("ItemBonus");
        Commands.Run("wait 0.5");
        Assert.Equal("0'13", Shown("Canvas/HUD/Time")); // 35 - 21.6 s: the particle is still flying
        Assert.Contains("last sound_timer_fill", Commands.Run("wait 0.3"));
        Assert.Equal("0'18", Shown("Canvas/HUD/Time")); // 35 - 21.9 + 5 s
    }

    [Fact]
    public void BubzItem_SpawnsUpToTheInGameBubzCount_CollectedAddsOneBubzAfterTheParticle()
    {
        StartLevel1(); // seed 1: StartLevel draws 3 in-game bubz, so one every 30 / (3 + 1) = 7 s (int)
        Commands.Run("tap");
        // No bubz spawns before 7 s; each bubz then spawns in turn and is ready within
        // HitWhenReady's wait.
        Commands.Run("wait 6.9");
        Assert.Null(Item("ItemBubz"));
        for (int bubz = 1; bubz <= 3; bubz++)
        {
            Assert.Contains("last sound_bubz_collect", HitWhenReady("ItemBubz"));
            // A collected bubz counts only when its particle arrives, between 0.6 and 0.8 s after
            // the hit. The HUD shows the count times 0.01 with two decimals, e.g. 3 gives 0.03.
            Commands.Run("wait 0.6");
            Assert.Equal(bubz - 1, Hud.GetBubz);
            Commands.Run("wait 0.2");
            Assert.Equal(bubz, Hud.GetBubz);
            Assert.Equal((bubz * 0.01f).ToString("f2"), Shown("Canvas/HUD/Bubz"));
            Assert.Equal("UpdateBubz", Hud.GetComponent<Animator>().lastTrigger);
        }
        Commands.Run("wait 0.2");
        Assert.False(WaitFor(() => Item("ItemBubz") != null, 7.5f)); // none at 28 s: 3 reached
    }

    [Fact]
    public void Hud_CountsDown_AlarmUnder3Point8Seconds_ScoreAndGoalCountUp_ShowsBestScoreAndLevel()
    {
        // A saved best score of 900 for level 1 shows on the HUD before play starts.
        StartLevel1(("keyBestScoreLevel1", 900));
        Assert.Equal("LEVEL 01", Shown("Canvas/HUD/Level"));
        Assert.Equal("BEST SCORE : 900", Shown("Canvas/HUD/BestScore"));
        Commands.Run("tap");
        Commands.Run("wait 5");
        Assert.Equal("0'24", Shown("Canvas/HUD/Time"));

        // Score and goal animate: right after the star the score shows neither 0 nor 500 while it
        // counts up, and it reaches 500 by 0.5 s. The goal shows 1/3 only after 0.8 s.
        HitWhenReady("ItemStar");
        Assert.NotEqual("0", Shown("Canvas/HUD/Score"));
        Assert.NotEqual("500", Shown("Canvas/HUD/Score"));
        Assert.Equal("0/3", Shown("Canvas/HUD/Goal"));
        Commands.Run("wait 0.5");
        Assert.Equal("500", Shown("Canvas/HUD/Score"));
        Commands.Run("wait 0.3");
        Assert.Equal("1/3", Shown("Canvas/HUD/Goal"));

        AudioSource loop = Commands.Find<AudioSource>("Systems/SoundsLoop", 1);
        Animator animator = Hud.GetComponent<Animator>();
        // At 0'03 the alarm loop has not started yet; it starts within 0.3 s along with the
        // AlertTimer trigger, and it stops when time runs out.
        Assert.True(WaitFor(() => Shown("Canvas/HUD/Time") == "0'03", 25f));
        Assert.False(loop.isPlaying);
        Assert.True(WaitFor(() => loop.isPlaying, 0.3f));
        Assert.Equal("sound_timer_alert", loop.clip.name);
        Assert.Equal("AlertTimer", animator.lastTrigger);
        WaitForTimeOut();
        Assert.False(loop.isPlaying);
        Assert.Equal("0'00", Shown("Canvas/HUD/Time"));
    }

    [Fact]
    public void End_TimeOutWithGoalWins_PerfectAndIntactBonuses_PopupShowsAndSaves_BubzAndZeepFly_HomeGoesBack()
    {
        StartLevel1();
        Commands.Run("tap");
        for (int i = 0; i < 3; i++) HitWhenReady("ItemStar"); // 500 + 600 + 700
        // A time-out with the goal met is a win. The end bonuses then play in turn: perfect
        // (+2000) about 1.1 s later, then intact (+4000) 1.8 s after that.
        WaitForTimeOut();
        Assert.Equal("sound_win", LastSound);
        GAFMovieClip bonusClip = Game.transform.Find("EndBonus/Clip").GetComponent<GAFMovieClip>();
        Assert.Contains("last sound_bonus_perfect", Commands.Run("wait 1.1"));
        Assert.Equal(1800 + 2000, Hud.Score);
        Assert.Equal("perfect", bonusClip.currentSequence.name);
        Assert.Contains("last sound_bonus_intact", Commands.Run("wait 1.8"));
        Assert.Equal(1800 + 2000 + 4000, Hud.Score);
        Assert.Equal("intact", bonusClip.currentSequence.name);

        // The popup shows once the bonuses are done, with 1800 + 2000 + 4000 = 7800 and three
        // stars. The best score, the stars and the next keyLevel 2 are saved.
        Commands.Run("wait 1.7");
        Assert.True(EndPopup.activeSelf);
        Assert.Equal("WELL DONE!", Shown("Canvas/EndPopup/Title"));
        Assert.Equal(7800.ToString("n0"), Shown("Canvas/EndPopup/Score"));
        Assert.Equal(3, EndPopup.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Star") && i.enabled));
        Assert.Equal(7800, PZ_DatasController.RetrieveIntValue(Prefix, "keyBestScoreLevel1"));
        Assert.Equal(3, PZ_DatasController.RetrieveIntValue(Prefix, "keyStarsLevel1"));
        Assert.Equal(2, PZ_DatasController.RetrieveIntValue(Prefix, "keyLevel"));

        // Collected bubz and zeep fly as particles under Particles. All of them are gone within
        // 0.8 s, with the zeep sound playing last.
        Transform particles = Game.transform.Find("Particles");
        Assert.NotNull(particles.Find("Particle(Clone)")); // 3 bubz, then 3 zeep for level 1's stars
        Assert.NotNull(particles.Find("ParticleZeep(Clone)"));
        Assert.Contains("last sound_zeep", Commands.Run("wait 0.8"));
        Assert.Equal(0, particles.childCount);

        // Home returns to the worlds grid, whose world 1 panel now includes the new best score.
        Commands.Run("click ButtonHome");
        Assert.False(EndPopup.activeSelf);
        Assert.Equal(7800.ToString("n0"), Shown("Canvas/Home/Worlds/Container/World(Clone)[1]/PanelWorld/Score"));
    }

    [Fact]
    public void PlayFabTables_Level3Row_ZeepTable_InGameBubzBounds()
    {
        // Star rewards per level, for 1, 2 and 3 stars. In the rows checked, each entry is the
        // first times 1, 2 and 3, and for levels 0 to 63 zeep never exceeds bubz.
        Assert.Equal(new[] { 2, 4, 6 }, PZ_PlayFabController.GetStarsBubz(3));
        Assert.Equal(new[] { 1, 2, 3 }, PZ_PlayFabController.GetStarsBubz(1));
        Assert.Equal(new[] { 5, 10, 15 }, PZ_PlayFabController.GetStarsBubz(10));
        Assert.Equal(new[] { 20, 40, 60 }, PZ_PlayFabController.GetStarsBubz(63));
        Assert.Equal(new[] { 1, 2, 3 }, PZ_PlayFabController.GetStarsZeep(3));
        Assert.Equal(new[] { 2, 4, 6 }, PZ_PlayFabController.GetStarsZeep(8));
        Assert.Equal(new[] { 5, 10, 15 }, PZ_PlayFabController.GetStarsZeep(63));
        for (int level = 0; level <= 63; level++)
        {
            for (int i = 0; i < 3; i++) Assert.True(PZ_PlayFabController.GetStarsZeep(level)[i] <= PZ_PlayFabController.GetStarsBubz(level)[i]);
        }
        // Level 7's in-game bubz bounds are 1 and 10.
        Assert.Equal(1, PZ_PlayFabController.GetMinInGameBubz(7));
        Assert.Equal(10, PZ_PlayFabController.GetMaxInGameBubz(7));
    }

    [Fact]
    public void GameController_GameIdAndAnalyticsIndex_CJParticleFliesToTheHudAndIsDestroyed()
    {
        Launch(1);
        // Game id 8 and analytics index 5 are what this game's controller reports.
        Assert.Equal(8, Game.GetGameID());
        Assert.Equal(5, Game.GetAnalyticsCustomIndex());

        // The CJ particle starts at the given local position and flies up toward the HUD: it is
        // past y 300 after 0.5 s and destroyed by 0.8 s.
        Game.LaunchCJParticleHUD(new Vector3(0, -300, 0), 1);
        Transform particle = Game.transform.Find("Particles/ParticleCJ(Clone)");
        Assert.Equal(new Vector3(0, -300, 0), particle.localPosition);
        Commands.Run("wait 0.5");
        Assert.True(particle.localPosition.y > 300);
        Commands.Run("wait 0.3");
        // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
        // that the particle was destroyed.
        Assert.True(particle == null);
    }

    [Fact]
    public void SetMuteForAds_MutesBothSourcesWhenTheirStatesAreOn_LeavesMusicAloneWhenMusicIsOff()
    {
        Launch(1);
        SE_SoundController sound = SE_SoundController.Instance;
        // With every saved state on, the ad mute covers music, sounds and the loop, and lifting it
        // unmutes all three.
        sound.SetMuteForAds(true);
        Assert.True(sound.musicSource.mute && sound.soundSource.mute && sound.soundLoopSource.mute);
        sound.SetMuteForAds(false);
        Assert.False(sound.musicSource.mute || sound.soundSource.mute || sound.soundLoopSource.mute);

        // With keyMusicState 0 the ad mute leaves the already unmuted music alone, while the
        // sounds still mute.
        PZ_DatasController.SaveIntValue(Prefix, "keyMusicState", 0);
        sound.SetMuteForAds(true);
        Assert.False(sound.musicSource.mute);
        Assert.True(sound.soundSource.mute);
    }

    [Fact]
    public void LocalizationController_MissingKeyGivesTheKeyBetweenHashes()
    {
        Host.Reset();
        // A missing key comes back wrapped in #, the marker that DataTests looks for.
        Assert.Equal("#no.such.key#", PZ_LocalizationController.GetText("no.such.key"));
    }

    [Fact]
    public void GAFAnimController_LaunchClipHidesAtItsLastFrame_NonReusableCopyIsDestroyedAtItsLastFrame()
    {
        Host.Reset();
        SceneBuilder.Build();
        PZ_GAFAnimController intro = Commands.Find<PZ_GAFAnimController>("IntroAnim", 1);
        Commands.Run("wait 0.93"); // 30 frames at 30 a second: the last is entered at 29/30 s
        Assert.True(intro.gameObject.activeSelf);
        Commands.Run("wait 0.05");
        // At its last frame the launch clip deactivates its object but does not destroy it.
        Assert.False(intro.gameObject.activeSelf);
        Assert.True(intro != null);

        // With isReusable off, a copy is destroyed instead of hidden at that same last frame.
        intro.isReusable = false;
        GameObject copy = UnityEngine.Object.Instantiate(intro.gameObject);
        copy.SetActive(true);
        Commands.Run("wait 0.93");
        Assert.True(copy != null && copy.activeSelf);
        Commands.Run("wait 0.05");
        Assert.True(copy == null);
    }

    // One object (offset, four corners) and one state (a, b, c, d, position) loaded by the clip.
    static GAFObjectStateData LoadState<TManager>(GAFMovieClipInternal<TManager> clip, bool cacheStates) where TManager : Component
    {
        // A one-frame asset holding object 7 and one state for it. The settings give 100 pixels
        // per unit at scale 2, which makes 50 per unit in the sums below.
        GAFAnimationAsset asset = new GAFAnimationAsset { frameCount = 1 };
        asset.objects[7] = new GAFObjectData(new Vector2(0.5f, -0.25f),
            new Vector3(-1, -2, 0), new Vector3(3, -2, 0), new Vector3(3, 4, 0), new Vector3(-1, 4, 0));
        asset.states.Add(new GAFObjectStateData(7) { a = 2, b = 0.5f, c = -1, d = 3, localPosition = new Vector2(100, 60) });
        clip.asset = asset;
        clip.settings.pixelsPerUnit = 100;
        clip.settings.scale = 2;
        clip.settings.pivotOffset = new Vector2(0.1f, 0.2f);
        // Loading once with cacheStates on must fill the state's vertices. The second reload, with
        // the requested setting, shows whether the clip keeps them or clears them.
        clip.settings.cacheStates = true;
        clip.reload();
        Assert.NotNull(asset.states[0].vertices);
        clip.settings.cacheStates = cacheStates;
        clip.reload();
        return asset.states[0];
    }

    static void AssertVertices(float[] expected, Vector3[] vertices)
    {
        // Four corners in order, x and y to four decimals, with z expected to be 0.
        Assert.Equal(4, vertices.Length);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(expected[2 * i], vertices[i].x, 4);
            Assert.Equal(expected[2 * i + 1], vertices[i].y, 4);
            Assert.Equal(0, vertices[i].z, 4);
        }
    }

    [Fact]
    public void GAFClips_StateVertices_MovieClipAppliesTheLinearPart_BakedAddsPositionOffsetAndPivot_NoneWithoutCache()
    {
        Host.Reset();
        GAFMovieClip clip = new GameObject("Clip", typeof(GAF.Objects.GAFObjectsManager)).AddComponent<GAFMovieClip>();
        GAFBakedMovieClip baked = new GameObject("Baked", typeof(GAF.Objects.GAFBakedObjectsManager)).AddComponent<GAFBakedMovieClip>();

        // x' = 2x - y, y' = 0.5x + 3y on (-1,-2) (3,-2) (3,4) (-1,4)
        AssertVertices(new float[] { 0, -6.5f, 8, -4.5f, 2, 13.5f, -6, 11.5f }, LoadState(clip, true).vertices);
        // plus 100 / (100 / 2) + 0.5 + 0.1 = 2.6 on x, -60 / 50 - 0.25 + 0.2 = -1.25 on y
        AssertVertices(new float[] { 2.6f, -7.75f, 10.6f, -5.75f, 4.6f, 12.25f, -3.4f, 10.25f }, LoadState(baked, true).vertices);

        // With cacheStates off, a reload leaves the state without vertices for either clip type,
        // even though the first load filled them.
        Assert.Null(LoadState(clip, false).vertices);
        Assert.Null(LoadState(baked, false).vertices);
    }

    // ---------------------------------------------------------------- the rules

    [Fact]
    public void HudGauge_Crossing1500_3000_5000GivesLevel1sOneBubzAndZeepEach_RemoveStarsTakesThemBack()
    {
        StartLevel1();
        SE_HudController hud = Hud;
        // Score steps of 1499, 1, 1500 and 2000 reach totals of 1499, 1500, 3000 and 5000, so the
        // star count goes 0, 1, 2, 3. Each star gives level 1's one bubz and one zeep.
        int[] adds = { 1499, 1, 1500, 2000 };
        int[] stars = { 0, 1, 2, 3 };
        for (int i = 0; i < adds.Length; i++)
        {
            hud.AddScore(adds[i]);
            Commands.Run("wait 0.6");
            Assert.Equal(stars[i], hud.NumStars);
            Assert.Equal(stars[i], hud.GetBubz);
            Assert.Equal(stars[i], hud.GetZeep);
        }
        // Three bubz show as 0.03, and the third star's animator gets WinStar.
        Assert.Equal("0.03", Shown("Canvas/HUD/Bubz"));
        Assert.Equal("WinStar", Commands.Find<Animator>("HUD/Star3", 1).lastTrigger);

        // RemoveStars brings score, stars, bubz and zeep back to zero within about two seconds,
        // and Star1 ends on LoseStar.
        hud.RemoveStars();
        Commands.Run("wait 2.1");
        Assert.Equal(0, hud.Score);
        Assert.Equal(0, hud.NumStars);
        Assert.Equal(0, hud.GetBubz);
        Assert.Equal(0, hud.GetZeep);
        Assert.Equal("0.00", Shown("Canvas/HUD/Bubz"));
        Assert.Equal("LoseStar", Commands.Find<Animator>("HUD/Star1", 1).lastTrigger);
    }

    [Fact]
    public void EndBonuses_BeyondGoalAdds500Each_ADestroyedStarLosesPerfect_ALostShieldLosesIntact()
    {
        StartLevel1();
        Commands.Run("tap");
        // Crushing first costs the shield, so the intact bonus is lost.
        ClosePillar("PillarLeft4");
        Commands.Run("hit PillarLeft4/ObstacleDetection");
        HitWhenReady("ItemStar");
        HitWhenReady("ItemStar");
        // The third star is destroyed by the pillar, which loses perfect and restarts the chain:
        // 500 + 600, then 500 + 600 + 700, for 2900 with five goals.
        HitWhenReady("ItemStar", "PillarLeft4/ObstacleDetection");
        for (int i = 0; i < 3; i++) HitWhenReady("ItemStar");
        Assert.Equal(500 + 600 + 500 + 600 + 700, Hud.Score);
        Assert.Equal(5, Hud.Goal);
        Assert.False(Player.HasShield);

        WaitForTimeOut();
        // After the time-out neither perfect nor intact plays. The two stars past the goal of
        // three add 500 each, for 3900, while the goal display stops at 3/3.
        Commands.Run("wait 2.4");
        Assert.Equal(2900 + 2 * 500, Hud.Score);
        Assert.Equal("3/3", Shown("Canvas/HUD/Goal"));
        Assert.Equal("Default", Game.transform.Find("EndBonus/Clip").GetComponent<GAFMovieClip>().currentSequence.name);
        Commands.Run("wait 0.2");
        Assert.Equal(3900.ToString("n0"), Shown("Canvas/EndPopup/Score"));
    }

    [Fact]
    public void TimeOutLoss_AddsTheBonusesThenRemovesScoreAndStars_KeepsCollectedBubzWhichFlyToTheHud()
    {
        StartLevel1();
        Commands.Run("tap");
        // One bubz collected and no stars, so the time-out is a loss.
        HitWhenReady("ItemBubz");
        WaitForTimeOut();
        Assert.Equal("sound_lose", LastSound);
        // Even on a loss the perfect and intact bonuses are added first: 6000 gives three stars
        // and three bubz on top of the one collected.
        Commands.Run("wait 4.4");
        Assert.Equal(2000 + 4000, Hud.Score);
        Assert.Equal(3, Hud.NumStars);
        Assert.Equal(1 + 3, Hud.GetBubz);

        // They are then taken back: score, stars and zeep return to zero and only the collected
        // bubz stays. Nothing is saved for level 1 and no zeep particle flies, but the bubz
        // particle does.
        Commands.Run("wait 2.2");
        Assert.Equal(0, Hud.Score);
        Assert.Equal(0, Hud.NumStars);
        Assert.Equal(1, Hud.GetBubz);
        Assert.Equal(0, Hud.GetZeep);
        Commands.Run("wait 0.5");
        Assert.Equal("TRY AGAIN", Shown("Canvas/EndPopup/Title"));
        Assert.Equal(0, PZ_DatasController.RetrieveIntValue(Prefix, "keyStarsLevel1"));
        Assert.Null(Game.transform.Find("Particles/ParticleZeep(Clone)"));
        Assert.Contains("last sound_bubz", Commands.Run("wait 0.8"));
    }

    [Fact]
    public void LevelConfigs_EveryLevelFrom1To63StartsWithItsOwnRow()
    {
        // StartGame with each level's star rewards must show that level's row of the config file:
        // its number, its goal, and its duration as minutes'seconds, e.g. 35 gives 0'35.
        Launch(1);
        JArray rows = JArray.Parse(Resources.Load<TextAsset>("Games/SplashEscape/configs/config").text);
        for (int level = 1; level <= 63; level++)
        {
            Game.StartGame(level, PZ_PlayFabController.GetStarsZeep(level), 0, PZ_PlayFabController.GetStarsBubz(level), 0);
            // Single fails if a level has no row or has two.
            JToken row = rows.Single(r => (int)r["level"] == level);
            int duration = (int)row["duration"];
            Assert.Equal("LEVEL " + level.ToString("d2"), Shown("Canvas/HUD/Level"));
            Assert.Equal("0/" + (int)row["goal"], Shown("Canvas/HUD/Goal"));
            Assert.Equal(duration / 60 + "'" + (duration % 60).ToString("d2"), Shown("Canvas/HUD/Time"));
        }
    }
}
