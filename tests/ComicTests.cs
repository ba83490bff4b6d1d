/*
 * Plays the opening comic scene and checks how its panels, skip button, narration clip and the
 * scene that follows depend on the tutorial flag and the language given to Game.Start.
 */
using UnityEngine;
using Xunit;

public class ComicTests
{
    /// <summary>
    /// Builds the object name from the index, so Panel(2) reads Comic2Panel; when no object has
    /// that name, Named returns null and the GetComponent call throws.
    /// </summary>
    static UISprite Panel(int i) => Game.Named("Comic" + i + "Panel").GetComponent<UISprite>();

    [Fact]
    public void PanelsFadeInTurnAndTheTutorialLevelFollowsForNewPlayers()
    {
        Game.Start(Scenes.First, tutorialCompleted: false);
        Host.Run(1.5f);
        Assert.Equal("Comics", Application.loadedLevelName);
        Assert.Equal(1f, Panel(1).alpha);
        Assert.Equal(0f, Panel(2).alpha);
        Assert.False(Game.Active("Skip"));
        Assert.False(Game.Active("Loading"));

        Game.Do("click Next", "wait 2.2");
        Assert.Equal(0f, Panel(1).alpha);
        Assert.Equal(1f, Panel(2).alpha);
        // Three Next clicks in all pass the last panel, and a new player goes through LoadScene to
        // Antehall Scene rather than to the menu.
        Game.Do("click Next", "wait 2.2", "click Next", "wait 1.2");
        Assert.Equal("LoadScene", Application.loadedLevelName);
        Game.Do("wait 1.5");
        Assert.Equal("Antehall Scene", Application.loadedLevelName);
    }

    [Fact]
    public void ReturningPlayersMaySkipToTheMainMenu()
    {
        Game.Start(Scenes.First, language: "Russian");
        Game.Do("wait 3.5");
        Assert.Equal("Comics1Rus", Game.Named("Comic1Panel").GetComponent<AudioSource>().clip.name);
        Assert.True(Game.Active("Skip"));
        Game.Do("click Skip", "wait 2.5");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void TheComicEndsByItselfAfterItsDuration()
    {
        Game.Start(Scenes.First);
        // Waiting 39 seconds still leaves the comic up; MainMenu is only seen after 1.5 seconds
        // more.
        Game.Do("wait 39");
        Assert.Equal("Comics", Application.loadedLevelName);
        Game.Do("wait 1.5");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
