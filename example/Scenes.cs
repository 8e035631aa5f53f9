// The host's part, as the Unity editor's scene and prefab files would hold it: the assets, the menu
// scene, the level scenes and the tutorial, built in code with the plainest content that lets each
// script run. Sprites and clips are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds every scene's objects in code. Register hands one builder per scene to the build list.
/// Each builder creates fresh objects wired to the shared assets made by BuildAssets, and records
/// them in Menu or Level for callers to reach.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Number of numbered level scenes. They sit at build indices 1 to 24, the tutorial follows at
    /// 25, and the level-selection menu gets one button per level.
    /// </summary>
    public const int Levels = 24;

    /// <summary>
    /// Made once by BuildAssets and shared by every scene built after it.
    /// </summary>
    public static GameObject[] Players, Weapons;
    public static GameObject GoldenPunch, HitEffect, LevelTemplate, PunchIcon;
    public static SpinReward[] Rewards;
    public static VehicleObject[] Vehicles;
    /// <summary>
    /// Used only by BuildLevel. Indexed like Vehicles: car, train, bird.
    /// </summary>
    static GameObject[] hurdlePrefabs;
    static RuntimeAnimatorController enemyController, windowController;
    /// <summary>
    /// Sprite cache keyed by name. Asking twice for the same name returns the same object, so a
    /// check such as levelBG.sprite == selectedSprite is a true identity comparison.
    /// </summary>
    static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    // What the scene loaded last holds, as the playthrough and the tests reach it.
    public static MenuScene Menu;
    /// <summary>
    /// BuildMenu sets only Menu and BuildLevel sets only Level, so while the menu is shown, Level
    /// still points at the last level built.
    /// </summary>
    public static LevelScene Level;

    /// <summary>
    /// References into one built menu scene, kept so callers can press its buttons and read its
    /// texts.
    /// </summary>
    public class MenuScene
    {
        public ZUIManager Zui;
        public Menu MainMenu, LevelMenu, PlayerMenu, SpinMenu, SaleMenu, SettingsMenu;
        public MainMenuListener Main;
        public LevelSelectionListener LevelSelection;
        public PlayerSelectionListener PlayerSelection;
        public SpinMenuListener Spin;
        public SaleMenuManager Sale;
        public SettingListener Settings;
        public HeaderMenuListener Header;
        public PopUpMenuListener Popup;
        public MainMenuCameraManager Camera;
        public Transform CameraSpot;
    }

    /// <summary>
    /// References into one built level scene: its menus, listeners, HUD and buttons, plus the world
    /// objects the player aims at.
    /// </summary>
    public class LevelScene
    {
        public ZUIManager Zui;
        public HudManager Hud;
        public Menu HudMenu, PauseMenu, CompleteMenu, FailedMenu, SaveMeMenu, GoldenPunchMenu;
        public PauseMenuListener Pause;
        public LevelCompleteListener Complete;
        public LevelFailedListener Failed;
        public SaveMenuListener SaveMe;
        public GoldenPunchMenuListener GoldenPunchShop;
        public StarWonController Stars;
        public HeaderMenuListener Header;
        public PopUpMenuListener Popup;
        public PlayerEssentials Player;
        public GameObject Arrow;
        public EnemyDeathManager[] Enemies;
        public EnemyMovement EnemyMovement;
        public HurdleManager Hurdles;
        public WindowsManager Windows;
        public GameObject Sign, Lightning;
        public Button AttackButton, GoldenPunchButton, PunchPlusButton, NextButton, CollectButton, DoubleButton, HomeButton;
    }

    /// <summary>
    /// BuildAssets must run first, because every builder reads the shared prefabs, controllers,
    /// rewards and vehicles it makes.
    /// </summary>
    public static void Register()
    {
        BuildAssets();
        // The list's order is the build order: the menu at 0, level i at i, and the tutorial last.
        List<Action> scenes = new List<Action> { BuildMenu };
        for (int i = 1; i <= Levels; i++)
        {
            // A fresh copy per pass. A lambda capturing i itself would see 25 once the loop ends,
            // and would index levelEnemies[24] for every level.
            int level = i;
            // Traffic cycles with the level number in VehicleType order: level 1 gives 1 (trains),
            // level 2 gives 2 (birds), level 3 gives 0 (cars). Enemy counts come from levelEnemies
            // at level - 1.
            scenes.Add(() => BuildLevel(GameConstants.levelEnemies[level - 1], (HurdleManager.VehicleType)(level % 3)));
        }
        // The tutorial is the last scene: two enemies and plain traffic.
        scenes.Add(() => BuildLevel(2, HurdleManager.VehicleType.SimpleTraffic));
        StandIn.BuildSettings(scenes.ToArray());
    }

    #region Helpers
    public static Sprite Sprite(string name)
    {
        // Creates and stores a sprite only on the first request for a name.
        if (!sprites.TryGetValue(name, out Sprite sprite)) sprites[name] = sprite = new Sprite { name = name };
        return sprite;
    }

    /// <summary>
    /// Creates a named object, optionally under a parent, at a local position, with an optional tag
    /// and active state.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f, bool active = true, string tag = null)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays is false, so the local position set next is measured from the parent.
        // With no parent the object is a scene root.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        if (tag != null) go.tag = tag;
        // Deactivation is the last step, after the parent, position and tag are set.
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Adds a component and runs the optional setter on it at once, before returning. This lets
    /// callers configure the new component inline.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T component = go.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    static TextMeshProUGUI Text(GameObject parent, string name, string text = "") { return Add<TextMeshProUGUI>(Make(name, parent), t => t.text = text); }

    /// <summary>
    /// The image's sprite shares the object's name, through the cache.
    /// </summary>
    static Image Image(GameObject parent, string name, bool active = true) { return Add<Image>(Make(name, parent, active: active), i => i.sprite = Sprite(name)); }

    // A button wired as the scene wires it: its onClick calls the given methods in turn.
    static Button Button(GameObject parent, string name, params UnityAction[] onClick)
    {
        // A button carries an Image showing the sprite of its own name.
        GameObject go = Make(name, parent);
        Add<Image>(go, i => i.sprite = Sprite(name));
        Button button = Add<Button>(go);
        foreach (UnityAction action in onClick) button.onClick.AddListener(action);
        return button;
    }

    /// <summary>
    /// Menus start inactive unless asked otherwise; only the first menu of each scene is made
    /// active.
    /// </summary>
    static Menu MakeMenu(GameObject parent, string name, bool active = false) { return Add<Menu>(Make(name, parent, active: active)); }

    /// <summary>
    /// Builds the scene's one inactive popup, with title and info texts and OK and Cancel wired to
    /// its listener. The listener is handed back through the out parameter.
    /// </summary>
    static Popup MakePopup(GameObject canvas, out PopUpMenuListener listener)
    {
        // Starts inactive.
        GameObject go = Make("PopUp", canvas, active: false);
        Popup popup = Add<Popup>(go);
        popup.title = Text(go, "Title");
        popup.info = Text(go, "Info");
        listener = Add<PopUpMenuListener>(go);
        PopUpMenuListener l = listener;
        listener.rateUsComponents = Make("RateUsStars", go);
        Button(go, "OK", l.OkButton);
        Button(go, "Cancel", l.CancelButton);
        return popup;
    }

    /// <summary>
    /// Adds a fade object whose manager drives an Animator on the same object.
    /// </summary>
    static void Fade(GameObject root)
    {
        // The Animator is created inside the setter, so anim is never left unset.
        Add<FadeInOutManager>(Make("FadeInOut", root), f => f.anim = f.gameObject.AddComponent<Animator>());
    }

    static RuntimeAnimatorController Controller(string name, params string[] states)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
        foreach (string state in states) controller.AddState(state);
        return controller;
    }

    /// <summary>
    /// Builds the coin and golden-punch header at y 900 with its coin-collect effect. The plus
    /// button comes back through punchPlus for the spin menu or the level to wire.
    /// </summary>
    static HeaderMenuListener Header(GameObject canvas, out GameObject punchPlus)
    {
        GameObject header = Make("Header", canvas, 0f, 900f);
        HeaderMenuListener listener = Add<HeaderMenuListener>(header);
        listener.coinsText = Text(header, "Coins", "0");
        listener.goldenPunchesTxt = Text(header, "GoldenPunches", "0");
        // No listener is attached here; the callers decide what the plus does.
        punchPlus = Button(header, "PunchPlus").gameObject;
        // Placed on the header object itself, where GoldenPunchShop later finds it by
        // GetComponent.
        CoinCollectFx fx = Add<CoinCollectFx>(header);
        fx.Aud = Add<AudioSource>(header, a => a.clip = new AudioClip { name = "CoinCollect" });
        fx.origin = Make("CoinOrigin", canvas, 0f, 0f);
        // The coin path runs from the canvas centre to 300 units left on the header. The punch
        // path starts 200 units lower and ends 300 units right.
        fx.destination = Make("CoinDestination", header, -300f, 0f);
        fx.CoinFX = Make("CoinFX", canvas);
        fx.coin = Make("Coin", fx.CoinFX);
        fx.punchOrigin = Make("PunchOrigin", canvas, 0f, -200f);
        fx.punchDestination = Make("PunchDestination", header, 300f, 0f);
        fx.punchFX = Make("PunchFX", canvas);
        fx.punch = Make("Punch", fx.punchFX);
        fx.Easetype = iTween.EaseType.easeOutQuad;
        fx.rate = 0.05f;
        return listener;
    }
    #endregion

    #region Assets
    /// <summary>
    /// Creates the prefabs, animator controllers, spin rewards and vehicle data shared by all
    /// scenes.
    /// </summary>
    static void BuildAssets()
    {
        HitEffect = StandIn.Prefab("HitEffect");
        GameObject hurdleEffect = StandIn.Prefab("HurdleHitEffect"), lightningEffect = StandIn.Prefab("LightningHitEffect"), splitEffect = StandIn.Prefab("SplitEffect");

        RuntimeAnimatorController player = Controller("Player_AnimController", "Idle");
        // An event named "AttackNow" fires at 0.2 into the Attack state.
        player.AddState("Attack").AddEvent(0.2f, "AttackNow");
        player.AddState("Celebrate");
        player.AddState("Defeated");
        // Registered under their names, so Resources.Load finds them; BuildPlayerSelection loads
        // the menu controller this way.
        StandIn.Resource("Player_AnimController", player);
        StandIn.Resource("Menu_AnimController", Controller("Menu_AnimController", "Idle", "Select"));

        // Kept in a field for BuildLevel, which assigns it to every enemy. The Idle and Death
        // states carry state-machine behaviours, and Death spawns HitEffect.
        enemyController = new RuntimeAnimatorController { name = "Enemy_AnimController" };
        enemyController.AddState("Idle", new EnemyIdleSMB());
        enemyController.AddState("Death", new EnemyDeathSMB { enemyHitEffect = HitEffect });
        enemyController.AddState("StartParachute");
        windowController = Controller("Window_AnimController", "Closed", "Open", "Close");

        // Players and Weapons share indices: Players[i] uses Weapons[i].
        Players = new GameObject[3];
        Weapons = new GameObject[3];
        for (int i = 0; i < Players.Length; i++)
        {
            GameObject p = Players[i] = StandIn.Prefab("Player " + i);
            Add<Animator>(p);
            Make("Spine", p, 0f, 1f, 0f);
            Make("LeftHand", p, -0.4f, 1.2f, 0.3f);
            Make("RightHand", p, 0f, 1.2f, 0.3f);

            // Each plain punch gets a physics body, a 0.3-unit box collider, a trail and a
            // WeaponController with the enemy tag and the three hit effects.
            GameObject w = Weapons[i] = StandIn.Prefab("Punch " + i);
            w.tag = "Weapon/Simple";
            Add<Animator>(w);
            Add<Rigidbody>(w);
            Add<BoxCollider>(w, b => b.size = new Vector3(0.3f, 0.3f, 0.3f));
            Add<TrailRenderer>(w);
            Add<WeaponController>(w, c => { c.tagOfEnemy = "Enemy"; c.effect_HitWithEnemy = HitEffect; c.effect_HitWithHurdle = hurdleEffect; c.effect_HitWithLightning = lightningEffect; });
        }

        // The golden punch is built like a plain one, plus split parts.
        GoldenPunch = StandIn.Prefab("GoldenPunch");
        GoldenPunch.tag = "Weapon/Golden";
        Add<Rigidbody>(GoldenPunch);
        Add<BoxCollider>(GoldenPunch, b => b.size = new Vector3(0.3f, 0.3f, 0.3f));
        Make("Model", GoldenPunch);
        Make("GoldenTrail", GoldenPunch);
        GameObject[] sides = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Two side punches sit half a unit left and right of the golden punch. Gravity is off,
            // and each has its own collider and hit effects.
            sides[i] = Make(i == 0 ? "SidePunchLeft" : "SidePunchRight", GoldenPunch, i == 0 ? -0.5f : 0.5f);
            Add<Rigidbody>(sides[i], r => r.useGravity = false);
            Add<BoxCollider>(sides[i], b => b.size = new Vector3(0.3f, 0.3f, 0.3f));
            Add<SecondaryWeapon>(sides[i], s => { s.tagOfEnemy = "Enemy"; s.effect_HitWithEnemy = HitEffect; s.effect_HitWithHurdle = hurdleEffect; s.effect_HitWithLightning = lightningEffect; });
        }
        // The sides are handed over as secPunches, along with the split effect.
        Add<WeaponController>(GoldenPunch, c => { c.tagOfEnemy = "Enemy"; c.effect_HitWithEnemy = HitEffect; c.effect_HitWithHurdle = hurdleEffect; c.effect_HitWithLightning = lightningEffect; c.g_EffectOnSplit = splitEffect; c.secPunches = sides; });

        // Six rewards, named after their type and amount, such as "Coin 50". BuildSpin lays them
        // round the wheel in this order.
        Rewards = new[] { (SpinReward.RewardType.Coin, 50), (SpinReward.RewardType.GoldenPunch, 1), (SpinReward.RewardType.Coin, 100), (SpinReward.RewardType.Coin, 20), (SpinReward.RewardType.GoldenPunch, 2), (SpinReward.RewardType.Coin, 200) }
            .Select(r => new SpinReward { name = r.Item1 + " " + r.Item2, reward = r.Item1, quantity = r.Item2 }).ToArray();

        // Traffic, trains and birds, in the order of HurdleManager.VehicleType.
        Vehicles = new[]
        {
            new VehicleObject { name = "Car", tag = "Car", radiusX = 1.5f, size = 4, speed = 2.5f },
            new VehicleObject { name = "Train", tag = "Train", radiusX = 3f, size = 2, speed = 4f },
            new VehicleObject { name = "Bird", tag = "Birds", radiusX = 0.5f, size = 3, speed = 2f },
        };
        // One controller shared by every bird, with Idle and Death states.
        RuntimeAnimatorController birdController = Controller("Bird_AnimController", "Idle", "Death");
        hurdlePrefabs = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Each prefab is named after its vehicle and also stored back into the vehicle data.
            GameObject h = hurdlePrefabs[i] = StandIn.Prefab(Vehicles[i].name);
            Vehicles[i].vehicle = h;
            // Box sizes: car 2.4×1.5×1.2, train 5×2×1.5, bird 0.6×0.4×0.6.
            Vector3 size = i == 0 ? new Vector3(2.4f, 1.5f, 1.2f) : i == 1 ? new Vector3(5f, 2f, 1.5f) : new Vector3(0.6f, 0.4f, 0.6f);
            // The setter runs inside Add, so i is read at its current value. Cars and trains have
            // their box raised by half its height so it rests on y 0; the bird's box stays
            // centred.
            Add<BoxCollider>(h, b => { b.size = size; b.center = new Vector3(0f, i == 2 ? 0f : size.y / 2f, 0f); });
            // Birds get an animated model and no engine sound. Cars and trains get a looping
            // engine clip instead.
            if (i == 2)
            {
                h.tag = "Bird";
                Add<Animator>(Make("Model", h)).runtimeAnimatorController = birdController;
            }
            else Add<AudioSource>(h, a => { a.clip = new AudioClip { name = "Engine" }; a.loop = true; });
            VehicleObject data = Vehicles[i];
            // Every vehicle moves along +x using its own VehicleObject.
            Add<HurdleMovement>(h, m => { m.myVehicleData = data; m.direction = Vector3.right; });
        }

        PunchIcon = StandIn.Prefab("PunchIcon");
        LevelTemplate = StandIn.Prefab("LevelTemplate");
        // The template receives the same parts as the real level buttons; its number text reads
        // "LevelTemplate".
        LevelButtonParts(LevelTemplate);
    }

    // The parts of a level button; its object's name is the level number.
    static LevelData LevelButtonParts(GameObject go)
    {
        // Marks the button as a UI element.
        go.AddComponent<RectTransform>();
        LevelData data = Add<LevelData>(go);
        // levelName points at the button object itself.
        data.levelName = go;
        data.levelBG = Image(go, "BG");
        // The background doubles as the clickable part; BuildLevelSelection wires its onClick.
        Add<Button>(data.levelBG.gameObject);
        data.levelImage = Image(go, "LevelImage");
        // The number text is taken from the object's name when this runs, so callers must name the
        // object first.
        data.levelNumber = Text(go, "Number", go.name);
        // Star images start inactive. Program counts the active ones to read a level's stars.
        data.levelStars = Enumerable.Range(1, 3).Select(s => Image(go, "Star" + s, false)).ToArray();
        data.levelEmptyStars = Enumerable.Range(1, 3).Select(s => Image(go, "EmptyStar" + s, false)).ToArray();
        data.levelLockedBG = Image(go, "LockedBG");
        data.lockImage = Image(go, "Lock");
        return data;
    }
    #endregion

    #region Menu scene
    /// <summary>
    /// One entry per sound: name, category and whether it loops. BuildMenu turns each into a Sound
    /// with one clip of the same name.
    /// </summary>
    static readonly (string name, Sound.SoundCategories category, bool loop)[] sounds =
    {
        ("MainMenu", Sound.SoundCategories.Music, true), ("Gameplay", Sound.SoundCategories.Music, true),
        ("RotatingPunch", Sound.SoundCategories.Sound, true), ("Punched", Sound.SoundCategories.Sound, false),
        ("HitOnEnemy", Sound.SoundCategories.Sound, false), ("HitWithHurdle", Sound.SoundCategories.Sound, false),
        ("HitWithLightning", Sound.SoundCategories.Sound, false), ("LevelFailed", Sound.SoundCategories.Sound, false),
        ("LevelWon", Sound.SoundCategories.Sound, false), ("WindowOpening", Sound.SoundCategories.Sound, false),
        ("WindowClosing", Sound.SoundCategories.Sound, false), ("Traffic", Sound.SoundCategories.Sound, true),
    };

    /// <summary>
    /// Builds the menu scene: root managers, cameras, the canvas with header and popup, the six
    /// menus and their listeners.
    /// </summary>
    static void BuildMenu()
    {
        MenuScene m = Menu = new MenuScene();
        // Root objects with no parent: events, audio, shared prefabs and ads.
        Add<EventManager>(Make("EventManager", null));
        Add<AudioManager>(Make("AudioManager", null), a => a.mySounds = sounds.Select(s => new Sound
        {
            soundName = s.name,
            soundCategories = s.category,
            shouldGenerateSource = true,
            sounds = new[] { new Sound.soundSpec { clip = new AudioClip { name = s.name }, loop = s.loop } },
        }).ToArray());
        // Found through its "AllPrefabs" tag; it holds the shared players, weapons and golden
        // punch.
        Add<PrefabsContainer>(Make("PrefabsContainer", null, tag: "AllPrefabs"), p => { p.Players = Players; p.Weapons = Weapons; p.GoldenPunch = GoldenPunch; });
        Add<UnityAdListener>(Make("Ads", null));

        // The main camera stands at (0, 1, -10) and is tagged "MainCamera".
        GameObject cameraGo = Make("Main Camera", null, 0f, 1f, -10f, tag: "MainCamera");
        Add<Camera>(cameraGo);
        // moveTo starts as the camera's own transform. ShopCameraSpot is a separate spot further
        // right and forward.
        m.Camera = Add<MainMenuCameraManager>(cameraGo, c => c.moveTo = cameraGo.transform);
        m.CameraSpot = Make("ShopCameraSpot", null, 5f, 1f, -8f).transform;
        // A second camera near the menu players. It is passed to MainMenuListener and the player
        // selection.
        Camera playerCamera = Add<Camera>(Make("PlayerCamera", null, 0f, 1f, -3f));

        // Two FPS readouts, each writing into a Text on its own object.
        GameObject fps = Make("FPSCanvas", null);
        Add<FPSCounter>(Make("FPS", fps), f => f.fpsText = f.gameObject.AddComponent<Text>());
        Add<FPSTest>(Make("FPSTest", fps), f => f.txtFps = f.gameObject.AddComponent<Text>());

        GameObject canvas = Make("MenuCanvas", null, tag: "UI");
        Add<Canvas>(canvas);
        Fade(canvas);
        m.Header = Header(canvas, out GameObject punchPlus);
        m.Zui = Add<ZUIManager>(canvas);
        Popup popup = MakePopup(canvas, out m.Popup);
        m.Zui.AllPopups = new[] { popup };

        // Only the main menu starts active, and the manager is told it is the current menu.
        m.MainMenu = MakeMenu(canvas, "MainMenu", true);
        m.LevelMenu = MakeMenu(canvas, "LevelSelection");
        m.PlayerMenu = MakeMenu(canvas, "PlayerSelection");
        m.SpinMenu = MakeMenu(canvas, "Spin");
        m.SaleMenu = MakeMenu(canvas, "Sale");
        m.SettingsMenu = MakeMenu(canvas, "Settings");
        m.Zui.CurActiveMenu = m.MainMenu;
        // Every other menu returns to the main menu through PreviousMenu, which is what Back
        // follows.
        foreach (Menu sub in new[] { m.LevelMenu, m.PlayerMenu, m.SpinMenu, m.SaleMenu, m.SettingsMenu }) sub.PreviousMenu = m.MainMenu;
        ZUIManager zui = m.Zui;

        // Main menu
        GameObject main = m.MainMenu.gameObject;
        // All four show and hide events of the main menu are forwarded to its listener.
        MainMenuListener ml = m.Main = Add<MainMenuListener>(main);
        m.MainMenu.OnShow.AddListener(ml.OnShow);
        m.MainMenu.OnHide.AddListener(ml.OnHide);
        m.MainMenu.OnShowCompleted.AddListener(ml.OnShowCompleted);
        m.MainMenu.OnHideCompleted.AddListener(ml.OnHideCompleted);
        // The unlocked spin button opens the spin menu. The locked one has no listener and carries
        // the timer text.
        ml.spinUnlockedButton = Button(main, "SpinButton", () => zui.OpenMenu(m.SpinMenu)).gameObject;
        ml.spinLockedButton = Button(main, "SpinLocked").gameObject;
        ml.spinTimerText = Text(ml.spinLockedButton, "SpinTimer");
        ml.levelSelection = m.LevelMenu;
        ml.playerSelection = m.PlayerMenu;
        ml.spinMenu = m.SpinMenu;
        ml.saleMenu = m.SaleMenu;
        // Private fields are filled through Set, by reflection.
        Set(ml, "playerContainer", Make("MenuPlayers", null, 0f, 0f, 0f));
        Set(ml, "playerCamera", playerCamera);
        ml.playerImage = Add<RawImage>(Make("PlayerImage", main));
        // Play calls CheckForTutorial, the same call Program makes directly.
        Button(main, "Play", ml.CheckForTutorial);
        Button(main, "Survival", ml.PlaySurvivalMode);
        Button(main, "Levels", () => zui.OpenMenu(m.LevelMenu));
        Button(main, "Players", () => zui.OpenMenu(m.PlayerMenu));
        Button(main, "Sale", () => zui.OpenMenu(m.SaleMenu));
        Button(main, "Settings", () => zui.OpenMenu(m.SettingsMenu));
        Button(main, "MoreGames", ml.MoreGames);
        // What the editor's "Generate MainMenu Players" left in the scene file: the players, and
        // not the unserialized scenePlayer.
        ml.InstantiatePlayer();
        // Left null after InstantiatePlayer has run, as the existing comment above describes.
        Set(ml, "scenePlayer", null);

        // The player selection needs playerCamera, and the spin menu needs the header's plus
        // button, which becomes its punchPlusButton.
        BuildLevelSelection(m);
        BuildPlayerSelection(m, playerCamera);
        BuildSpin(m, punchPlus);

        GameObject sale = m.SaleMenu.gameObject;
        // Players 1 and 2 are on sale; player 0 is not listed.
        m.Sale = Add<SaleMenuManager>(sale, s => { s.remainingTimeTxt = Text(sale, "Remaining"); s.playersToSale = new[] { 1, 2 }; s.playerContainer = Make("SalePlayers", sale); });
        Button(sale, "UnlockAll", m.Sale.UnlockAllThese);
        Button(sale, "Back", zui.Back);

        GameObject settings = m.SettingsMenu.gameObject;
        // Each setting has an icon and an on and off sprite. The icons are set when the menu
        // finishes showing.
        SettingListener sl = m.Settings = Add<SettingListener>(settings);
        sl.soundImage = Image(settings, "SoundIcon");
        sl.musicImage = Image(settings, "MusicIcon");
        sl.vibrationImage = Image(settings, "VibrationIcon");
        sl.soundEnabled = Sprite("SoundOn"); sl.soundDisabled = Sprite("SoundOff");
        sl.musicEnabled = Sprite("MusicOn"); sl.musicDisabled = Sprite("MusicOff");
        sl.vibrationEnabled = Sprite("VibrationOn"); sl.vibrationDisabled = Sprite("VibrationOff");
        m.SettingsMenu.OnShowCompleted.AddListener(sl.OnShowCompleted);
        Button(settings, "Sound", sl.ChangeSoundStatuc);
        Button(settings, "Music", sl.ChangeMusicStatuc);
        Button(settings, "Vibration", sl.ChangeVibrationStatuc);
        Button(settings, "RateUs", sl.RateUs);
        Button(settings, "MoreGames", sl.MoreGames);
        Button(settings, "RemoveAds", sl.RemoveAds);
        Button(settings, "Restore", sl.RestorePurchases);
        Button(settings, "Back", zui.Back);
    }

    static void Set(object target, string field, object value)
    {
        // Finds public or non-public instance fields on the object's runtime type. If no field of
        // that name is found, GetField returns null and the SetValue call throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Fits a golden-punch shop onto the given menu: the texts, a punch origin, the header's coin
    /// effect, a Buy button and an OnShow hook.
    /// </summary>
    static GoldenPunchMenuListener GoldenPunchShop(Menu menu, HeaderMenuListener header)
    {
        GameObject go = menu.gameObject;
        GoldenPunchMenuListener gp = Add<GoldenPunchMenuListener>(go);
        gp.punchesToGetTxt = Text(go, "PunchesToGet");
        gp.punchesPriceTxt = Text(go, "Price", "$0.99");
        gp.punchOrigin = Make("ShopPunchOrigin", go);
        // Header added CoinCollectFx on the header object, so this lookup finds it.
        gp.coinFxManager = header.GetComponent<CoinCollectFx>();
        menu.OnShow.AddListener(gp.OnShow);
        Button(go, "Buy", gp.BuyGoldenPunch);
        return gp;
    }

    /// <summary>
    /// Builds a scroll view of 24 level buttons, plus survival, play-latest and back buttons.
    /// </summary>
    static void BuildLevelSelection(MenuScene m)
    {
        GameObject go = m.LevelMenu.gameObject;
        LevelSelectionListener ls = m.LevelSelection = Add<LevelSelectionListener>(go);
        GameObject view = Make("ScrollView", go);
        view.AddComponent<RectTransform>();
        ls.scrollRect = Add<ScrollRect>(view);
        ls.levelsContent = Make("Content", view);
        ls.levelsContent.AddComponent<RectTransform>();
        // The survival lock is a child of the survival button, so hiding the button also hides the
        // lock.
        ls.survivalModeButton = Button(go, "SurvivalMode", ls.PlaySurvivalMode).gameObject;
        ls.survivalLockButton = Make("SurvivalLock", ls.survivalModeButton);
        ls.levelTemplateGO = LevelTemplate;
        ls.levelsData = Enumerable.Range(1, 3).Select(i => new LevelObjects
        {
            name = "Level Style " + i, levelName = "Style " + i, levelBG = Sprite("LevelBG" + i), levelSprite = Sprite("LevelImage" + i),
            starSprite = Sprite("Star"), starEmptySprite = Sprite("EmptyStar"), levelLockedBG = Sprite("LockedBG"), lockSprite = Sprite("Lock"),
        }).ToArray();
        // Three visual styles are shared by the 24 levels.
        ls.totalLevels = Levels;
        ls.selectedSprite = Sprite("SelectedLevel");
        ls.levels = new GameObject[Levels];
        for (int i = 0; i < Levels; i++)
        {
            int level = i + 1;
            // Buttons are named by level number and stacked 150 units apart: level 1 at y 0, level
            // 24 at y -3450.
            GameObject button = Make(level.ToString(), ls.levelsContent, 0f, -150f * i);
            LevelData data = LevelButtonParts(button);
            Button click = data.levelBG.GetComponent<Button>();
            // A click runs three steps in order: assign the level, set its difficulty, open it.
            // Each lambda captures its own copy of level.
            click.onClick.AddListener(() => ls.AssignLevel(level));
            // difficulties_Level is indexed by the level number itself, while levelEnemies in
            // Register uses level - 1.
            click.onClick.AddListener(() => ls.SetDifficulty(GameConstants.difficulties_Level[level]));
            click.onClick.AddListener(() => ls.OpenLevel(level));
            ls.levels[i] = button;
        }
        Button(go, "PlayLatest", ls.CheckForTutorial);
        Button(go, "Back", m.Zui.Back);
    }

    static void BuildPlayerSelection(MenuScene m, Camera playerCamera)
    {
        GameObject go = m.PlayerMenu.gameObject;
        // A 3D player selection. It shows the models through its camera placed 20 units to the
        // right.
        PlayerSelectionListener ps = m.PlayerSelection = Add<PlayerSelectionListener>(go);
        ps.canvasDimension = PlayerSelectionListener.CanvasDimension.Three_D;
        // The players array stays empty; the models made below go into the private
        // generatedPlayers list instead.
        ps.players = new GameObject[0];
        ps.playersContainer = Make("SelectionPlayers", null, 20f, 0f, 0f);
        ps.playerSelectionCamera = Add<Camera>(Make("SelectionCamera", null, 20f, 1f, -3f));
        ps.imageToDisplayPlayers = Add<RawImage>(Make("PlayersImage", go));
        ps.moveToTransform = Make("CameraTarget", ps.playersContainer).transform;
        ps.buyButton = Image(go, "BuyButton");
        ps.selectedPlayerImage = Image(go, "SelectedMarker");
        ps.lockedSprite = Sprite("Locked");
        ps.unlockedSprite = Sprite("Unlocked");
        ps.onLockedObjects = Make("OnLocked", go);
        ps.onUnlockedObjects = Make("OnUnlocked", go);
        ps.playerShadowPrefab = StandIn.Prefab("Shadow");
        // One slot per shared player, each with a model, a lock, a coin price and a Buy button.
        int count = Players.Length;
        ps.buyButtons = new GameObject[count];
        ps.Locks = new GameObject[count];
        ps.coins = new GameObject[count];
        List<GameObject> generated = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            int player = i;
            GameObject slot = Button(go, "PlayerButton " + i, () => ps.SetSelectedPlayer(player)).gameObject;
            // The prefab is copied under the slot. Its animator then gets the menu controller
            // registered in BuildAssets.
            GameObject model = UnityEngine.Object.Instantiate(Players[i], slot.transform);
            model.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Menu_AnimController");
            generated.Add(model);
            ps.Locks[i] = Make("Lock", slot);
            ps.coins[i] = Make("Coins", slot);
            Make("CoinIcon", ps.coins[i]);
            Text(ps.coins[i], "Price");
            ps.buyButtons[i] = Button(slot, "Buy", ps.Buy).gameObject;
        }
        // Filled through reflection with the models just made.
        Set(ps, "generatedPlayers", generated);
        ps.playersPack = new[] { Make("Pack 1", go), Make("Pack 2", go) };
        ps.horizontalScrollBar = Add<Scrollbar>(Make("ScrollBar", go));
        ps.scrollRect = Add<ScrollRect>(Make("PlayersScroll", go));
        ps.contentPanel = Make("PlayersContent", go).AddComponent<RectTransform>();
        // Called only after the scrollbar, scroll rect and content panel are assigned, since those
        // are set just above.
        ps.SetScrollValues();
        Button(go, "NextPack", ps.NextPlayersPack);
        Button(go, "PreviousPack", ps.PreviosPlayersPack);
        Button(go, "Back", m.Zui.Back);
    }

    /// <summary>
    /// Builds the spin wheel: buttons, reward slots laid round a circle, and a pointer that reports
    /// back to the listener.
    /// </summary>
    static void BuildSpin(MenuScene m, GameObject punchPlus)
    {
        GameObject go = m.SpinMenu.gameObject;
        SpinMenuListener sp = m.Spin = Add<SpinMenuListener>(go);
        // The Spin button calls ResetSpin. BonusSpin plays a video through WatchVideo.
        sp.spinButton = Button(go, "Spin", sp.ResetSpin).gameObject;
        sp.collectButton = Button(go, "Collect", sp.CollectReward).gameObject;
        sp.bonusSpinButton = Button(go, "BonusSpin", sp.WatchVideo).gameObject;
        sp.collectThingImg = Image(sp.collectButton, "Prize");
        sp.collectQuantityTxt = Text(sp.collectButton, "Quantity");
        sp.coinSprite = Sprite("Coin");
        sp.goldenPunchSprite = Sprite("GoldenPunch");
        sp.backButton = Button(go, "Back", m.Zui.Back).gameObject;
        // The header's plus button is handed to the spin listener.
        sp.punchPlusButton = punchPlus;
        // Lerp method at speed 360.
        sp.spinMethod = SpinMenuListener.SpinMethod.Lerp;
        sp.speed = 360f;
        sp.spinTimerButton = Make("SpinTimer", go);
        sp.spinTimerText = Text(sp.spinTimerButton, "Time");
        sp.origin = Make("WheelCentre", go);
        sp.spinner = Make("Wheel", go);
        // Slots sit at radius 2 from the wheel's centre, spaced evenly by reward count, clockwise
        // from the top. With six rewards, slot 0 is at (0, 2) and slot 1 at (1.73, 1).
        for (int i = 0; i < Rewards.Length; i++)
        {
            float angle = i * 360f / Rewards.Length * Mathf.Deg2Rad;
            GameObject slot = Make("Slot " + Rewards[i].name, sp.spinner, 2f * (float)Math.Sin(angle), 2f * (float)Math.Cos(angle));
            Add<BoxCollider2D>(slot, b => b.size = new Vector2(1.2f, 1.2f));
            SpinReward reward = Rewards[i];
            Add<SpinRewardContainer>(slot, c => c.reward = reward);
        }
        // The pointer sits at y 2.2, just beyond the top slot at y 2. A trigger collider with a
        // Rigidbody2D makes it touch the slot colliders as the wheel turns.
        GameObject pointer = Make("Pointer", go, 0f, 2.2f);
        Add<BoxCollider2D>(pointer, b => { b.isTrigger = true; b.size = new Vector2(0.2f, 0.4f); });
        Add<Rigidbody2D>(pointer);
        // The back reference lets the pointer report to the spin listener.
        sp.spinPointerController = Add<SpinPointerController>(pointer, p => p.spinnerController = sp);
    }
    #endregion

    #region Level scenes
    /// <summary>
    /// Builds one level scene: camera, ground, HUD and result menus, the player with its arrow,
    /// patrolling enemies, a sign, lightning, traffic and a building with windows.
    /// </summary>
    static void BuildLevel(int enemyCount, HurdleManager.VehicleType traffic)
    {
        // Replaces Level, so Program and Player reach the newest level.
        LevelScene l = Level = new LevelScene();
        // The camera is at height 6, four units back, tilted down 42 degrees toward the enemies.
        Add<Camera>(Make("Main Camera", null, 0f, 6f, -4f, tag: "MainCamera")).transform.rotation = Quaternion.Euler(42f, 0f, 0f);
        // The ground's top face is at y 0 (centre -0.5, height 1). It spans z -20 to 40, which
        // covers the enemies at about z 8.
        Add<BoxCollider>(Make("Ground", null, 0f, -0.5f, 10f, tag: "Ground"), b => b.size = new Vector3(40f, 1f, 60f));

        // Tagged "Hud".
        GameObject canvas = Make("HudCanvas", null, tag: "Hud");
        Add<Canvas>(canvas);
        Fade(canvas);
        // Text objects for winning and losing, found by tag.
        Make("UIText-Great", canvas, tag: "UIText/OnWin");
        Make("UIText-TryAgain", canvas, tag: "UIText/OnLose");
        l.Header = Header(canvas, out GameObject punchPlus);
        l.Zui = Add<ZUIManager>(canvas);
        l.Zui.AllPopups = new[] { MakePopup(canvas, out l.Popup) };
        ZUIManager zui = l.Zui;

        // Only the HUD starts active. Pause and the golden-punch shop return to it through
        // PreviousMenu.
        l.HudMenu = MakeMenu(canvas, "Hud", true);
        l.PauseMenu = MakeMenu(canvas, "Pause");
        l.CompleteMenu = MakeMenu(canvas, "LevelComplete");
        l.FailedMenu = MakeMenu(canvas, "LevelFailed");
        l.SaveMeMenu = MakeMenu(canvas, "SaveMe");
        l.GoldenPunchMenu = MakeMenu(canvas, "GoldenPunchShop");
        l.Zui.CurActiveMenu = l.HudMenu;
        // A chained assignment: both menus get the HUD as their previous menu.
        l.PauseMenu.PreviousMenu = l.GoldenPunchMenu.PreviousMenu = l.HudMenu;

        // HUD
        GameObject hud = l.HudMenu.gameObject;
        // The HUD holds the counters, the buttons, the tutorial hints and links to every result
        // menu.
        HudManager h = l.Hud = Add<HudManager>(hud);
        h.attackTrigger = "Attack";
        h.container = Make("Container", hud);
        h.txtTotalPunches = Text(h.container, "Punches");
        h.txtPunchesMsg = Text(h.container, "PunchesMessage");
        h.txtEnemiesRemaining = Text(h.container, "Enemies");
        h.goldenPunchesTxt = Text(h.container, "GoldenPunches");
        // Attack calls Attack, then triggers the "Attack" event named in attackTrigger.
        l.AttackButton = Button(h.container, "Attack", h.Attack, () => h.TriggerEvent(h.attackTrigger));
        h.attackButton = l.AttackButton.gameObject;
        // Using a golden punch only triggers the event named by EventManager.instance.
        l.GoldenPunchButton = Button(h.container, "UseGoldenPunch", () => h.TriggerEvent(EventManager.instance.useGoldenWeaponEvent));
        h.goldenPunch = l.GoldenPunchButton.gameObject;
        h.pauseButton = Button(h.container, "PauseButton", () => zui.OpenMenu(l.PauseMenu)).gameObject;
        h.tutorialContainer = Make("Tutorial", hud);
        h.tutorialTap = Make("TapHere", h.tutorialContainer);
        // These four hints start hidden.
        h.goldenPunchTutorial = Make("GoldenPunchHint", hud, active: false);
        h.gPTapHere = Make("TapToSplit", hud, active: false);
        h.enemyPointer = Make("EnemyPointer", hud, active: false);
        h.punchesPointer = Make("PunchesPointer", hud, active: false);
        h.levelCompleteMenu = l.CompleteMenu;
        h.levelFailedMenu = l.FailedMenu;
        h.hudMenu = l.HudMenu;
        h.pauseMenu = l.PauseMenu;
        h.saveMeMenu = l.SaveMeMenu;
        h.goldenPunchMenu = l.GoldenPunchMenu;
        h.punchToAdd = PunchIcon;
        h.punchDestination = Make("PunchesCounter", h.container, -400f, 800f);
        // EnemyOnScreen is on the canvas, outside the HUD container.
        h.origin = Make("EnemyOnScreen", canvas);
        h.survivalLevelBG = Make("SurvivalLevel", hud);
        h.survivalLevelsText = Text(h.survivalLevelBG, "SurvivalLevelNumber");

        // Pause
        GameObject pause = l.PauseMenu.gameObject;
        PauseMenuListener pl = l.Pause = Add<PauseMenuListener>(pause);
        // Resume calls the listener and then opens the HUD menu.
        Button(pause, "Resume", pl.Resume, () => zui.OpenMenu(l.HudMenu));
        Button(pause, "Restart", pl.Restart);
        Button(pause, "Home", pl.Home);
        Button(pause, "Levels", pl.LevelSelection);
        Button(pause, "Settings", pl.Settings);

        // Level complete
        GameObject complete = l.CompleteMenu.gameObject;
        // Listens for the end of the complete menu's show. It owns the stars, the coin text and
        // the result buttons.
        LevelCompleteListener lc = l.Complete = Add<LevelCompleteListener>(complete);
        l.CompleteMenu.OnShowCompleted.AddListener(lc.OnShowCompleted);
        l.Stars = Add<StarWonController>(Make("Stars", complete));
        // Three star objects start inactive. PlayLevel counts the active ones when reporting the
        // stars won.
        l.Stars.starObjects = Enumerable.Range(1, 3).Select(i => Make("Star" + i, l.Stars.gameObject, active: false)).ToArray();
        // The star controller is shared with the complete listener.
        lc._starsController = l.Stars;
        lc.coinsEarnedText = Text(complete, "CoinsEarned");
        l.CollectButton = Button(complete, "Collect", lc.CollectCoins);
        lc.collectButton = l.CollectButton.gameObject;
        // DoubleUp calls WatchVideo and carries a UI animation.
        l.DoubleButton = Button(complete, "DoubleUp", lc.WatchVideo);
        lc.doubleUpButton = l.DoubleButton.gameObject;
        lc.doubleUpButton.AddComponent<UIAnimation>();
        // DoubleUp starts hidden. Program prints whether it is shown after Collect.
        lc.doubleUpButton.SetActive(false);
        // Linked to the header's plus button.
        lc.addPunchButton = punchPlus.GetComponent<Button>();
        // Next runs HudManager.NextLevel, not a method of the complete listener.
        l.NextButton = Button(complete, "Next", h.NextLevel);
        l.HomeButton = Button(complete, "Home", lc.Home);
        // Next, Restart, Home and Levels are handed over as one group.
        lc.deactivateonCoins = new[] { l.NextButton, Button(complete, "Restart", lc.RestartLevel), l.HomeButton, Button(complete, "Levels", lc.LevelSelection) };
        lc.coinImage = Image(complete, "RewardIcon");
        lc.coinSprite = Sprite("Coin");
        lc.goldenPunchSprite = Sprite("GoldenPunch");
        lc.survivedLevelBG = Make("SurvivedLevels", complete);
        lc.levelsCompletedText = Text(lc.survivedLevelBG, "LevelsCompleted");

        // Level failed
        GameObject failed = l.FailedMenu.gameObject;
        LevelFailedListener lf = l.Failed = Add<LevelFailedListener>(failed);
        Button(failed, "Restart", lf.RestartLevel);
        Button(failed, "Home", lf.Home);
        Button(failed, "Levels", lf.LevelSelection);
        Button(failed, "FreeCoins", lf.WatchVideo);

        // Save me
        GameObject saveMe = l.SaveMeMenu.gameObject;
        SaveMenuListener sm = l.SaveMe = Add<SaveMenuListener>(saveMe);
        sm.fillArea = Image(saveMe, "Fill");
        // The curve rises from 0 at time 0 to 1 at time 3.
        sm.animateCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 1f));
        Button(saveMe, "WatchVideo", sm.WatchVideo);

        // The golden punch shop, opened from the HUD's plus, where HudManager opens it too.
        GoldenPunchMenuListener shop = l.GoldenPunchShop = GoldenPunchShop(l.GoldenPunchMenu, l.Header);
        // The HUD's plus first runs AssignCurrentPrev and then opens the shop.
        l.PunchPlusButton = Button(h.container, "GoldenPunchPlus", shop.AssignCurrentPrev, () => zui.OpenMenu(l.GoldenPunchMenu));
        Button(l.GoldenPunchMenu.gameObject, "Back", zui.Back);
        Add<FPSTest>(Make("FPS", canvas), f => f.txtFps = f.gameObject.AddComponent<Text>());

        // The player's spot with its aiming arrow on the ground.
        GameObject playerGo = Make("Player", null);
        // The arrow root sits 0.05 above the ground's top at y 0. PlayerEssentials turns the
        // arrow, and Player.ArrowOnEnemy casts along its forward direction.
        GameObject arrowRoot = Make("ArrowRoot", playerGo, 0f, 0.05f, 0f);
        Make("ArrowHint", arrowRoot);
        l.Arrow = Make("Arrow", arrowRoot);
        l.Player = Add<PlayerEssentials>(playerGo);
        // Private fields set by reflection: the arrow object, a 30-degree rotation angle and a
        // speed factor of 20.
        Set(l.Player, "arrow", l.Arrow);
        Set(l.Player, "angleRotation", 30f);
        Set(l.Player, "speedFactor", 20f);

        // The enemies on their patrol, in front of the player.
        GameObject enemiesGo = Make("Enemies", null);
        // A start wait of 1 and a wait offset of -1.
        l.EnemyMovement = Add<EnemyMovement>(enemiesGo, e => { e.waitOnStart = 1f; e.wait_Offset = -1f; });
        Movement[] movements = new Movement[enemyCount];
        l.Enemies = new EnemyDeathManager[enemyCount];
        for (int i = 0; i < enemyCount; i++)
        {
            // Enemies stand on an 8-unit circle around the player. Two enemies sit at -10 and +10
            // degrees; otherwise they start at -15 and step by 15, so three stand at -15, 0 and
            // 15. An enemy at 0 degrees is at (0, 0, 8).
            float angle = (enemyCount == 2 ? -10f + 20f * i : -15f + 15f * i) * Mathf.Deg2Rad;
            float x = 8f * (float)Math.Sin(angle), z = 8f * (float)Math.Cos(angle);
            GameObject enemy = Make("Enemy " + (i + 1), enemiesGo, x, 0f, z, tag: "Enemy");
            // The box is 1×2.2×1 with its centre at y 1, so it spans y -0.1 to 2.1 and any flat
            // cast above the ground reaches it.
            Add<BoxCollider>(enemy, b => { b.size = new Vector3(1f, 2.2f, 1f); b.center = new Vector3(0f, 1f, 0f); });
            Add<Animator>(enemy).runtimeAnimatorController = enemyController;
            NavMeshAgent agent = Add<NavMeshAgent>(enemy, a => a.speed = 1f);
            l.Enemies[i] = Add<EnemyDeathManager>(enemy);
            Make("Spine", enemy, 0f, 1f, 0f);
            // On bird levels the last enemy arrives by parachute.
            if (i == enemyCount - 1 && traffic == HurdleManager.VehicleType.Bird)
                Add<ParachuteEnemy>(enemy, p => { p.startingDuration = new Vector2(0.5f, 1.5f); p.enemyNumber = 1; });
            // Patrol points lie 2.5 units either side of the start, at the same z. They are
            // children of Enemies, not of the enemy, so they stay put while it walks.
            Transform[] points = { Make("Patrol A", enemiesGo, x - 2.5f, 0f, z).transform, Make("Patrol B", enemiesGo, x + 2.5f, 0f, z).transform };
            movements[i] = new Movement { enemyName = enemy.name, agent = agent, movements = points, speed = 1f };
        }
        // The movement list holds one entry per enemy, in the same order as Level.Enemies.
        l.EnemyMovement.enemies = movements;

        // A sign that a punch knocks loose, and lightning that stops a punch, off the enemies' lines.
        GameObject post = Make("SignPost", null, -2.3f, 0f, 4.4f);
        // The sign and the lightning sit 2.3 units left and right at z 4.4, about 27.6 degrees off
        // straight ahead (atan 2.3/4.4), both at height 1.2.
        l.Sign = Make("Sign", post, 0f, 1.2f, 0f, tag: "InteractableHurdle");
        Add<BoxCollider>(l.Sign, b => b.size = new Vector3(0.8f, 0.8f, 0.2f));
        l.Lightning = Make("Lightning", null, 2.3f, 1.2f, 4.4f, tag: "Lightning");
        Add<BoxCollider>(l.Lightning, b => b.size = new Vector3(0.8f, 0.8f, 0.2f));

        // Traffic across the street, one kind a level.
        int kind = (int)traffic;
        // Birds fly at height 1.2; cars and trains keep to the ground.
        float laneHeight = traffic == HurdleManager.VehicleType.Bird ? 1.2f : 0f;
        l.Hurdles = Add<HurdleManager>(Make("Hurdles", null), hm =>
        {
            hm.vehicleType = traffic;
            hm.vehicles = new[] { new HurdleData { hurdlePrefab = hurdlePrefabs[kind], vehicleData = Vehicles[kind] } };
            // Two lanes start at x -12, at z 5 and 6.5, between the player and the enemies. Each
            // is turned 90 degrees about y.
            hm.vehicleStartPosition = new List<Vehicle>
            {
                new Vehicle { lane = 1, position = new Vector3(-12f, laneHeight, 5f), rotation = new Vector3(0f, 90f, 0f) },
                new Vehicle { lane = 2, position = new Vector3(-12f, laneHeight, 6.5f), rotation = new Vector3(0f, 90f, 0f) },
            };
        });
        // Both name the "Traffic" entry from the menu's sounds table.
        Add<ManageGOSound>(Make("StreetNoise", null), s => s.soundToAssign = "Traffic");
        Add<PlayLevelSound>(Make("LevelSound", null), s => s.levelSound = "Traffic");

        // The building stands at z 16, behind the enemies.
        GameObject building = Make("Building", null, 0f, 0f, 16f);
        l.Windows = Add<WindowsManager>(building, w =>
        {
            // Four windows at height 4, at x -3, -1, 1 and 3, all sharing one controller.
            w.windows = Enumerable.Range(1, 4).Select(i => Add<Animator>(Make("Window " + i, building, i * 2f - 5f, 4f), a => a.runtimeAnimatorController = windowController)).ToArray();
            // Two windows open at a time.
            w.windowAtATime = 2; w.startWait = 1f; w.waveWait = 3f; w.objectWait = 0.5f; w.openDuration = 2.5f;
        });
    }
    #endregion
}
