/*
 * Drives the main menu, its settings and level loading through Game.Do clicks, Escape presses and
 * slider moves. The tests then check which screens exist, what the save file holds, the lines and
 * quit request Host records, and player and sound values. MenuTests.Menu opens the menu with given
 * settings and leaves the level select if the menu opens there. SettingsTests and LoadingTests
 * reuse it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>The main menu on its main screen (a second visit opens on the level select).</summary>
    internal static void Menu(string language = "English", float sfx = 1f, float music = 0.5f, float sensitivity = 0.8f)
    {
        Game.Start("MainMenu", language: language);
        // These are set in memory after Start has written the save, so the settings screen shows
        // them while save.dat still holds Start's values.
        SaveManager.VolumeSfx = sfx;
        SaveManager.VolumeMusic = music;
        SaveManager.Sensitivity = sensitivity;
        Host.Run(1.5f);
        // Escape from LevelSelect brings back the main screen, so every caller begins on
        // MainScreen.
        if (Game.Active("LevelSelect")) Game.Do("key Escape", "wait 1");
    }

    [Fact]
    public void ButtonsReachEachScreenAndEscapeLeadsBack()
    {
        Menu();
        // Each button must replace MainScreen with its own screen, and Escape must restore
        // MainScreen before the next pair is tried.
        foreach (var (button, screen) in new[] { ("PlayButton", "LevelSelect"), ("CollectionButton", "Collection"), ("CreditsButton", "Credits"), ("MoreGamesButton", "MoreGames"), ("SettingsButton", "Settings") })
        {
            Game.Do("click " + button, "wait 1");
            Assert.True(Game.Active(screen), screen);
            Assert.False(Game.Active("MainScreen"), button);
            Game.Do("key Escape", "wait 1");
            Assert.True(Game.Active("MainScreen"), "back from " + screen);
        }
        // Escape on the main screen opens ExitDialog. Cancel closes it, while Exit sets
        // Host.QuitRequested.
        Game.Do("key Escape", "wait 1");
        Assert.True(Game.Active("ExitDialog"));
        Assert.Equal("Do you want to leave the game?", Game.Label("ExitQuestion"));
        Game.Do("click Cancel", "wait 0.2");
        Assert.True(Game.Active("MainScreen"));
        Game.Do("key Escape", "wait 1", "click Exit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void EscapeInTheCollectionClosesTheDescriptionFirst()
    {
        Menu();
        Game.Do("click CollectionButton", "wait 1", "click Item_locket");
        Assert.True(Game.Active("ItemDescription"));
        Game.Do("key Escape", "wait 1");
        Assert.False(Game.Active("ItemDescription"));
        Assert.True(Game.Active("Collection"));
        Game.Do("key Escape", "wait 1");
        Assert.True(Game.Active("MainScreen"));
    }

    [Fact]
    public void RateMarksRatedAndLinksOpen()
    {
        Menu();
        // Rated is cleared in memory, so the true value in the save can only come from the click.
        SaveManager.Rated = false;
        Game.Do("click RateButton", "click LinkButton");
        Assert.Contains("\"Rated\":true", Game.SaveFile);
        // The links are checked through the OpenURL lines Host records.
        Assert.Contains("OpenURL https://example.com/rate", Host.Lines);
        Assert.Contains("OpenURL https://example.com/community", Host.Lines);
    }

    [Fact]
    public void TheMoreGamesPanelSlidesOutAndBack()
    {
        Menu();
        var panel = Game.Named("MorePanel").transform;
        Game.Do("wait 4.5");
        // If the panel is below x 300 after 4.5 seconds, one click brings it to 400. Another click
        // moves it to 250, and four seconds later it is back at 400 without a click.
        if (panel.localPosition.x < 300) Game.Do("click MoreButton", "wait 1");
        Assert.Equal(400f, panel.localPosition.x, 1);
        Game.Do("click MoreButton", "wait 1");
        Assert.Equal(250f, panel.localPosition.x, 1);
        Game.Do("wait 4");
        Assert.Equal(400f, panel.localPosition.x, 1);
    }

    [Fact]
    public void TheSecondVisitOpensOnTheLevelSelect()
    {
        Menu();
        // Menu has already loaded MainMenu once in this run, so this load opens on LevelSelect
        // without MainScreen.
        Game.Start("MainMenu");
        Host.Run(1.5f);
        Assert.True(Game.Active("LevelSelect"));
        Assert.False(Game.Active("MainScreen"));
    }
}

public class SettingsTests
{
    static float Slider(string name) => Game.Named(name).GetComponent<UISlider>().value;

    [Fact]
    public void ApplyStoresTheSlidersAndCancelRestoresThem()
    {
        MenuTests.Menu(sfx: 0.6f, music: 0.4f, sensitivity: 0.55f);
        Game.Do("click SettingsButton", "wait 1");
        Assert.Equal(0.6f, Slider("SfxSlider"), 3);
        Assert.Equal(0.4f, Slider("MusicSlider"), 3);
        // The stored sensitivity of 0.55 shows as 0.5 on its slider, while both volumes show
        // exactly as stored.
        Assert.Equal(0.5f, Slider("SensitivitySlider"), 3);

        var sfx = Game.Named("SfxSlider").GetComponent<UISlider>();
        var music = Game.Named("MusicSlider").GetComponent<UISlider>();
        // Apply saves the slider values as they stand; sensitivity 1 is written as 1.
        Game.Do("slide SfxSlider 0.2", "slide MusicSlider 0.9", "slide SensitivitySlider 1", "click Apply", "wait 1");
        Assert.True(Game.Active("MainScreen"));
        Assert.Contains("\"VolumeSfx\":0.2", Game.SaveFile);
        Assert.Contains("\"VolumeMusic\":0.9", Game.SaveFile);
        Assert.Contains("\"Sensitivity\":1", Game.SaveFile);
        Assert.Equal(0.2f, SoundManager.GetVolumeSFX(), 3);

        // Cancel keeps the applied 0.2 on the SFX slider and in the save. Escape does the same for
        // music, keeping 0.9 and returning to MainScreen.
        Game.Do("click SettingsButton", "wait 1", "slide SfxSlider 0.7", "click Cancel", "wait 1");
        Assert.Equal(0.2f, sfx.value, 3);
        Assert.Contains("\"VolumeSfx\":0.2", Game.SaveFile);
        Game.Do("click SettingsButton", "wait 1", "slide MusicSlider 0.1", "key Escape", "wait 1");
        Assert.Equal(0.9f, music.value, 3);
        Assert.True(Game.Active("MainScreen"));
    }

    [Fact]
    public void ApplyInALevelSetsThePlayersSensitivity()
    {
        Game.Level();
        // Escape in a level opens the pause menu, whose SettingsButton leads to the same sliders.
        Game.Do("key Escape", "click SettingsButton");
        var sensitivity = Game.Named("SensitivitySlider").GetComponent<UISlider>();
        Game.Do("slide SensitivitySlider 0", "click Apply");
        // A slider at 0 gives the player a Sensitivity of 0.1, not 0. After Apply, the pursuer's
        // noise source has volume 0.
        Assert.Equal(0.1f, Game.Find<PlayerMovementController>().Sensitivity, 3);
        Assert.Equal(0f, Game.Find<SlenderAI>().NoiseAS.volume);
        // Escape without Apply leaves the slider at 0 and returns to PauseMenu.
        Game.Do("click SettingsButton", "slide SensitivitySlider 1", "key Escape");
        Assert.Equal(0f, sensitivity.value, 3);
        Assert.True(Game.Active("PauseMenu"));
    }
}

public class LoadingTests
{
    [Fact]
    public void TheLevelButtonFlashesAndTheLoaderShowsAHintInTheSystemLanguage()
    {
        MenuTests.Menu("Russian");
        Game.Do("click PlayButton", "wait 1", "click Level1");
        // WhiteFlash exists right after the click and is gone 0.2 seconds later; LoadScene is up
        // 0.5 seconds after that.
        Assert.True(Game.Active("WhiteFlash"));
        Game.Do("wait 0.2");
        Assert.False(Game.Active("WhiteFlash"));
        Game.Do("wait 0.5");
        Assert.Equal("LoadScene", Application.loadedLevelName);
        Game.Do("wait 0.1");
        var table = new System.Xml.XmlDocument();
        table.LoadXml(Scenes.Table.text);
        // The Hint label must equal the Russian Text of some Item whose Key starts with Hint_ in
        // the XML held by Scenes.Table.
        var hints = table.SelectNodes("//Item[starts-with(@Key,'Hint_')]/Text[@Language='Russian']").Cast<System.Xml.XmlNode>().Select(n => n.InnerText);
        Assert.Contains(Game.Label("Hint"), hints);
        Game.Do("wait 1.2");
        Assert.Equal("Antehall Scene", Application.loadedLevelName);
    }
}
