/*
 * Drives a loaded level through simulated taps, drags, key presses and waits, then checks the
 * player's state and the HUD that shows it. Each test starts its own level or scene through the
 * Game helpers. Results are read back through Player, which looks up the current PlayerScript
 * afresh on every access. PauseTests checks that Escape and the pause buttons toggle the paused
 * flag and swap the visible panels, and that the menu button leaves the level for LoadScene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayingTests
{
    /// <summary>
    /// Expression-bodied, so each read searches again and, after another Game.Level call, finds the
    /// player of the new level.
    /// </summary>
    static PlayerScript Player => Game.Find<PlayerScript>();

    [Fact]
    public void TapsPickUpWhatIsInReach()
    {
        // A known spread: in some, a heal stands beside the stalker, who kills a player stepping up to it.
        Random.InitState(1);
        Game.Level();
        var keys = Object.FindObjectsOfType<KeyScript>();
        // A tap from 3 units away collects nothing, while one from 1.2 units collects the key, so
        // the pickup reach lies between those two distances.
        Game.TapFrom(keys[0].transform.position, 3f);
        Assert.Equal(0, Player.Keys);
        Game.TapFrom(keys[0].transform.position, 1.2f);
        Assert.Equal(1, Player.Keys);
        // The key disappears only after a short delay, hence the wait; a destroyed Unity object
        // converts to false, which is what the assert relies on.
        Game.Do("wait 0.1");
        Assert.False(keys[0]);
        Assert.Equal("1/3", Game.Label("KeysLabel"));
        Assert.Equal("Keys found: 1", Game.Label("KeyCount"));
        Game.Do("wait 1");
        Assert.True(Game.Active("KeyIcon"));

        var heals = Object.FindObjectsOfType<HealScript>();
        // Heals add 25 but stop at 100: 50 becomes 75, while 90 becomes 100 rather than 115.
        Player.Hp = 50;
        Game.TapFrom(heals[0].transform.position, 1.2f);
        Assert.Equal(75, Player.Hp);
        Player.Hp = 90;
        Game.TapFrom(heals[1].transform.position, 1.2f);
        Assert.Equal(100, Player.Hp);

        var item = Game.Find<CollectItemScript>();
        Game.TapFrom(item.transform.position, 1.2f);
        // The collect item is handed to the player as the same instance and is deactivated rather
        // than destroyed.
        Assert.Same(item, Player.GetCollectItem);
        Assert.False(item.gameObject.activeSelf);
        Game.Do("wait 0.1");
        Assert.Equal("1/1", Game.Label("ItemLabel"));
    }

    [Fact]
    public void TheKeyCountTextIsTranslated()
    {
        // Loads the scene directly with Russian selected and runs 0.2 s before looking for a key
        // to tap.
        Game.Start("Antehall Scene", language: "Russian");
        Host.Run(0.2f);
        Game.TapFrom(Game.Find<KeyScript>().transform.position, 1.2f);
        Game.Do("wait 0.1");
        Assert.Equal("Найдено ключей: 1", Game.Label("KeyCount"));
    }

    [Fact]
    public void HpDrainsWhileUnpausedAndTheHudFlashesLow()
    {
        Game.Level();
        Player.Hp = 20;
        float red = 0;
        var heart = Game.Named("GUI").GetComponent<AudioSource>();
        // Steps single frames, at most 250, until the heartbeat clip starts, keeping the highest
        // alpha the red backing reached on the way; that peak must fall between 0.7 and 0.81.
        for (int frame = 0; frame < 250 && !heart.isPlaying; frame++)
        {
            Host.Frame();
            red = Mathf.Max(red, Game.Named("HpRedBack").GetComponent<UISprite>().color.a);
        }
        Assert.Equal("HeartBeating", heart.clip.name);
        Assert.InRange(red, 0.7f, 0.81f);

        // After 3 s of play a fresh level must show 96 to 98 hp, and the label must print the same
        // value over 100.
        Game.Level();
        Game.Do("wait 3");
        Assert.InRange(Player.Hp, 96, 98);
        Assert.Equal(Player.Hp + "/100", Game.Label("HpLabel"));
        // Escape pauses, and the 1.1 s wait lets the pause settle before hp is sampled; over 5
        // paused seconds hp must hold, then drop again once Escape resumes play.
        Game.Do("key Escape", "wait 1.1");
        var hp = Player.Hp;
        Game.Do("wait 5");
        Assert.Equal(hp, Player.Hp);
        Game.Do("key Escape", "wait 1.1");
        Assert.True(Player.Hp < hp);

    }

    [Fact]
    public void TheLeftThumbWalksAndTheRightThumbLooks()
    {
        Game.Level();
        Game.Do("wait 5.5");
        var start = Player.transform.position;
        // Drags on the left side move the player forward along z. Drags at x 1000 turn the view
        // instead: 100 pixels sideways give about 43 degrees of yaw, and 50 pixels vertically
        // about 21 degrees of camera pitch.
        Game.Do("drag 200 200 200 400 0.5");
        Assert.True(Player.transform.position.z - start.z > 0.5f);
        Game.Do("drag 1000 300 1100 300 0.1");
        Assert.InRange(Player.transform.eulerAngles.y, 40f, 46f);
        Game.Do("drag 1000 300 1000 250 0.1");
        Assert.InRange(Game.Named("PlayerCamera").transform.localEulerAngles.x, 20f, 23f);
        // With ViewAngle set to 45, a further 200-pixel drag would pass that limit, so the pitch
        // must stop at 45.
        Player.GetComponent<PlayerMovementController>().ViewAngle = 45f;
        Game.Do("drag 1000 250 1000 50 0.1");
        Assert.InRange(Game.Named("PlayerCamera").transform.localEulerAngles.x, 44.9f, 45.1f);
    }

    [Fact]
    public void ThePlayerSpeaksAndBreathes()
    {
        Game.Level();
        Game.Do("wait 2.2");
        // AS2 first plays a clip whose name starts with GG, then, two seconds later, the breathing
        // clip.
        var voice = Player.AS2;
        Assert.True(voice.isPlaying);
        Assert.StartsWith("GG", voice.clip.name);
        Game.Do("wait 2");
        Assert.True(voice.isPlaying);
        Assert.Equal("backgroundBreath", voice.clip.name);
    }
}

public class PauseTests
{
    [Fact]
    public void EscapePausesAndResumes()
    {
        Game.Level();
        Game.Do("key Escape");
        Assert.True(Game.Find<LvlMainScript>().Paused);
        Assert.True(Game.Active("PauseMenu"));
        Assert.False(Game.Active("GUI"));
        Game.Do("key Escape");
        Assert.False(Game.Find<LvlMainScript>().Paused);
        Assert.True(Game.Active("GUI"));
        // The on-screen Pause and Resume buttons flip the same flag that Escape does.
        Game.Do("click Pause");
        Assert.True(Game.Find<LvlMainScript>().Paused);
        Game.Do("click Resume");
        Assert.False(Game.Find<LvlMainScript>().Paused);
        Game.Do("key Escape", "click MenuButton", "wait 0.1");
        Assert.Equal("LoadScene", Application.loadedLevelName);
    }
}
