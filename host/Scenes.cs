// The four scenes, built in code as a designer would have laid them out in the editor: 0 main menu, 1 quick race,
// 2 online race, 3 nearby race. Each object the scripts look up by tag or name or hold in a public field, with its
// components, children and references; objects are created in an order that lets every Awake find what it needs.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Every builder is static and shares the fields below, so what one build stores (the mixer, the
/// prefab roots) is still there for the next scene build.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One mixer for the whole run, created by Register; Fill, Menu and Race all hand out this same
    /// instance, so they assign null unless Register has run first.
    /// </summary>
    static AudioMixer mixer;
    /// <summary>
    /// Prefab roots made by Prefabs(); each is built only while its field is null, so later scene
    /// builds reuse the same objects.
    /// </summary>
    static GameObject popUp, achItem, loader, dailyReward, aiCar, opponentCar, road;
    static readonly Color on = new Color(0, 1, 0), off = new Color(1, 0, 0);
    /// <summary>
    /// Field names on ColorPalette and CustomColorPalette, in the same order as the parts array in
    /// Menu; entry i here is paired with entry i there, so both must keep eight entries in this
    /// order.
    /// </summary>
    static readonly string[] carParts = { "BodySR", "RimFrontSR", "RimRearSR", "BreakFrontSR", "BreakRearSR", "DiscFrontSR", "DiscRearSR", "DecalSR" };

    /// <summary>Makes these builders the engine's scene builder.</summary>
    public static void Register()
    {
        mixer = new AudioMixer { name = "Mixer" };
        // Index 0 builds the menu and every other index goes to Race, where 1 and 2 pick their own
        // finish line and any other value, 3 included, gets the nearby one.
        PlayerLoop.sceneBuilder = n => { if (n == 0) Menu(); else Race(n); };
    }

    // ---- helpers ----
    static GameObject Obj(string name, Transform parent = null, string tag = null, bool active = true)
    {
        // A child of a RectTransform gets a RectTransform of its own so it takes part in UI
        // layout; a child of a plain Transform, or a root, keeps an ordinary Transform.
        var g = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With false the child keeps its local position, rotation and scale rather than being
        // shifted to hold its world placement.
        if (parent != null) g.transform.SetParent(parent, false);
        if (tag != null) g.tag = tag;
        g.SetActive(active);
        return g;
    }
    /// <summary>
    /// The object already has its name, parent and tag when the component is added, so code that
    /// runs on adding it can already find it by tag.
    /// </summary>
    static T Make<T>(string name, Transform parent = null, string tag = null) where T : Component { return Obj(name, parent, tag).AddComponent<T>(); }
    static Button Btn(string name, Transform parent, string tag = null)
    {
        var b = Make<Button>(name, parent, tag);
        // The Image becomes the button's target graphic, which is what Button.image hands back, so
        // the achievement prefab can read it from there.
        b.targetGraphic = b.gameObject.AddComponent<Image>();
        return b;
    }
    /// <summary>
    /// Only a root with a RectTransform, named Canvas; no Canvas component is added, but children
    /// made through Obj under it get RectTransforms.
    /// </summary>
    static Transform Canvas() { return new GameObject("Canvas", typeof(RectTransform)).transform; }
    static T Prefab<T>(string name, bool ui = true) where T : Component
    {
        var g = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        PlayerLoop.MakePrefab(g);
        return g.AddComponent<T>();
    }
    /// <summary>
    /// Blank sprites named by index, e.g. Sprites("rims", 5) gives rims0 to rims4.
    /// </summary>
    static Sprite[] Sprites(string name, int n) { return Enumerable.Range(0, n).Select(i => new Sprite { name = name + i }).ToArray(); }
    /// <summary>
    /// Writes a public field by name through reflection; GetField gives null for a name it does not
    /// find, so a misspelt name fails here with a NullReferenceException, and a value of the wrong
    /// type throws ArgumentException.
    /// </summary>
    static void Set(Component c, string field, object value) { c.GetType().GetField(field).SetValue(c, value); }

    /// <summary>
    /// Gives each still-empty public field of c (all, or those named; "x*" names a prefix) a part of its own under
    /// parent, named after the field: UI controls, sprite renderers, animators, transforms, objects, blank sprites and
    /// clips, the mixer.
    /// </summary>
    static void Fill(Component c, Transform parent, params string[] names)
    {
        foreach (var f in c.GetType().GetFields())
        {
            // With no names every field qualifies; otherwise a name matches exactly or, when it
            // ends in '*', as a prefix: "incoming*" takes both incomingButton and incomingText. &&
            // binds tighter than ||, so the prefix test applies only to starred names.
            if (names.Length > 0 && !names.Any(n => n == f.Name || n.EndsWith("*") && f.Name.StartsWith(n.TrimEnd('*')))) continue;
            var v = f.GetValue(c);
            // A field already set is left alone, so targeted calls come first and a later call
            // without names puts everything still empty under a general parent; a Unity object
            // that compares equal to null also counts as empty.
            if (v != null && !(v is UnityEngine.Object o && o == null)) continue;
            var t = f.FieldType;
            object part = null;
            // Sprites and clips are bare assets with no object; objects, transforms, buttons and
            // the listed component types each get a child under parent named after the field; any
            // other field type, such as numbers, strings, arrays or scripts, stays empty.
            if (t == typeof(Sprite)) part = new Sprite { name = f.Name };
            else if (t == typeof(AudioClip)) part = new AudioClip { name = f.Name };
            else if (t == typeof(AudioMixer)) part = mixer;
            else if (t == typeof(GameObject)) part = Obj(f.Name, parent);
            else if (t == typeof(Transform)) part = Obj(f.Name, parent).transform;
            else if (t == typeof(RectTransform)) part = new GameObject(f.Name, typeof(RectTransform)).transform;
            else if (t == typeof(Button)) part = Btn(f.Name, parent);
            else if (t.Namespace == "UnityEngine.UI" || t == typeof(Animator) || t == typeof(SpriteRenderer) || t == typeof(ParticleSystem))
                part = Obj(f.Name, parent).AddComponent(t);
            // Only the RectTransform case is made without a parent, so it is attached here,
            // keeping its local values.
            if (part is RectTransform rt) rt.SetParent(parent, false);
            if (part != null) f.SetValue(c, part);
        }
    }

    /// <summary>
    /// Fourteen colours in a new array on every call, so ColorManager and each ColorPalette get
    /// their own; the swatch loop in Menu reads exactly fourteen entries and throws if this list
    /// gets shorter.
    /// </summary>
    static Color[] Palette()
    {
        return new[] { Color.white, Color.black, new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0),
            new Color(0, 1, 1), new Color(1, 0, 1), new Color(0.5f, 0.5f, 0.5f), new Color(1, 0.5f, 0), new Color(0.5f, 0, 0.5f),
            new Color(0.6f, 0.3f, 0.1f), new Color(1, 0.6f, 0.8f), new Color(0, 0.5f, 0) };
    }

    /// <summary>The singletons that keep the sprites (each later copy destroys itself).</summary>
    static void Managers()
    {
        Make<RimsManager>("RimsManager").rimsSprites = Sprites("rims", 5);
        Make<StickerManager>("StickerManager").stickerSprites = Sprites("sticker", 14);
    }

    /// <summary>A screen-covering Image tagged Fader; the camera's blur starts at its full size.</summary>
    static void FaderOn(Transform canvas)
    {
        // The Image and the Fader share one object tagged Fader; Fill then makes every empty Fader
        // field a child of it, which is where fadeText on the next line comes from.
        var f = Make<Image>("Fader", canvas, "Fader").gameObject.AddComponent<Fader>();
        Fill(f, f.transform);
        f.fadeText.text = "Loading...";
    }

    // ---- prefabs (assets: made once, kept across scene loads) ----
    static void Prefabs()
    {
        if (popUp == null)
        {
            var p = Prefab<PopUp>("PopUp");
            // popUpMessage is placed first, under the root; the untargeted Fill that follows would
            // otherwise put it under the hidden ad object with the rest.
            Fill(p, p.transform, "popUpMessage");
            p.ad = Obj("ad", p.transform, null, false);
            Fill(p, p.ad.transform);
            popUp = p.gameObject;
        }
        if (achItem == null)
        {
            var a = Prefab<AchievementPrefab>("AchievementItem");
            // The button is made by hand so its Image can be shared as achbuttonImage; its label
            // goes inside it and every other empty field under the prefab root, the same order the
            // daily reward uses below.
            a.achButton = Btn("achButton", a.transform);
            a.achbuttonImage = a.achButton.image;
            Fill(a, a.achButton.transform, "achButtonText");
            Fill(a, a.transform);
            achItem = a.gameObject;
        }
        if (loader == null) loader = Prefab<Image>("Loader").gameObject;
        if (dailyReward == null)
        {
            var d = Prefab<DailyRewardPrefab>("DailyReward");
            d.claimButton = Btn("claimButton", d.transform);
            Fill(d, d.claimButton.transform, "claimButtonText");
            Fill(d, d.transform);
            dailyReward = d.gameObject;
        }
        if (aiCar == null) aiCar = CarPrefab<AIController>("AICar", "AICar");
        if (opponentCar == null) opponentCar = CarPrefab<OpponentController>("OpponentCar", null);
        if (road == null) road = Prefab<SpriteRenderer>("Road", false).gameObject;
    }

    /// <summary>A car the game instantiates: its script off until the race set-up turns it on, wheels, parts, a collider.</summary>
    static GameObject CarPrefab<T>(string name, string tag) where T : MonoBehaviour
    {
        var c = Prefab<T>(name, false);
        if (tag != null) c.tag = tag;
        c.enabled = false;
        Fill(c, c.transform);
        c.gameObject.AddComponent<BoxCollider2D>();
        return c.gameObject;
    }

    // ---- scene 0: the main menu ----
    static void Menu()
    {
        // Prefabs run first, since the GameController, the menu controller and the managers below
        // are handed popUp, achItem, loader, dailyReward and the car prefabs.
        Prefabs();
        Make<ColorStringConverter>("ColorStringConverter");
        Managers();
        Make<ColorManager>("ColorManager").paletteColors = Palette();
        Make<GooglePlayManager>("GooglePlayManager");
        Make<NearbyManager>("NearbyManager");
        Make<NormalAdManager>("NormalAdManager");

        // Tagged GameController so scripts can find it by tag; the coins clip made here is shared
        // with the menu controller further down.
        var gc = Make<GameController>("GameController", null, "GameController");
        gc.gameObject.AddComponent<AudioSource>();
        gc.coins = new AudioClip { name = "coins" };
        gc.aMixer = mixer;
        gc.soundOnColor = on; gc.soundOffColor = off;
        gc.AIcar = aiCar;
        gc.opponentCarPref = opponentCar;

        var cam = Make<Camera>("MainCamera", null, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        var music = cam.gameObject.AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "music" };
        music.loop = true;
        cam.gameObject.AddComponent<BlurOptimized>();
        cam.gameObject.AddComponent<MainMenuAnimation>();

        var car = Make<MenuCar>("MenuCar", null, "MenuCar");
        Fill(car, car.transform);
        // The sticker renderer starts hidden; the race scenes do the same with the player car's
        // DecalSR.
        car.stickerR.enabled = false;

        var canvas = Canvas();
        var res = canvas.gameObject.AddComponent<ResolutionManager>();
        res.rectransform = (RectTransform)canvas;
        res.Refheight = 720;
        var side = Make<AnchorAspectFitter>("SideMenu", canvas);
        side.rectT = (RectTransform)side.transform;
        // Anchored to the right 30% of the canvas (x from 0.7 to 1) at full height, pivoting on
        // its right edge.
        side.rectT.anchorMin = new Vector2(0.7f, 0); side.rectT.anchorMax = new Vector2(1, 1); side.rectT.pivot = new Vector2(1, 0.5f);
        var handle = Make<HandleForRes>("Handle", side.transform);
        handle.rt = (RectTransform)handle.transform;

        // The menu controller and its panels.
        var mmc = Make<MainMenuController>("MainMenuControl", canvas, "MainMenuControl");
        var ui = mmc.transform;
        mmc.buttonAudioSource = mmc.gameObject.AddComponent<AudioSource>();
        mmc.aMixer = mixer;
        mmc.coins = gc.coins;
        mmc.soundOnColor = on; mmc.soundOffColor = off;
        mmc.activeColor = new Color(1, 0.8f, 0); mmc.disabledColor = new Color(0.5f, 0.5f, 0.5f); mmc.noColor = new Color(1, 1, 1, 0);
        mmc.raceMenu = Obj("raceMenu", ui);
        // Each panel's named Fill runs before the untargeted Fill(mmc, ui) further down, so these
        // buttons land inside their own panel rather than directly under the controller.
        Fill(mmc, mmc.raceMenu.transform, "onlineButton", "lanButton");
        mmc.quickRaceMenu = Obj("quickRaceMenu", ui, null, false);
        Fill(mmc, mmc.quickRaceMenu.transform, "quickRaceEasy", "quickRaceHard", "quickRacePro", "halfLength", "fullLength");
        mmc.onlineRaceMenu = Obj("onlineRaceMenu", ui, null, false);
        Fill(mmc, mmc.onlineRaceMenu.transform, "cancelButton");
        // The pending-invitations button and label stand where an invitation can reach them while the online or race menu is closed.
        Fill(mmc, ui, "incoming*");
        Make<Text>("Text", mmc.incomingButton.transform);
        mmc.incomingText.enabled = false;
        mmc.localLanMenu = Obj("localLanMenu", ui, null, false);
        mmc.garageMenu = Obj("garageMenu", ui, null, false);

        var stats = Make<Animator>("StatsPanel", ui);
        mmc.statsAnim = stats;
        // For each tab the button goes into the field of that name and a content object into the
        // field with "Content" appended, so every name here must match a MainMenuController field
        // exactly; only the stats content starts active.
        foreach (var tab in new[] { "statsMenu", "leaderBoardMenu", "achievementsMenu", "dailyRewardsMenu" })
        {
            var b = Btn(tab, stats.transform);
            // Only these two buttons carry an Animator, which AchievementsManager and
            // DailyRewardManager read back with GetComponent below.
            if (tab == "achievementsMenu" || tab == "dailyRewardsMenu") b.gameObject.AddComponent<Animator>();
            Set(mmc, tab, b.gameObject);
            Set(mmc, tab + "Content", Obj(tab + "Content", stats.transform, null, tab == "statsMenu"));
        }
        // These prefix fills need the content fields set by the loop above, so they must stay
        // after it.
        Fill(mmc, mmc.statsMenuContent.transform, "quickRace*", "onlineRace*", "lanRace*", "totalRace*", "best*");
        Fill(mmc, mmc.leaderBoardMenuContent.transform, "leaderSignInButton", "leaderBoardUI");
        Fill(mmc, mmc.achievementsMenuContent.transform, "achSignInButton", "achievementUI");
        mmc.leaderBoardUI.interactable = false;
        mmc.achievementUI.interactable = false;

        mmc.specialOffersMenu = Make<Animator>("specialOffersMenu", ui).gameObject;
        Fill(mmc, mmc.specialOffersMenu.transform, "remove*", "addMoney");
        mmc.removeAds.interactable = false;
        mmc.addMoney.interactable = false;

        mmc.warningObject = Obj("warningObject", ui, null, false);
        mmc.warningText = Make<Text>("warningText", mmc.warningObject.transform);
        mmc.warningText.gameObject.AddComponent<Animator>();
        Btn("closeWarning", mmc.warningObject.transform).gameObject.AddComponent<HideWarning>().parentObj = mmc.warningObject;
        mmc.disableButtonsObj = Obj("disableButtonsObj", ui, null, false);
        mmc.popUp = popUp;
        // One pop-up parent under the canvas, shared by the menu controller, RewardedAdManager and
        // both colour panels.
        mmc.popUpParent = Obj("PopUpParent", canvas);
        // Every menu-controller field still empty now goes directly under the controller.
        Fill(mmc, ui);

        // The managers behind the tabs.
        var am = Make<AchievementsManager>("AchievementManager", canvas, "AchievementManager");
        // Reads the Animator added to the achievements tab button in the loop above; before that
        // loop GetComponent would give null.
        am.achievementMenuAnim = mmc.achievementsMenu.GetComponent<Animator>();
        am.optionsMenuAnim = Make<Animator>("optionsButton", ui);
        am.achParent = Obj("achParent", mmc.achievementsMenuContent.transform);
        am.loaderParent = Obj("loaderParent", mmc.achievementsMenuContent.transform);
        am.achPrefab = achItem;
        am.loaderPrefab = loader;
        am.starsprites = Sprites("star", 4);

        var lb = Make<LeaderBoardManager>("LeaderBoardManager", canvas, "LeaderBoardManager");
        lb.listParent = Obj("listParent", mmc.leaderBoardMenuContent.transform);
        lb.onlineWinBoard = Obj("onlineWinBoard", lb.listParent.transform);
        lb.moneyBoard = Obj("moneyBoard", lb.listParent.transform);
        Fill(lb, lb.onlineWinBoard.transform, "winner*");
        Fill(lb, lb.moneyBoard.transform, "rich*");
        lb.loaderParent = Obj("loaderParent", mmc.leaderBoardMenuContent.transform);
        lb.loaderPrefab = loader;
        // The manager's sign-in button is the same object as the menu's leaderSignInButton, made
        // by Fill above.
        lb.signInButton = mmc.leaderSignInButton.gameObject;

        var dr = Make<DailyRewardManager>("DailyRewardManager", canvas, "DailyRewardManager");
        dr.rewardParent = Obj("rewardParent", mmc.dailyRewardsMenuContent.transform);
        dr.rewardPrefab = dailyReward;
        dr.rewardMenuAnim = mmc.dailyRewardsMenu.GetComponent<Animator>();

        var ra = Make<RewardedAdManager>("RewardedAdManager", canvas, "RewardedAdManager");
        ra.popUp = popUp;
        ra.popUpParent = mmc.popUpParent;

        // The garage's colour panels, closed; they preview on the menu car's parts.
        SpriteRenderer[] parts = { car.body, car.rimsF, car.rimsB, car.breakF, car.breakB, car.discF, car.discB, car.stickerR };
        foreach (var type in new[] { typeof(ColorPalette), typeof(CustomColorPalette) })
        {
            // Both panels start inactive under the canvas; every Set below needs the two palette
            // types to declare public fields with these exact names.
            var panel = Obj(type.Name, canvas, null, false);
            var cp = panel.AddComponent(type);
            Set(cp, "mainMenuControl", mmc);
            Set(cp, "garageMenu", mmc.garageMenu);
            Set(cp, "popUp", popUp);
            Set(cp, "popUpParent", mmc.popUpParent);
            for (int i = 0; i < parts.Length; i++) Set(cp, carParts[i], parts[i]);
            var palette = Obj("colorPalette", panel.transform).transform;
            Set(cp, "colorPalette", palette);
            if (cp is ColorPalette p)
            {
                p.paletteColors = Palette();
                for (int i = 0; i < 14; i++) Make<Image>("color" + i, palette).color = p.paletteColors[i];
            }
            else
            {
                // The cast holds because the canvas root, the panel and colorPalette all carry
                // RectTransforms, so this Image's object does too; the picker is then filled in as
                // its child.
                var hsv = Make<Image>("hsvColorImg", palette);
                ((CustomColorPalette)cp).hsvColorImg = (RectTransform)hsv.transform;
                ((RectTransform)hsv.transform).sizeDelta = new Vector2(256, 256);
                Fill(cp, hsv.transform, "picker");
            }
            Fill(cp, panel.transform);
        }

        // Made last, so the fader is the canvas's last child and is drawn over everything built
        // before it.
        FaderOn(canvas);
    }

    // ---- scenes 1, 2, 3: the races ----
    static void Race(int scene)
    {
        Prefabs();
        Managers();
        Make<ObjectPool>("ObjectPool").objectPrefabs = new[] { road };

        var cam = Make<Camera>("MainCamera", null, "MainCamera");
        cam.transform.position = new Vector3(2.5f, 1, -10);
        cam.gameObject.AddComponent<CameraFollow>();
        cam.gameObject.AddComponent<BlurOptimized>();
        var bg = Make<BackGroundBlur>("Background");
        // bg is set to its own renderer before Fill, so Fill leaves that field alone and fills
        // only the rest.
        bg.bg = bg.gameObject.AddComponent<SpriteRenderer>();
        Fill(bg, bg.transform);
        var ground = Obj("GroundParent", null, "GroundParent");
        Make<SpriteRenderer>("Road", ground.transform);

        var hud = Canvas();
        // The player's car: the first wheel joint is the driven (front) one.
        var player = Obj("PlayerCar", null, "Player");
        var rb = player.AddComponent<Rigidbody2D>();
        player.AddComponent<WheelJoint2D>();
        player.AddComponent<WheelJoint2D>();
        player.AddComponent<AudioSource>();
        player.AddComponent<BoxCollider2D>();
        var ec = player.AddComponent<EngineController>();
        var cc = player.AddComponent<CarController>();
        // These three are wired by hand to the car's own components, so the Fill calls below skip
        // them.
        cc.rb = rb;
        cc.engineControl = ec;
        cc.aSource = player.GetComponent<AudioSource>();
        // The HUD controls go onto the canvas first; the untargeted Fill that follows puts the
        // remaining fields under the car, where these would otherwise end up too.
        Fill(cc, hud, "gearText", "speadText", "positionSlider", "rpmImg");
        Fill(cc, player.transform);
        var data = player.AddComponent<PlayerCarData>();
        Fill(data, player.transform);
        data.DecalSR.enabled = false;
        Make<Slider>("AIPosition", hud, "AIPosition");

        // The finish line, its trigger off until the race is set up, its score table and back button.
        var finish = Obj("FinishLine", null, "FinishLine");
        var trigger = finish.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.enabled = false;
        // Scene 1 gets the quick-race line, 2 the online one, any other the nearby one; each type
        // must expose public cc, scoreTable and backButton fields for the Set calls below.
        var line = finish.AddComponent(scene == 1 ? typeof(QuickGameFinishLine) : scene == 2 ? typeof(OnlineGameFinishLine) : typeof(LocalFinishLine));
        var table = Obj("scoreTable", hud, null, false);
        var back = Btn("backButton", hud).gameObject;
        // The quick race's back button carries no extra script; online and nearby races add their
        // own.
        if (scene == 2) back.AddComponent<OnlineBackButton>();
        if (scene == 3) back.AddComponent<LocalBackButton>();
        Set(line, "cc", cc);
        Set(line, "scoreTable", table);
        Set(line, "backButton", back);
        // The score table starts hidden, and the finish line's remaining fields are filled under
        // it.
        Fill(line, table.transform);

        var countDown = Make<CountDownPrefab>("CountDown", hud, "CountDown");
        countDown.aSource = countDown.gameObject.AddComponent<AudioSource>();
        var anim = countDown.gameObject.AddComponent<Animator>();
        // The Counting clip calls playSmallSound at positions 0, 1 and 2, and FinishCountDown at
        // 3.
        for (int i = 0; i < 3; i++) anim.AddEvent("Counting", i, "playSmallSound");
        anim.AddEvent("Counting", 3, "FinishCountDown");
        Fill(countDown, countDown.transform, "smallSound", "startSound");

        // Only the quick race has a tutorial, and its hint text starts hidden.
        if (scene == 1)
        {
            var tutorial = Make<GameTutorial>("Tutorial", hud, "Tutorial");
            Fill(tutorial, tutorial.transform);
            tutorial.hintText.gameObject.SetActive(false);
        }

        var sound = Make<EngineSoundController>("EngineSoundController");
        sound.engineSounds = Enumerable.Range(0, 4).Select(i => new AudioClip { name = "engine" + i }).ToArray();
        sound.mixer = mixer;
        Make<AudioMixerReference>("audioMixerComp", null, "audioMixerComp").aMixer = mixer;
        Btn("inGameSoundButton", hud, "inGameSoundButton").gameObject.AddComponent<InGameSoundToggler>();

        // Made last again, so the fader is drawn over the whole HUD.
        FaderOn(hud);
    }
}
