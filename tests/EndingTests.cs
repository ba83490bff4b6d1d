/*
 * Tests for the pursuer, the scares and both level endings, each on a fresh level, checking scene
 * objects, labels, the save file and Host's error list. StalkerTests covers the kill when the
 * player turns away and the insanity death while it is watched. ScareTests covers the one-shot
 * scare triggers and the randomly enabled ghost. WinTests collects every key, and LoseScreenTests
 * saves the carried item through a test purchase.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StalkerTests
{
    [Fact]
    public void ItClosesInOnAPlayerWhoLooksAwayAndKills()
    {
        Game.Level();
        var slender = Game.Find<SlenderAI>();
        var player = Game.Find<PlayerScript>();
        Game.Do("wait 3");
        var seen = slender.transform.position;
        // The later insanity test expects the pursuer at this same point while it is watched.
        Assert.Equal(new Vector3(9.75f, 0.3f, 9.75f), seen);

        // The sideways drag turns the view away. The next checks want the pursuer more than 1.5
        // units closer within 2.5 seconds, and standing on a Waypoint-tagged position.
        Game.Do("drag 1000 300 1417 300 0.1");
        float Distance() => Vector3.Distance(slender.transform.position, player.transform.position);
        var before = Distance();
        Game.Do("wait 2.5");
        Assert.True(Distance() < before - 1.5f);
        var waypoints = GameObject.FindGameObjectsWithTag("Waypoint").Select(w => w.transform.position);
        Assert.Contains(slender.transform.position, waypoints);

        // The loop stops at 600 frames, so a pursuer that never attacks fails the next assert
        // instead of hanging the test.
        for (int i = 0; i < 600 && !slender.bKilling; i++) Host.Frame();
        Assert.True(slender.bKilling);
        Assert.True(slender.NoiseSprite.enabled);
        Assert.True(player.GetComponent<PlayerMovementController>().bRun);
        var scales = new List<float>();
        for (int i = 0; i < 150; i++) { Host.Frame(); scales.Add(Time.timeScale); }
        // Only the samples from the lowest time scale onward are searched. For example, samples 1,
        // 0.5, 0.1, 0.4, 1 give the slice from 0.1, and 0.4 passes; a scale stuck at its minimum
        // or jumping straight back to 1 fails.
        Assert.Contains(scales.Skip(scales.IndexOf(scales.Min())), s => s > 0.2f && s < 0.95f);
        Game.Do("wait 6");
        Assert.True(Game.Active("LoseScreen"));
        Assert.Equal("He caught you.", Game.Label("DeathCause"));
        Assert.Equal(1f, Time.timeScale);

        // Behind a wall and out of sight, close by but with no clear line to the player, it does not kill.
        Game.Level();
        slender = Game.Find<SlenderAI>();
        slender.MovementDeltaTime = 1000f;
        player = Game.Find<PlayerScript>();
        player.transform.position = new Vector3(1, 1, 5.3f);
        // The player sits 1.3 units from the pursuer on z and faces away at yaw 180, so only the
        // blocked line can keep bKilling false.
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        slender.transform.position = new Vector3(1, 0.3f, 6.6f);
        Game.Do("wait 6");
        Assert.False(slender.bKilling);
    }

    [Fact]
    public void ItStaysWhileWatchedAndInsanityKills()
    {
        Game.Level();
        var player = Game.Find<PlayerScript>();
        // With Hp at 2, the insanity death comes within 8.5 seconds, while the pursuer has not
        // moved from its first spot.
        player.Hp = 2;
        Game.Do("wait 3.5");
        // activeSelf is read on the result of Named, so WhiteScreen must exist by 3.5 seconds or
        // this throws.
        Assert.True(Game.Named("WhiteScreen").activeSelf);
        Game.Do("wait 5");
        Assert.Equal(new Vector3(9.75f, 0.3f, 9.75f), Game.Find<SlenderAI>().transform.position);
        Assert.True(Game.Active("LoseScreen"));
        Assert.Equal("You lost your mind.", Game.Label("DeathCause"));
        // No item was picked up, so the lose screen reports none and its SaveButton is disabled.
        Assert.Equal("You found no item.", Game.Label("ItemText"));
        Assert.False(Game.Named("SaveButton").GetComponent<UIButton>().enabled);
    }
}

public class ScareTests
{
    [Fact]
    public void WalkingIntoATriggerWithTheTargetInViewFiresItOnce()
    {
        Game.Level();
        var box = Game.Named("FallingBox");
        // First throws if the level holds no Screamer of type Faller.
        var scare = Object.FindObjectsOfType<Screamer>().First(s => s.Type == Screamer.EScreamerType.Faller);
        Game.Do("wait 5.5", "drag 200 200 200 400 0.4");
        // Times is 0 once the scare has fired; setting it back to 1 below arms it again for the
        // delayed case.
        Assert.Equal(0, scare.Times);
        // Screen collects the Driver's listing of what is on screen, and one line must start with
        // moving FallingBox.
        Assert.Contains(Screen(), l => l.StartsWith("moving FallingBox"));
        Assert.Equal(scare.Velocity, box.GetComponent<Rigidbody>().velocity);
        var fallen = box.transform.position;
        Game.Do("wait 1");
        Assert.True(box.transform.position.y < fallen.y - 2);
        Assert.True(Game.Find<PlayerScript>().AS2.isPlaying);
        // Velocity is cleared, then the player looks away and back; an already spent trigger must
        // leave it at zero.
        box.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Game.Do("drag 200 400 200 200 1", "drag 200 200 200 400 1");
        Assert.Equal(Vector3.zero, box.GetComponent<Rigidbody>().velocity);
        // With a delay the box still falls once.
        scare.Times = 1;
        scare.CustomDelay = 0.3f;
        // The box is raised again so the delayed fire has somewhere to fall from.
        box.transform.position = new Vector3(3, 2.5f, 5);
        Game.Do("drag 200 400 200 200 1", "drag 200 200 200 400 1");
        Assert.Equal(scare.Velocity, box.GetComponent<Rigidbody>().velocity);

        var player = Game.Find<PlayerScript>().transform;
        // The player is moved to a second trigger at x 8 facing forward, where an upward drag must
        // start the mannequin.
        player.position = new Vector3(8, 1, 3.4f);
        player.rotation = Quaternion.identity;
        Game.Do("drag 200 400 200 200 0.3");
        Assert.Contains("animating Mannequin", Screen());

        // The ghost is set up in seven runs of ten; in the rest its trigger is off.
        var ghosts = Enumerable.Range(1, 10).Count(seed => { Random.InitState(seed); Game.Level(); return Game.Active("GhostScare"); });
        Assert.InRange(ghosts, 1, 9);
    }

    /// <summary>
    /// Gathers the lines that Driver.Screen hands to its callback, without printing them.
    /// </summary>
    static List<string> Screen()
    {
        var shown = new List<string>();
        new Driver(shown.Add).Screen();
        return shown;
    }
}

public class WinTests
{
    [Fact]
    public void TheLastKeyEndsTheLevelAndSavesTheCarriedItem()
    {
        Game.Level();
        var item = Game.Find<CollectItemScript>();
        // The carried item is taken first, then every KeyScript in the level is tapped from 1.2
        // units away.
        Game.TapFrom(item.transform.position, 1.2f);
        foreach (var key in Object.FindObjectsOfType<KeyScript>()) Game.TapFrom(key.transform.position, 1.2f);
        // Nine seconds bring the win comic, with HaveItem shown because an item is carried; eight
        // more reach WinScreen.
        Game.Do("wait 9");
        Assert.True(Game.Active("WinComics"));
        Assert.True(Game.Active("HaveItem"));
        Game.Do("wait 8");
        Assert.True(Game.Active("WinScreen"));
        Assert.Equal(CollectionManagerBase.Items.First(i => i.ItemId == item.ItemId).Sprite, Game.Named("WinItemIcon").GetComponent<UISprite>().spriteName);
        // The save text must contain the quoted item id followed by :false.
        Assert.Contains("\"" + item.ItemId + "\":false", Game.SaveFile);
        Assert.Empty(Host.Errors);
    }
}

public class LoseScreenTests
{
    [Fact]
    public void SavingTheItemGoesThroughAPurchase()
    {
        Game.Start(Scenes.First);
        Game.Do("wait 1.5", "click Skip", "wait 2.5");
        // Later visits to the menu open on LevelSelect, so PlayButton is clicked only when that
        // screen is not already up.
        if (!Game.Active("LevelSelect")) Game.Do("click PlayButton", "wait 1");
        Game.Do("click Level1", "wait 2");
        Assert.Equal("Antehall Scene", Application.loadedLevelName);
        var player = Game.Find<PlayerScript>();
        var item = Game.Find<CollectItemScript>();
        Game.TapFrom(item.transform.position, 1.2f);
        // Setting Hp to 0 ends the run, and within seven seconds the lose screen offers to save
        // the carried item.
        player.Hp = 0;
        Game.Do("wait 7");
        Assert.Equal("Save the item to your collection?", Game.Label("ItemText"));
        Assert.Equal(CollectionManagerBase.Items.First(i => i.ItemId == item.ItemId).Sprite, Game.Named("ItemIcon").GetComponent<UISprite>().spriteName);

        // Clicking Save alone shows no PleaseWait and writes nothing. The item reaches the save
        // only when CompletePurchaseForTest completes the first purchasable item.
        Game.Do("click SaveButton");
        Assert.False(Game.Active("PleaseWait"));
        Assert.DoesNotContain(item.ItemId, Game.SaveFile);

        Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
        Assert.Contains("\"" + item.ItemId + "\":false", Game.SaveFile);
        // After the purchase the button is disabled and gray, and the text reports the item as
        // owned.
        Assert.False(Game.Named("SaveButton").GetComponent<UIButton>().enabled);
        Assert.Equal(Color.gray, Game.Named("SaveButton").GetComponent<UISprite>().color);
        Assert.Equal("This item is already in your collection.", Game.Label("ItemText"));
        Assert.Empty(Host.Errors);
    }
}
