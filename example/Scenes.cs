/*
 * Builds each scene in code and registers its builder with Host under the scene name: Start holds
 * only a LoadLvl aimed at Comics, and the others are the comic panels, the main menu, the loading
 * scene and the level, Antehall Scene. Helpers create named objects under parents and set
 * component fields as an inspector would, so Driver can reach them by name or path. Button lists
 * the given actions, Nav appends a screen switch and OnClick inserts at the front, so call order
 * sets each button's listed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pathfinding;
using Slender.LevelGenerator;
using UnityEngine;

/// <summary>
/// The scenes, built in code as the scene files would hold them: the scripts' fields set as an
/// inspector would, objects named so they can be clicked.
/// </summary>
public static class Scenes
{
    public const string First = "Start";
    /// <summary>
    /// Layer numbers serve as bit positions in masks: walls give 1 &lt;&lt; 8 = 256 and the player
    /// 512, so Slender's mask of both is 768; 2 is Unity's built-in Ignore Raycast layer.
    /// </summary>
    public const int WallLayer = 8, PlayerLayer = 9, IgnoreRaycastLayer = 2;
    /// <summary>
    /// Backing field for Table, filled from the embedded Translation.xml on first use and then
    /// shared by every scene.
    /// </summary>
    static TextAsset _table;

    /// <summary>
    /// Scene names here must equal those given to LoadLvl.LvlName and LvlButtonScript.SceneName
    /// below, e.g. Antehall Scene for Level1.
    /// </summary>
    public static void Register()
    {
        Host.Register(First, () => Add<LoadLvl>(Go("LoadLvl")).LvlName = "Comics");
        Host.Register("Comics", Comics);
        Host.Register("MainMenu", MainMenu);
        Host.Register("LoadScene", LoadScene);
        Host.Register("Antehall Scene", Level);
    }

    /// <summary>The translation table shipped with the game.</summary>
    public static TextAsset Table => _table ??= new TextAsset(
        new StreamReader(typeof(TranslationManager).Assembly.GetManifestResourceStream("Translation.xml")).ReadToEnd());

    /// <summary>
    /// The parent is set first so the position is local to it; set afterwards, Unity would keep the
    /// world position instead.
    /// </summary>
    static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// A sprite with a UIButton whose onClick list starts with the given actions, in the given
    /// order.
    /// </summary>
    static GameObject Button(string name, GameObject parent, params Action[] onClick)
    {
        var go = Go(name, parent);
        Add<UISprite>(go);
        Add<UIButton>(go).onClick.AddRange(onClick);
        return go;
    }

    /// <summary>
    /// Inserting at index 0 lists the action before anything already there, e.g. Apply ahead of the
    /// SetScreen Nav added; the object must already carry a UIButton.
    /// </summary>
    static void OnClick(Component c, Action action) => c.GetComponent<UIButton>().onClick.Insert(0, action);

    /// <summary>A button that goes to a screen (GUIButtonScript.SetScreen).</summary>
    static T Nav<T>(string name, GameObject parent, MainMenuState screen) where T : GUIButtonScript
    {
        var go = Button(name, parent);
        var script = Add<T>(go);
        script.Screen = screen;
        // SetScreen is appended last, so OnClick calls made afterwards still land ahead of the
        // screen switch.
        go.GetComponent<UIButton>().onClick.Add(script.SetScreen);
        return script;
    }

    /// <summary>
    /// With a parameter a TranslationLabel is added and the object's UILabel is returned, null if
    /// TranslationLabel brought none.
    /// </summary>
    static UILabel Label(string name, GameObject parent, string parameter = null)
    {
        var go = Go(name, parent);
        if (parameter == null) return Add<UILabel>(go);
        Add<TranslationLabel>(go).Parameter = parameter;
        return go.GetComponent<UILabel>();
    }

    /// <summary>
    /// A null spriteName leaves the sprite blank, and Driver.Screen does not list blank sprites.
    /// </summary>
    static UISprite Sprite(string name, GameObject parent, string spriteName = null)
    {
        var sprite = Add<UISprite>(Go(name, parent));
        sprite.spriteName = spriteName;
        return sprite;
    }

    static UISlider Slider(string name, GameObject parent) => Add<UISlider>(Go(name, parent));

    /// <summary>
    /// Only the duration is set and the tween starts disabled unless enabled is true; callers set
    /// from and to where they matter.
    /// </summary>
    static T Tween<T>(GameObject go, float duration, bool enabled = false) where T : UITweener
    {
        var tween = Add<T>(go);
        tween.duration = duration;
        tween.enabled = enabled;
        return tween;
    }

    /// <summary>
    /// Fading panels get a disabled half-second alpha and color tween; only the main menu's screens
    /// ask for them.
    /// </summary>
    static GameObject Panel(string name, GameObject parent, bool fades)
    {
        var go = Go(name, parent);
        Add<UIPanel>(go);
        if (fades)
        {
            Tween<TweenAlpha>(go, 0.5f);
            Tween<TweenColor>(go, 0.5f);
        }
        return go;
    }

    /// <summary>
    /// Every scene except Start begins with this object: the manager holding the shared table, and
    /// its initializer.
    /// </summary>
    static void Translation()
    {
        var go = Go("Translation");
        Add<TranslationManager>(go).XmlFile = Table;
        Add<TranslationInitializer>(go);
    }

    /// <summary>
    /// Three collectibles, each id paired with its icon's sprite name; CollectionManagerBase hands
    /// this list to its static Items on Awake, and WinScreenController.SetItem looks ids up there.
    /// </summary>
    static void Catalogue()
    {
        Add<CollectionManagerBase>(Go("Collection Manager")).CollectionItems = new List<CollectionItem>
        {
            new CollectionItem { ItemId = "locket", Sprite = "LocketIcon" },
            new CollectionItem { ItemId = "doll", Sprite = "DollIcon" },
            new CollectionItem { ItemId = "diary", Sprite = "DiaryIcon" },
        };
    }

    /// <summary>The settings screen's sliders, Apply and Cancel, both going back to the main screen.</summary>
    static void Settings(MainMenuControl menu, MainScript main)
    {
        // The sliders are stored on the given main script, so the menu's MainScript and the
        // level's LvlMainScript are wired alike.
        main.VolumeSliderSFX = Slider("SfxSlider", menu.SettingsGo);
        main.VolumeSliderMusic = Slider("MusicSlider", menu.SettingsGo);
        main.SensSlider = Slider("SensitivitySlider", menu.SettingsGo);
        var apply = Nav<ApplyButtonScript>("Apply", menu.SettingsGo, MainMenuState.MainScreen);
        // Apply is listed ahead of the switch back to the main screen.
        OnClick(apply, apply.Apply);
        var cancel = menu.SettingsCancelButton = Nav<CancelButtonScript>("Cancel", menu.SettingsGo, MainMenuState.MainScreen);
        OnClick(cancel, cancel.Cancel);
    }

    /// <summary>A rate button: marks the game rated and opens the store page, then runs the given actions.</summary>
    static void RateButton(GameObject parent, params Action[] then)
    {
        // The given actions go in first and OpenUrl is then inserted ahead of them, so the level's
        // rate button lists OpenUrl, then menu.ShowScreen.
        var rate = Add<AdvertismentButton>(Button("RateButton", parent, then));
        rate.RateButton = true;
        rate.AndroidAdvURL = "https://example.com/rate";
        OnClick(rate, rate.OpenUrl);
    }

    /// <summary>
    /// Loads MainMenu; the pause, lose and win screens each get one, all named MenuButton, so
    /// Driver needs a path such as UI Root/WinScreen/MenuButton.
    /// </summary>
    static void MenuButton(GameObject parent)
    {
        var lvl = Add<LvlButtonScript>(Button("MenuButton", parent));
        lvl.SceneName = "MainMenu";
        OnClick(lvl, lvl.LoadLevel);
    }

    /// <summary>
    /// Three comic panels Comic1 to Comic3, each a fully transparent picture with its own sound and
    /// tweens, are handed in order to ComicsController, along with the loading label, Skip button
    /// and black screen.
    /// </summary>
    static void Comics()
    {
        Translation();
        var root = Go("UI Root");
        var panels = new Comic1ScreenController[3];
        for (int i = 0; i < panels.Length; i++)
        {
            var go = Go("Comic" + (i + 1) + "Panel", root);
            var picture = Add<UISprite>(go);
            picture.spriteName = "Comic" + (i + 1);
            picture.color = new Color(1, 1, 1, 0);
            Add<AudioSource>(go);
            var panel = panels[i] = Add<Comic1ScreenController>(go);
            panel.AlphaTweener = Tween<TweenAlpha>(go, 0.5f);
            panel.ColorTweener = Tween<TweenColor>(go, 0.5f);
            panel.ColorTweener.from = Color.gray;
        }
        var comicsGo = Go("Comics", root);
        Add<AudioSource>(comicsGo);
        var comics = Add<ComicsController>(comicsGo);
        comics.Duration = 40f;
        comics.Screens = panels;
        comics.Loading = Label("Loading", root, "Comic_Loading").gameObject;
        comics.Skip = Button("Skip", root, comics.SkipComics);
        comics.BlackScreen = Add<Animation>(Go("BlackScreen", root));
        Button("Next", root, comics.ShowNext);
    }

    /// <summary>
    /// Six fading screen panels and a non-fading exit dialog, all under UI Root, are handed to
    /// MainMenuControl, and Nav buttons move between them.
    /// </summary>
    static void MainMenu()
    {
        Translation();
        Catalogue();
        var root = Go("UI Root");
        var menuGo = Go("MainMenu");
        Add<AudioSource>(menuGo);
        var menu = Add<MainMenuControl>(menuGo);
        var main = menu.MainScreenGo = Panel("MainScreen", root, true);
        menu.LevelSelectGo = Panel("LevelSelect", root, true);
        menu.ItemCollectionGo = Panel("Collection", root, true);
        menu.SettingsGo = Panel("Settings", root, true);
        menu.CreditsGo = Panel("Credits", root, true);
        menu.MoreSlenderGo = Panel("MoreGames", root, true);
        menu.ExitGo = Panel("ExitDialog", root, false);
        // The more-games panel is the only panel made inactive here.
        menu.MoreSlenderGo.SetActive(false);

        Label("PlayLabel", main, "Menu_Play");
        Nav<GUIButtonScript>("PlayButton", main, MainMenuState.LevelSelect);
        Nav<GUIButtonScript>("SettingsButton", main, MainMenuState.Settings);
        Nav<GUIButtonScript>("CollectionButton", main, MainMenuState.ItemCollection);
        Nav<GUIButtonScript>("CreditsButton", main, MainMenuState.Credits);
        Nav<GUIButtonScript>("MoreGamesButton", main, MainMenuState.MoreSlender);
        RateButton(main);
        var link = Add<UrlButton>(Button("LinkButton", main));
        link.Url = new[] { "https://example.com/community" };
        OnClick(link, link.OpenBrowser);
        Add<TintAnimation>(Sprite("PlayGlow", main, "Glow").gameObject).tint = Color.red;
        var title = Go("TitlePanel", main);
        Add<UIPanel>(title);
        Add<AudioSource>(title).clip = SoundManager.Load("TitleAppear");
        Add<MecanimUIPanelAlpha>(title).Alpha = 1f;
        Add<MecanimUIWidgetColorWrapper>(Sprite("TitleSprite", title, "Title").gameObject).Color = new Color(0.8f, 0.8f, 0.8f);
        Add<FREEPAIDObject>(Sprite("AdBanner", main, "Banner").gameObject).AppearIn = FREEPAIDObject.FREEPAID.FREEOnly;
        Add<FREEPAIDObject>(Sprite("PaidBadge", main, "Badge").gameObject).AppearIn = FREEPAIDObject.FREEPAID.PAIDOnly;
        // MorePanel starts at x 400, where its tween begins, and the tween runs it to 250 in 0.5
        // s; MoreSlender gets the tween as Anim and MoreButton calls its Click.
        var more = Go("MorePanel", main, 400);
        var slide = Tween<TweenPosition>(more, 0.5f);
        slide.from = new Vector3(400, 0, 0);
        slide.to = new Vector3(250, 0, 0);
        var moreSlender = Add<MoreSlender>(more);
        moreSlender.Anim = slide;
        Button("MoreButton", more, moreSlender.Click);

        var mainScript = Add<MainScript>(Go("Main"));
        Label("SettingsTitle", menu.SettingsGo, "Menu_Settings");
        Settings(menu, mainScript);

        // Level1 loads Antehall Scene, registered above to Level, and also receives the white
        // flash sprite and the menu.
        var level = Add<LvlButtonScript>(Button("Level1", menu.LevelSelectGo));
        level.SceneName = "Antehall Scene";
        level.WhiteScreen = Sprite("WhiteFlash", root).gameObject;
        level.MainMenuControl = menu;
        OnClick(level, level.LoadLevel);

        Label("CollectionTitle", menu.ItemCollectionGo, "Menu_Collection");
        // The description frame starts inactive; Item_locket activates it and
        // MainMenuItemCollectionController.HideItemDescription turns it off.
        var description = menu.ItemDescriptionFrame = Go("ItemDescription", menu.ItemCollectionGo);
        Label("DescriptionText", description).text = "An item from the house.";
        description.SetActive(false);
        var collection = menu.ItemCollectionController = Add<MainMenuItemCollectionController>(menu.ItemCollectionGo);
        collection.ItemDescriptionFrame = description;
        Button("Item_locket", menu.ItemCollectionGo, () => description.SetActive(true));

        Label("CreditsText", menu.CreditsGo, "Menu_Credits");
        // LevelSelect, Collection, Credits and MoreGames each get a Back to the main screen;
        // Settings returns through Apply and Cancel. All four share the name Back, so Driver
        // clicks one by path.
        foreach (var screen in new[] { menu.LevelSelectGo, menu.ItemCollectionGo, menu.CreditsGo, menu.MoreSlenderGo })
            Nav<GUIButtonScript>("Back", screen, MainMenuState.MainScreen);

        var exit = Add<ExitFrameController>(menu.ExitGo);
        Label("ExitQuestion", menu.ExitGo, "Menu_Exit");
        Button("Exit", menu.ExitGo, exit.Exit);
        OnClick(Nav<GUIButtonScript>("Cancel", menu.ExitGo, MainMenuState.MainScreen), exit.Cancel);

        Add<AppodealManager>(Go("AppodealManager"));
    }

    static void LoadScene()
    {
        Translation();
        var root = Go("UI Root");
        Add<Slender.LevelLoader>(Go("Loader")).Label = Label("Hint", root);
    }

    /// <summary>
    /// The collider is 3 high centred at 1.5, so it spans floor to 3; sizeX and sizeZ are full
    /// lengths, e.g. 12 by 0.2 for the south wall.
    /// </summary>
    static GameObject Wall(string name, GameObject parent, float x, float z, float sizeX, float sizeZ)
    {
        var go = Go(name, parent, x, 1.5f, z);
        go.layer = WallLayer;
        Add<BoxCollider>(go).size = new Vector3(sizeX, 3, sizeZ);
        return go;
    }

    static GameObject Waypoint(string name, GameObject parent, float x, float z)
    {
        var go = Go(name, parent, x, 0.3f, z);
        go.tag = "Waypoint";
        Add<WayPoint>(go);
        return go;
    }

    /// <summary>
    /// The point takes keys unless heals or collectItems is set; each call here sets at most one,
    /// so exactly one flag ends up true.
    /// </summary>
    static ItemPoint ItemPoint(GameObject parent, float x, float z, bool heals = false, bool collectItems = false)
    {
        var point = Add<ItemPoint>(Go("ItemPoint", parent, x, 0.5f, z));
        point.Keys = !heals && !collectItems;
        point.Heals = heals;
        point.CollectItems = collectItems;
        return point;
    }

    /// <summary>
    /// The 0.3 sphere collider gives the tap something to hit, so OnMouseUpAsButton reaches the
    /// item script.
    /// </summary>
    static GameObject Pickable<T>(string name, GameObject parent) where T : PickableItem
    {
        var go = Go(name, parent);
        Add<SphereCollider>(go).radius = 0.3f;
        Add<T>(go);
        return go;
    }

    /// <summary>
    /// A trigger box 2 high at height 1 on the Ignore Raycast layer, placed at the scene root, with
    /// Chance set to 100.
    /// </summary>
    static Screamer Scare(string name, Screamer.EScreamerType type, float x, float z, float sizeX, float sizeZ, GameObject target)
    {
        var go = Go(name, null, x, 1, z);
        go.layer = IgnoreRaycastLayer;
        var trigger = Add<BoxCollider>(go);
        trigger.isTrigger = true;
        trigger.size = new Vector3(sizeX, 2, sizeZ);
        var scare = Add<Screamer>(go);
        scare.Type = type;
        scare.Target = target;
        scare.Chance = 100;
        return scare;
    }

    /// <summary>
    /// The level: four rooms of 6 by 6 (A, B, C, D) meeting around an open middle, with a doorway in
    /// each shared wall and a door that closes it when the level generator cuts that link.
    /// </summary>
    static void Level()
    {
        Translation();
        Catalogue();
        Add<GraphNodeManager>(Go("Level Generator"));
        var astar = Add<AstarPath>(Go("A*"));
        // 2.2 is just above the waypoint grid's diagonal step, 1.5 times the square root of 2,
        // about 2.12; the mask holds only the wall layer.
        astar.maxDistance = 2.2f;
        astar.mask = 1 << WallLayer;

        var walls = Go("Walls");
        // The outer walls enclose x and z from 0 to 12, each 12 long and 0.2 thick.
        Wall("South", walls, 6, 0, 12, 0.2f); Wall("North", walls, 6, 12, 12, 0.2f);
        Wall("West", walls, 0, 6, 0.2f, 12); Wall("East", walls, 12, 6, 0.2f, 12);
        // Each inner wall, on x = 6 and on z = 6, has four segments, 0-2, 4-4.6, 7.4-8 and 10-12;
        // the gaps 2-4 and 8-10, centred at 3 and 9, are the doorways, and 4.6-7.4 is the open
        // middle. E.g. (4, 4.6) gives a 0.6 segment centred at 4.3.
        foreach (var (from, to) in new[] { (0f, 2f), (4f, 4.6f), (7.4f, 8f), (10f, 12f) })
        {
            Wall("Inner", walls, 6, (from + to) / 2, 0.2f, to - from);
            Wall("Inner", walls, (from + to) / 2, 6, to - from, 0.2f);
        }

        var rooms = Go("Rooms");
        var nodes = new Dictionary<char, GraphNode>();
        // Room centres sit at 3 or 9 on each axis, one per quadrant.
        foreach (var (room, x, z) in new[] { ('A', 3f, 3f), ('B', 9f, 3f), ('C', 3f, 9f), ('D', 9f, 9f) })
            nodes[room] = Add<GraphNode>(Go("Room" + room, rooms, x, 0, z));
        // Every room starts linked to the other three, the diagonal pairs A-D and B-C included
        // though no doorway joins them; each direction is added once, so no duplicates arise.
        foreach (var node in nodes.Values)
            foreach (var other in nodes.Values)
                if (node != other) node.LinkedNodes.Add(other);

        var waypoints = Go("Waypoints");
        // An 8 by 8 grid, 64 waypoints, from 0.75 to 11.25 in steps of 1.5, so none lies on the
        // inner walls at 6.
        for (float x = 0.75f; x < 12; x += 1.5f)
            for (float z = 0.75f; z < 12; z += 1.5f)
                Waypoint("WayPoint", waypoints, x, z);

        var itemManager = Add<ItemManager>(Go("Item Manager"));
        var points = Go("ItemPoints");
        // Twelve item points, three kinds of four, with one of each kind in every room; the first
        // line holds keys, the next heals, the last collect items.
        foreach (var (x, z) in new[] { (1.5f, 1.5f), (7.5f, 1.5f), (1.5f, 7.5f), (10.5f, 7.5f) }) ItemPoint(points, x, z);
        foreach (var (x, z) in new[] { (4.5f, 1.5f), (10.5f, 1.5f), (1.5f, 10.5f), (7.5f, 10.5f) }) ItemPoint(points, x, z, heals: true);
        foreach (var (x, z) in new[] { (1.5f, 4.5f), (10.5f, 4.5f), (4.5f, 10.5f), (10.5f, 10.5f) }) ItemPoint(points, x, z, collectItems: true);

        var doors = Go("Doors");
        // Each door fills one doorway: AB and CD stand on the x = 6 wall, 0.2 thick in x and 2
        // long in z, while AC and BD stand on the z = 6 wall.
        foreach (var (name, a, b, x, z, alongZ) in new[] { ("AB", 'A', 'B', 6f, 3f, true), ("CD", 'C', 'D', 6f, 9f, true), ("AC", 'A', 'C', 3f, 6f, false), ("BD", 'B', 'D', 9f, 6f, false) })
        {
            var door = Add<RandomDoorController>(Wall("Door" + name, doors, x, z, alongZ ? 0.2f : 2f, alongZ ? 2f : 0.2f));
            door.Bind(nodes[a], nodes[b]);
            // The door's extra waypoint and key point sit 0.4 back on the first room's side, e.g.
            // AB's waypoint at (5.6, 3) and its key point at (5.5, 2.9).
            float px = alongZ ? x - 0.4f : x, pz = alongZ ? z : z - 0.4f;
            door.CuttedWaypoints = new[] { Waypoint("Closed" + name, waypoints, px, pz).GetComponent<WayPoint>() };
            door.CuttedItemPoints = new[] { ItemPoint(points, px - 0.1f, pz - 0.1f) };
        }

        var prefabs = Go("Prefabs");
        // The inactive parent keeps these templates out of play, and Driver cannot find them.
        prefabs.SetActive(false);
        itemManager.KeyCount = 3;
        itemManager.HealCount = 2;
        itemManager.Keys.Add(Pickable<KeyScript>("Key", prefabs));
        itemManager.Heals.Add(Pickable<HealScript>("Heal", prefabs));
        itemManager.CollectItem = Pickable<CollectItemScript>("CollectItem", prefabs);

        // The UI sits 50 below the level, seen by its own orthographic camera of size 1.
        var root = Go("UI Root", null, 0, -50, 0);
        var uiCamera = Add<Camera>(Go("UICamera", root, 0, 0, -1));
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 1f;
        var noise = Sprite("Noise", root, "Static");
        var whiteScreen = Sprite("WhiteScreen", root, "White");
        Add<AnimatedAlpha>(whiteScreen.gameObject);

        var menuGo = Go("GameplayMenu");
        var menu = Add<GameplayMenuControl>(menuGo);
        // This is the one GameplayHudController the pickups find with FindObjectOfType.
        var gui = menu.GuiGo = Panel("GUI", root, false);
        Add<AudioSource>(gui);
        var hud = Add<GameplayHudController>(gui);
        hud.NguiCamera = uiCamera;
        hud.HpSlider = Slider("HpSlider", gui);
        hud.HpLabel = Label("HpLabel", gui);
        hud.KeysLabel = Label("KeysLabel", gui);
        hud.CollectionItemLabel = Label("ItemLabel", gui);
        var yellow = Sprite("HpYellow", gui, "HpFlash");
        yellow.color = new Color(1, 1, 0, 0);
        hud.HpYellowTweenAlpha = Tween<TweenAlpha>(yellow.gameObject, 0.3f);
        hud.HpRedBack = Sprite("HpRedBack", gui, "RedBack");
        hud.HpRedBack.color = new Color(1, 0, 0, 0);
        hud.KeyFrame = Go("KeyFrame", gui, 1.4f, 0.85f);
        hud.KeyIcon = Sprite("KeyIcon", hud.KeyFrame, "KeyIcon").gameObject;
        hud.CollectionItemFrame = Go("ItemFrame", gui, 1f, 0.85f);
        hud.CollectionItemIcon = Sprite("ItemIcon", hud.CollectionItemFrame, "LocketIcon").gameObject;
        foreach (var icon in new[] { hud.KeyIcon, hud.CollectionItemIcon })
        {
            var width = Tween<TweenWidth>(icon, 0.2f);
            width.from = 40;
            width.to = 60;
        }
        hud.KeyPickupAnimationTrf = Sprite("KeyPickup", gui, "KeyIcon").transform;
        hud.CollectionItemPickupAnimationTrf = Sprite("ItemPickup", gui, "LocketIcon").transform;
        hud.KeyAnimationTime = hud.CollectionItemAnimationTime = 0.5f;
        hud.KeyCountGo = Label("KeyCount", gui).gameObject;
        hud.MayaPortrait = Add<Animation>(Go("MayaPortrait", gui));
        // Pause navigates to MainScreen, which here is the pause menu set just below; Resume flips
        // Paused back and returns to GUI, as each press inverts Paused rather than setting it.
        var pause = menu.PauseButton = Nav<PauseButtonScript>("Pause", gui, MainMenuState.MainScreen);
        OnClick(pause, pause.Pause);

        var pauseMenu = menu.MainScreenGo = Panel("PauseMenu", root, false);
        Label("PauseTitle", pauseMenu, "Pause_Title");
        var resume = Nav<PauseButtonScript>("Resume", pauseMenu, MainMenuState.GUI);
        OnClick(resume, resume.Pause);
        Nav<GUIButtonScript>("SettingsButton", pauseMenu, MainMenuState.Settings);
        MenuButton(pauseMenu);

        menu.SettingsGo = Panel("Settings", root, false);
        // PauseButtonScript casts its Main to LvlMainScript, so the level's main script has this
        // type.
        var lvlMain = Add<LvlMainScript>(Go("LvlMain"));
        Settings(menu, lvlMain);

        var loseGo = menu.LoseScreenGo = Panel("LoseScreen", root, false);
        var lose = Add<LoseScreenController>(loseGo);
        lose.DeathCauseUiLabel = Label("DeathCause", loseGo);
        lose.CollectionItemUiLabel = Label("ItemText", loseGo);
        lose.iconUiSprite = Sprite("ItemIcon", loseGo);
        lose.CollectionItemIconGo = Sprite("Locket", loseGo, "LocketClosed").gameObject;
        lose.WhiteShieldGo = Sprite("WhiteShield", loseGo, "Shield").gameObject;
        Tween<TweenAlpha>(lose.WhiteShieldGo, 0.5f, true);
        lose.SaveButton = Button("SaveButton", loseGo, lose.Save);
        lose.PleaseWaitMessageGo = Label("PleaseWait", loseGo).gameObject;
        lose.PleaseWaitMessageGo.GetComponent<UILabel>().text = "...";
        lose.PleaseWaitMessageGo.SetActive(false);
        var debugSave = Button("DebugSave", loseGo);
        OnClick(debugSave.transform, Add<DebugSaveBtn>(debugSave).Save);
        MenuButton(loseGo);

        var winGo = menu.WinScreenGo = Panel("WinScreen", root, false);
        Label("WinTitle", winGo, "Win_Title");
        // The icon has no sprite until WinScreenController.SetItem picks one from the catalogue.
        Add<WinScreenController>(winGo).ItemIcon = Sprite("WinItemIcon", winGo);
        MenuButton(winGo);

        var winComics = menu.WinComicsGo = Panel("WinComics", root, false);
        var winComicsBackground = Add<Animation>(winComics);
        var haveItem = Label("HaveItem", winComics, "Win_HaveItem").gameObject;

        var rateGo = menu.RateGo = Panel("Rate", root, false);
        Label("RateQuestion", rateGo, "Rate_Question");
        RateButton(rateGo, menu.ShowScreen);
        Button("NoThanks", rateGo, menu.ShowScreen);

        var tutorialGo = Go("Tutorial");
        // TutorialController completes and saves once this narration has been seen playing and
        // then stops, unless the tutorial was already saved as done.
        var tutorial = Add<TutorialController>(tutorialGo);
        tutorial.AS = Add<AudioSource>(tutorialGo);
        tutorial.AS.clip = SoundManager.Load("TutorialNarration");

        // The player starts in room A at (3, 1, 1), tagged Player and on the layer Slender's mask
        // includes.
        var playerGo = Go("Player", null, 3, 1, 1);
        playerGo.tag = "Player";
        playerGo.layer = PlayerLayer;
        Add<CharacterController>(playerGo);
        Add<AudioSource>(playerGo);
        var camGo = Go("PlayerCamera", Go("Head", playerGo, 0, 0.7f, 0));
        // Tagged MainCamera so Camera.main, which Driver.Screen reports, finds it; it sits 0.7
        // above the player under Head.
        camGo.tag = "MainCamera";
        var playerCamera = Add<Camera>(camGo);
        Add<Animation>(camGo);
        Add<AudioListener>(camGo);
        var player = Add<PlayerScript>(playerGo);
        player.LeftStep = new[] { SoundManager.Load("StepLeft") };
        player.RightStep = new[] { SoundManager.Load("StepRight") };
        player.WhiteScreen = whiteScreen;
        player.Hand = Go("Hand", camGo, 0.3f, -0.3f, 0.5f).transform;
        player.WinCamera = Add<Camera>(Go("WinCamera", null, 6, 1.7f, 10));
        player.CameraAnim = Add<Animation>(player.WinCamera.gameObject);
        player.DoorAnim = Add<Animation>(Go("ExitDoor", null, 6, 1.5f, 11.9f));
        player.LightAnim = Add<Animation>(Go("ExitLight", null, 6, 2.8f, 11.5f));
        Add<ParticleSystem>(Go("LightParticles", player.LightAnim.gameObject));
        player.HaveItemLabel = haveItem;
        player.WinComicsBackground = winComicsBackground;
        var controller = Add<PlayerMovementController>(playerGo);
        controller.PlayerCam = camGo.transform;
        controller.StartSpeed = 2f;
        controller.RunSpeed = 4f;
        controller.TouchAreaRadius = 0.5f;
        controller.ViewAngle = 60f;
        controller.Sensitivity = 0.8f;
        controller.YSensitivity = 1f;
        controller.BobbingDelta = 0.015f;
        controller.BobbingPeriod = 0.17f;

        // Slender starts at a grid waypoint in room D, the room diagonal to the player's.
        var slenderGo = Go("Slender", null, 9.75f, 0.3f, 9.75f);
        Add<Seeker>(slenderGo);
        var ai = Add<SlenderAI>(slenderGo);
        ai.PlayerCamera = playerCamera;
        ai.NoiseAS = Add<AudioSource>(Go("NoiseSound", slenderGo));
        ai.SlenderBreathAS = Add<AudioSource>(Go("SlenderBreath", slenderGo));
        ai.TrapAS = Add<AudioSource>(Go("TrapSound", slenderGo));
        ai.Tentacles = Go("Tentacles", slenderGo).transform;
        ai.Avatar = Go("Avatar", slenderGo);
        ai.Avatars = new[] { Go("Avatar1", slenderGo), Go("Avatar2", slenderGo) };
        ai.WhiteScreen = whiteScreen;
        ai.NoiseSprite = noise;
        ai.pLayerMask = (1 << WallLayer) | (1 << PlayerLayer);
        ai.MovementDeltaTime = 1f;
        ai.NoiseFarDistance = 8f;
        ai.EyeContactNoiseSpeed = 0.5f;
        ai.PathEndNoiseSpeed = 0.3f;
        ai.KillDistance = 1.5f;
        ai.UpCorrection = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0.2f));
        ai.BackCorrection = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.3f));
        ai.TangashCorrection = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0.1f));
        var deathScene = Go("DeathScene", null, 30, 0, 30);
        ai.DeathCamera = Add<Camera>(Go("DeathCamera", deathScene, 0, 1.6f, 1));
        Add<AudioListener>(ai.DeathCamera.gameObject);
        ai.DeathSlender = new[] { Add<Animator>(Go("DeathSlender1", deathScene)), Add<Animator>(Go("DeathSlender2", deathScene)) };
        ai.DeathTentacles = new[] { Add<Animator>(Go("DeathTentacles1", deathScene)), Add<Animator>(Go("DeathTentacles2", deathScene)) };
        ai.DeathMeshes = new SkinnedMeshRenderer[4];
        for (int i = 0; i < 4; i++) ai.DeathMeshes[i] = Add<SkinnedMeshRenderer>(Go("DeathMesh" + (i + 1), deathScene));
        ai.DeathHead = Go("DeathHead", deathScene, 0, 1.8f, 0).transform;
        ai.LeftFinger2 = Go("LeftFinger2", deathScene, -0.3f, 1.5f, 0.4f).transform;
        ai.RightFinger2 = Go("RightFinger2", deathScene, 0.3f, 1.5f, 0.4f).transform;
        var particles = Go("Particles", slenderGo);
        Add<ParticleSystem>(particles).Play();
        Add<ParticlesSlender>(particles);

        // Four scares, one per room, each a 6 by 0.5 trigger strip at z 2.5 or 8.5; the falling
        // box is the level's only Rigidbody, and its scare holds the velocity (0, -3, -1).
        var fallingBox = Go("FallingBox", null, 3, 2.5f, 5);
        Add<Rigidbody>(fallingBox);
        Scare("FallerScare", Screamer.EScreamerType.Faller, 3, 2.5f, 6, 0.5f, fallingBox).Velocity = new Vector3(0, -3, -1);
        var mannequin = Go("Mannequin", null, 9, 1, 5);
        Add<Animation>(mannequin);
        Scare("AnimatorScare", Screamer.EScreamerType.Animator, 9, 2.5f, 6, 0.5f, mannequin);
        var radio = Scare("SoundScare", Screamer.EScreamerType.SoundOnly, 3, 8.5f, 6, 0.5f, Go("Radio", null, 3, 1, 11));
        radio.CustomAudio = SoundManager.Load("RadioStatic");
        // The ghost scare has no target; its head particles carry the Ghost marker and an
        // AudioSource.
        var ghost = Scare("GhostScare", Screamer.EScreamerType.Ghost, 9, 8.5f, 6, 0.5f, null);
        ghost.HeadRndr = Add<ParticleSystem>(Go("GhostHead", null, 9, 1.5f, 11));
        Add<Ghost>(ghost.HeadRndr.gameObject);
        Add<AudioSource>(ghost.HeadRndr.gameObject);
        ghost.BodyRndr = Add<ParticleSystem>(Go("GhostBody", null, 9, 1, 11));
    }
}
