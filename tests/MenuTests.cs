using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The splash, the menu scene and its settings, the save file, music, sign-in and ads.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// First throws when no object carries the name, so a missing object fails the test at once.
    /// When names are duplicated, the earliest object in Host.Objects is used.
    /// </summary>
    static GameObject Named(string name) => Host.Objects.First(o => o.name == name);

    static bool Shown(string name) => Named(name).activeSelf;

    /// <summary>
    /// An LED counts only if its colour equals OnColor in all four channels exactly. Color has no
    /// Equals override, so the struct's field-by-field comparison applies, and an LED part way
    /// through a fade counts as unlit.
    /// </summary>
    static int Lit(string name)
    {
        LEDScore led = Named(name).GetComponent<LEDScore>();
        return led.LEDS.Count(i => i.color.Equals(led.OnColor));
    }

    /// <summary>Loads the menu and waits until any slide-in is over.</summary>
    static MenuController Menu()
    {
        Load("Menu3");
        Host.Run(2);
        return Find<MenuController>();
    }

    /// <summary>
    /// Reads the stored state, puts scores[i] into slot i, sets both level counters, then saves, so
    /// the next scene reads this progress. SaveProgress(2, 1, 2000) gives slot 0 the score 2000,
    /// CurrentLevel 2 and LastLevel 1.
    /// </summary>
    static void SaveProgress(int current, int last, params int[] scores)
    {
        Save.LoadDefault();
        for (int i = 0; i < scores.Length; i++)
            Save.Scores[i] = scores[i];
        Save.CurrentLevel = current;
        Save.LastLevel = last;
        Save.TutorialPlayed = Save.EasySparked = true;
        Save.AskToLogin = false; // sign-in would save the state too
        Save.SaveGameDefault();
    }

    static void Press(KeyCode key, float wait = 2)
    {
        Host.PressKey(key);
        Host.Run(wait);
    }

    [Fact]
    public void SplashFadesInTheLogoThenToBlackAndLoadsTheMenu()
    {
        Load("Splash");
        Image logo = Named("Logo").GetComponent<Image>(), overlay = Named("Overlay").GetComponent<Image>();
        // Load already ran 0.1 s, so the logo is checked about 0.4 s in, mid-fade. At 1.4 s it is
        // fully in while the overlay is still clear, at 1.9 s the overlay is half dark on the
        // splash, and by 2.4 s the menu has replaced it.
        Host.Run(0.3f);
        Assert.InRange(logo.color.a, 0.2f, 0.8f);
        Host.Run(1);
        Assert.True(logo.color.a > 0.95f);
        Assert.Equal(0, overlay.color.a);
        Host.Run(0.5f);
        Assert.InRange(overlay.color.a, 0.2f, 0.8f);
        Assert.Equal("Splash", Scene);
        Host.Run(0.5f);
        Assert.Equal("Menu3", Scene);
        Assert.NotNull(Find<MenuController>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MenuSlidesBetweenScreensEscapeStepsBackAndQuits()
    {
        MenuController menu = Menu();
        Transform move = menu.MenuMovement.transform;
        // Screens map to MenuMovement positions one 1920x1080 screen apart: 0 at (0, 0), 1 at
        // (-1920, 0), 3 at (0, -1080) and 4 at (-1920, -1080).
        menu.MoveToMenu(3);
        Host.Run(2);
        Assert.Equal(new Vector3(0, -1080, 0), move.localPosition);
        Press(KeyCode.Escape); // 3 goes back to 1
        Assert.Equal(new Vector3(-1920, 0, 0), move.localPosition);
        Press(KeyCode.Escape);
        Assert.Equal(Vector3.zero, move.localPosition);
        menu.MoveToMenu(4);
        Host.Run(2);
        Assert.Equal(new Vector3(-1920, -1080, 0), move.localPosition);
        Press(KeyCode.Escape); // 4 goes back to 0
        Assert.Equal(Vector3.zero, move.localPosition);
        Assert.False(Host.QuitRequested);
        Press(KeyCode.Escape, 0.1f);
        Assert.True(Host.QuitRequested);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LevelListShowsScoresNewLevelsAndSparksOnce()
    {
        // With CurrentLevel 2 and LastLevel 1, the test expects Hard to spark and be selectable
        // and Master to stay hidden. Medium's slot holds 0, so it reads -NEW-.
        SaveProgress(2, 1, 2000);
        Menu();
        Assert.Equal("2000", Named("HighScore Easy").GetComponent<Text>().text);
        Text medium = Named("HighScore Medium").GetComponent<Text>();
        Assert.Equal("-NEW-", medium.text);
        // The -NEW- label blinks by toggling enabled, so half a second later its state must
        // differ.
        bool visible = medium.enabled;
        Host.Run(0.5f);
        Assert.NotEqual(visible, medium.enabled);
        Assert.True(Shown("Sparks Hard"));
        Assert.False(Shown("Sparks Medium"));
        Assert.True(Shown("Select Hard"));
        Assert.False(Shown("Select Master"));
        // The menu stores LastLevel 2 once it has shown Hard, so the second Menu() shows Hard
        // without sparks.
        Assert.Equal(2, Saved().LastLevel);
        Menu();
        Assert.True(Shown("Select Hard"));
        Assert.False(Shown("Sparks Hard"));
        // Back from a level, a screen button pressed during the slide-up still lets the new level spark.
        SaveProgress(3, 2, 2000);
        Load("Menu3");
        // Load runs only 0.1 s, so this move lands while the menu is still sliding in.
        Find<MenuController>().MoveToMenu(1);
        Host.Run(2);
        Assert.True(Shown("Select Master"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LevelButtonStartsTheLevelOnlyFromTheMainScreen()
    {
        MenuController menu = Menu();
        menu.MoveToMenu(2);
        Host.Run(2);
        menu.PlayEasy();
        Host.Run(3);
        Assert.Equal("Menu3", Scene);
        menu.MoveToMenu(0);
        Host.Run(2);
        menu.PlayEasy();
        Host.Run(0.5f);
        // From screen 0, PlayEasy first slides the menu down by more than 200 units within 0.5 s,
        // and only then loads Easy.
        Assert.True(menu.MenuMovement.transform.localPosition.y < -200);
        Host.Run(2);
        Assert.Equal("Easy", Scene);
        Assert.NotNull(Find<ElectricSprite>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SoundToggleIsSavedAndIconsLedAndMusicFollow()
    {
        MenuController menu = Menu();
        AudioManager music = Find<AudioManager>();
        Assert.True(Shown("MusicOn"));
        Assert.False(Shown("MusicOff"));
        // With sound on, all four LEDs of the sound meter are lit. Each ToggleMute flips them, the
        // icons, the volumes and the Sound flag, which is reread from the file.
        Assert.Equal(4, Lit("SoundLED Lights"));
        Assert.Equal(1f, music.MainMusic.volume);
        menu.ToggleMute();
        Host.Run(0.5f);
        Assert.False(Saved().Sound);
        Assert.False(Shown("MusicOn"));
        Assert.True(Shown("MusicOff"));
        Assert.Equal(0, Lit("SoundLED Lights"));
        Assert.Equal(0f, music.MainMusic.volume);
        Assert.Equal(0f, music.IntroMusic.volume);
        menu.ToggleMute();
        Host.Run(0.5f);
        Assert.True(Saved().Sound);
        Assert.True(Shown("MusicOn"));
        Assert.Equal(4, Lit("SoundLED Lights"));
        Assert.Equal(1f, music.MainMusic.volume);
        Assert.Empty(Host.Errors);
    }

    /// <summary>Frames for a second; how often the object was switched on or off.</summary>
    static int Blinks(string name)
    {
        GameObject go = Named(name);
        int toggles = 0;
        bool last = go.activeSelf;
        for (int i = 0; i < 60; i++)
        {
            Host.Frame();
            // Each change of activeSelf between consecutive frames counts as one toggle, whether
            // on or off.
            toggles += go.activeSelf != last ? 1 : 0;
            last = go.activeSelf;
        }
        Assert.False(go.activeSelf);
        return toggles;
    }

    [Fact]
    public void UnlockAllAndClearSaveBlinkTheirMessages()
    {
        SaveProgress(1, 1, 2000);
        MenuController menu = Menu();
        menu.MoveToMenu(1);
        Host.Run(2);
        menu.UnlockAllLevels();
        // Between three and six switches within 60 frames counts as a blink.
        Assert.InRange(Blinks("LvlUnlockMessage"), 3, 6);
        Assert.Equal(5, Saved().CurrentLevel);
        Assert.False(Shown("Select EndlessMaster")); // lit only once back on the main screen
        menu.MoveToMenu(0);
        Host.Run(2);
        Assert.True(Shown("Select EndlessMaster"));
        menu.ClearSave();
        Assert.InRange(Blinks("SaveClearMessage"), 3, 6);
        Host.Run(2);
        // After clearing, the menu rests on screen 1 at (-1920, 0), and the file holds level 0 and
        // no Easy score.
        Assert.Equal(new Vector3(-1920, 0, 0), menu.MenuMovement.transform.localPosition);
        Assert.Equal(0, Saved().CurrentLevel);
        Assert.Equal(0, Saved().Scores[0]);
        Assert.False(Shown("Select Easy"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SaveFileIsEncryptedAndLoadedAtStart()
    {
        Save.LoadDefault();
        Save.SetScore("Easy", 2500, true);
        Save.Sound = false;
        Save.SetAdsDisabled(true);
        string text = File.ReadAllText(Path.Combine(Application.persistentDataPath, "CurrentSave"));
        // The file must contain neither the field name Scores nor the value 2500 as plain text,
        // which is how the test tells it is encrypted.
        Assert.DoesNotContain("Scores", text);
        Assert.DoesNotContain("2500", text);
        // Clearing the private static gamestate drops the cached state, so the menu must load
        // everything back from the encrypted file. SetScore on Easy is expected to have raised
        // CurrentLevel to 1.
        typeof(GameSaveState).GetField("gamestate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Menu();
        Assert.Equal("2500", Named("HighScore Easy").GetComponent<Text>().text);
        Assert.Equal(1, Save.CurrentLevel);
        Assert.False(Save.Sound);
        Assert.True(Save.AdsDisabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MusicPlaysIntroThenMainAndCrossfadesToDarkWhileHurt()
    {
        Load("Easy");
        AudioManager music = Find<AudioManager>();
        ElectricSprite player = Find<ElectricSprite>();
        Host.Run(0.5f);
        Assert.True(music.IntroMusic.isPlaying);
        Host.Run(8);
        Assert.False(music.IntroMusic.isPlaying);
        Assert.True(music.MainMusic.isPlaying && music.DarkMusic.isPlaying);
        Assert.Equal(0f, music.DarkMusic.volume);
        for (int i = 0; i < 3; i++)
            player.TakeDamage(); // health 2 -> 5
        Host.Run(1);
        // One second after the damage, the dark track is part way up. By 2.5 s the crossfade is
        // complete, with dark at 1 and main at 0.
        Assert.InRange(music.DarkMusic.volume, 0.2f, 0.8f);
        Host.Run(1.5f);
        Assert.Equal(1f, music.DarkMusic.volume);
        Assert.Equal(0f, music.MainMusic.volume);
        player.Heal(2);
        Host.Run(2.5f);
        Assert.Equal(0f, music.DarkMusic.volume);
        Assert.Equal(1f, music.MainMusic.volume);
        // With Sound off, every track must stay at 0 even while the spark is hurt.
        Save.Sound = false;
        player.TakeDamage();
        player.TakeDamage();
        Host.Run(2.5f);
        Assert.Equal(0f, music.IntroMusic.volume);
        Assert.Equal(0f, music.MainMusic.volume);
        Assert.Equal(0f, music.DarkMusic.volume);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SignInButtonsAchievementsAndScoreUpload()
    {
        Menu();
        PlayGamesSignin signin = Find<PlayGamesSignin>();
        Assert.True(Shown("SignOutButton"));
        Assert.False(Shown("SignInButton"));
        signin.SignOut();
        Host.Frame();
        Assert.True(Shown("SignInButton"));
        Assert.False(Shown("SignOutButton"));
        signin.SignIn();
        Host.Frame();
        Assert.True(Shown("SignOutButton"));
        signin.ShowAchievements();
        signin.ShowAllLeaderboard();
        // The Play Games label shows that these requests went through PlayGamesPlatform rather
        // than the plain Social platform.
        Assert.Contains("Play Games: ShowAchievementsUI()", Log);
        Assert.Contains("Play Games: ShowLeaderboardUI()", Log);

        Load("Easy");
        Find<ElectricSprite>().AddScore(1200);
        Host.Run(0.5f);
        // Escape leaves the level within three seconds and reports the 1200 points to the easy
        // leaderboard id on the way.
        Press(KeyCode.Escape, 3);
        Assert.Contains("Play Games: ReportScore(YOUR_EASY_LEADERBOARD_ID, 1200)", Log);
        Assert.Equal("Menu3", Scene);

        Environment.SetEnvironmentVariable("PLAYGAMES_SIGNIN", "fail");
        Find<PlayGamesSignin>().SignIn();
        Host.Frame();
        Assert.True(Shown("SignInButton"));
        // A failed sign-in keeps the sign-in button and saves AskToLogin as false.
        Assert.False(Saved().AskToLogin);

        // A launch without automatic sign-in: the button signs in to Play Games.
        Environment.SetEnvironmentVariable("PLAYGAMES_SIGNIN", null);
        Host.Reset();
        Menu();
        Find<PlayGamesSignin>().SignIn();
        Find<PlayGamesSignin>().ShowAllLeaderboard();
        Assert.Equal("Play Games: ShowLeaderboardUI()", Log.Last());
        // The leaderboard button alone, on a launch without automatic sign-in, shows it on Play Games.
        Save.SetLoginSetting(false);
        Host.Reset();
        Menu();
        Find<PlayGamesSignin>().ShowAllLeaderboard();
        Assert.Equal("Play Games: ShowLeaderboardUI()", Log.Last());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AdShownOnQuitWhenDueButNotWhenDisabled()
    {
        Menu();
        Assert.True(Shown("AdDisableButton"));
        Assert.False(Shown("DonateButton"));
        // With a 1 s interval, an ad is due by the time Escape leaves the level. Assert.Single
        // with a value demands that exactly one log entry match.
        AddSystem.Singleton.BetweenAdTime = 1;
        Load("Easy");
        Press(KeyCode.Escape, 3);
        Assert.Single(Log, "Advertisement: an ad was shown");
        Assert.Equal("Menu3", Scene);

        Save.SetAdsDisabled(true);
        Host.Frame();
        Assert.True(Shown("DonateButton"));
        Assert.False(Shown("AdDisableButton"));
        Load("Easy");
        Host.Run(1.5f);
        Press(KeyCode.Escape, 3);
        Assert.Single(Log, "Advertisement: an ad was shown");
        Assert.Equal("Menu3", Scene);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ScreenFittingAndEffects()
    {
        Environment.SetEnvironmentVariable("UNITY_SCREEN", "1440x1080"); // 4:3 widens the view
        Load("Splash");
        // At 4:3 the camera widens to 5 * (16/9) / (4/3) = 6.667, compared to three decimals, and
        // the canvas matches width (0). At 21:9 the size stays 5 and the canvas matches height
        // (1).
        Assert.Equal(5f * (16f / 9f) / (4f / 3f), Camera.main.orthographicSize, 3);
        Assert.Equal(0f, Find<CanvasScaler>().matchWidthOrHeight);
        Environment.SetEnvironmentVariable("UNITY_SCREEN", "2520x1080"); // 21:9 matches height
        Load("Splash");
        Assert.Equal(5f, Camera.main.orthographicSize);
        Assert.Equal(1f, Find<CanvasScaler>().matchWidthOrHeight);
        Environment.SetEnvironmentVariable("UNITY_SCREEN", null);

        Load("Menu3");
        Transform clock = Named("Clock").transform, pulse = Named("PlayPulse").transform;
        var ys = new List<float>();
        var scales = new List<float>();
        for (int i = 0; i < 90; i++)
        {
            Host.Frame();
            ys.Add(clock.localPosition.y);
            scales.Add(pulse.localScale.x);
        }
        Assert.Equal(-20f, ys.Min());
        Assert.Equal(20f, ys.Max());
        Assert.InRange(scales.Max(), 1.19f, 1.22f);
        Assert.True(scales.Last() < scales.Max()); // shrinking again after the top

        Load("Easy");
        ElectricSprite player = Find<ElectricSprite>();
        ProximityBurst burst = Find<ProximityBurst>();
        Host.Click(Scenes.StartExit);
        Host.Run(2);
        float x = player.transform.position.x;
        Assert.True(x > 2);
        // The background scrolls at half the spark's x and wraps every 20 units. For x = 6 this
        // gives -((6 + 4) * 0.5 % 20) = -5.
        Assert.Equal(-((x + 4) * 0.5f % 20), Named("Background").transform.localPosition.x, 3);
        Assert.Equal(1f, burst.Ps1.startColor.r); // below goal 1 + 500: red
        player.AddScore(2100);
        Host.Frame();
        Assert.Equal(1f, burst.Ps1.startColor.g);
        player.AddScore(1500);
        Host.Frame();
        Assert.Equal(1f, burst.Ps2.startColor.b);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MenuLedsFillEachGoalBandClamped()
    {
        // Medium 1125 fills 3/4 of the first band; Hard 4125 two bands and 3/4 of the third;
        // HardEndless 4500 with goals 3000 6000 9000.
        SaveProgress(5, 5, 0, 1125, 4125, 0, 4500);
        // Slots 0 to 4 hold 0, 1125, 4125, 0 and 4500, with four LEDs per band. HardEndless fills
        // the 0 to 3000 band (4 LEDs) and half of the 3000 to 6000 band (2 LEDs).
        Menu();
        Assert.Equal(new[] { 3, 0, 0 }, new[] { Lit("LED Medium 0"), Lit("LED Medium 1"), Lit("LED Medium 2") });
        Assert.Equal(new[] { 4, 4, 3 }, new[] { Lit("LED Hard 0"), Lit("LED Hard 1"), Lit("LED Hard 2") });
        Assert.Equal(new[] { 4, 2, 0 }, new[] { Lit("LED HardEndless 0"), Lit("LED HardEndless 1"), Lit("LED HardEndless 2") });
        // The endless entry reads -NEW- with a trailing space, unlike the level list's -NEW-.
        Assert.Equal("-NEW- ", Named("HighScore EndlessMaster").GetComponent<Text>().text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AdsAreDueOnlyStrictlyAfterTheInterval()
    {
        Load("Menu3");
        AddSystem ads = AddSystem.Singleton;
        Host.Run(0.5f);
        // Setting the interval to exactly the time since the last ad makes this check the equality
        // case.
        ads.BetweenAdTime = Time.time - Get<float>(ads, "timeOfLastAd");
        Assert.False(ads.OkToShowAd()); // exactly the interval is not yet enough
        Host.Frame();
        Assert.True(ads.OkToShowAd());
        ads.ShowedAd();
        // ShowedAd restarts the interval. At 0.05 s short of it no ad is due, and at 0.05 s past
        // it one is.
        Host.Run(ads.BetweenAdTime - 0.05f);
        Assert.False(ads.OkToShowAd());
        Host.Run(0.1f);
        Assert.True(ads.OkToShowAd());
        Assert.Empty(Host.Errors);
    }
}
