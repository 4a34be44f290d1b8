/*
 * Builds the menu and game scenes in code. Each builder creates objects, adds components and then
 * fills their private serialized fields by reflection, as a loaded Unity scene would. Components
 * that buttons call into are created first with empty fields, so the OnClick lambdas can capture
 * them. Their fields are set once the objects they refer to exist. Blank named sprites and clips
 * fill the art and sound slots, and the message popup is built last in both scenes.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Scene 0 (menu) and scene 1 (game), built in code with the wiring a Unity scene holds: the
/// objects in creation order, the serialized fields, the buttons' OnClick actions and blank
/// placeholder sprites and clips.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The parent is set before the active flag, and a null parent leaves the object at the root.
    /// Pooled elements pass active false, so PoolControl finds them free.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>Adds the component (or takes the one there) and sets its serialized fields.</summary>
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // Taking the existing component lets a builder add a component early, hand it to button
        // lambdas, and set its fields here later. Fields are looked up by name on T, private ones
        // included. A name that T does not declare makes GetField return null, and SetValue then
        // throws.
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }

    static Text Label(string name, GameObject parent, string text = "") => Add<Text>(Obj(name, parent), ("text", text));
    /// <summary>
    /// Button's onClick is set as a plain Action, the same one Host.Click invokes.
    /// </summary>
    static Button Btn(string name, GameObject parent, Action onClick) => Add<Button>(Obj(name, parent), ("onClick", onClick));
    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static FadeScreenControl Fade()
    {
        GameObject screen = Obj("Fade Screen");
        screen.AddComponent<Animator>();
        // Three walker children, each with its own Animator, fill the fade control's _walkers.
        Animator[] walkers = Enumerable.Range(1, 3).Select(i => Obj("Walker " + i, screen).AddComponent<Animator>()).ToArray();
        return Add<FadeScreenControl>(screen, ("_walkers", walkers));
    }

    /// <summary>The music and fx toggles: buttons with the icon that AudioManager swaps.</summary>
    static void Audio(AudioManager audio, GameObject parent)
    {
        // One mixer backs both the music and fx groups, and the background source starts marked as
        // playing. Each toggle button gets the Image whose sprite AudioManager swaps. Both sprite
        // arrays hold the on sprite at index 0 and the off sprite at index 1.
        AudioMixer mixer = new AudioMixer { name = "Mixer" };
        AudioSource music = Obj("Background Music", audio.gameObject).AddComponent<AudioSource>();
        music.isPlaying = true;
        Add<AudioManager>(audio.gameObject, ("_musicMixer", new AudioMixerGroup { audioMixer = mixer }), ("_fxMixer", new AudioMixerGroup { audioMixer = mixer }),
            ("_musicImage", Btn("Music", parent, audio.ToggleMusic).gameObject.AddComponent<Image>()),
            ("_fxImage", Btn("Fx", parent, audio.ToggleFx).gameObject.AddComponent<Image>()),
            ("_musicSprites", new[] { Art("music on"), Art("music off") }), ("_fxSprites", new[] { Art("fx on"), Art("fx off") }),
            ("_backgroundMusic", music), ("_fxAudioSource", Obj("Fx Source", audio.gameObject).AddComponent<AudioSource>()),
            ("_menuButFx", Clip("button")));
    }

    static void Popup()
    {
        GameObject holder = Obj("Message Popup");
        MessagePopup popup = holder.AddComponent<MessagePopup>();
        GameObject panel = Obj("Popup", holder);
        // i is the Select parameter, so each lambda keeps its own index: the first button calls
        // PressButton(0) and the second PressButton(1). Each button gets a "Text" child that
        // ShowMessage relabels.
        Button[] buttons = Enumerable.Range(0, 2).Select(i =>
        {
            Button button = Btn("Popup Button " + (i + 1), panel, () => popup.PressButton(i));
            Label("Text", button.gameObject);
            return button;
        }).ToArray();
        // The fields are set only after the buttons exist, because the buttons' lambdas already
        // capture the popup.
        Add<MessagePopup>(holder, ("_panel", panel), ("_message", Label("Message", panel)), ("_buttons", buttons));
    }

    public static void Menu()
    {
        Add<DataManager>(Obj("DataManager"));
        FadeScreenControl fade = Fade();
        AudioManager audio = Obj("Audio Manager").AddComponent<AudioManager>();
        MenuManager menu = Obj("Menu Manager").AddComponent<MenuManager>();
        // The help slide buttons capture this variable, but it is assigned only after the slides
        // exist. The lambdas read it when clicked, so by then they reach the HelpControl.
        HelpControl help = null;

        GameObject[] panels = { Obj("Main Panel"), Obj("Shop Panel"), Obj("Brain Shop Panel"), Obj("Help Panel") };
        // Every menu button plays the button sound before its own action.
        Button B(int panel, string name, Action onClick) => Btn(name, panels[panel], () => { audio.PlayButtonFx(); onClick(); });
        // Row i holds the buttons of panels[i]: 0 main, 1 shop, 2 brain shop, 3 help. The
        // ChangePanel numbers use the same indices.
        Button[][] buttons =
        {
            new[] { B(0, "Play", menu.StartNewGame), B(0, "Shop", () => menu.ChangePanel(1)), B(0, "Help", () => menu.ChangePanel(3)), B(0, "Main Menu Ad", menu.ShowMainMenuAd) },
            new[] { B(1, "Buy Barrel", menu.BuyBarrels), B(1, "Buy Meat", menu.BuyMeat), B(1, "Buy Tnt", menu.BuyTnt), B(1, "Shop Ad", menu.ShowMainShopAd),
                    B(1, "Brain Shop", () => menu.ChangePanel(2)), B(1, "Back", () => menu.ChangePanel(0)) },
            new[] { B(2, "Buy 100 Brains", () => Store.Purchase("get100brains", () => menu.GetBrains(100), menu.GetBrainsFailed)),
                    B(2, "Buy 500 Brains", () => Store.Purchase("get500brains", () => menu.GetBrains(500), menu.GetBrainsFailed)),
                    B(2, "Brain Shop Ad", menu.ShowBrainShopAd), B(2, "Back", () => menu.ChangePanel(1)) },
            new[] { B(3, "Previous Slide", () => help.ChangeSlide(false)), B(3, "Next Slide", () => help.ChangeSlide(true)), B(3, "Rate", menu.RateHorrorCity), B(3, "Back", () => menu.ChangePanel(0)) },
        };
        // The music and fx toggles go on the main panel.
        Audio(audio, panels[0]);

        // PanelButtons is the scripts' own serializable wrapper, filled as the Inspector does.
        Type wrapper = typeof(MenuManager).Assembly.GetType("PanelButtons");
        // The array is of the wrapper type itself, so it can be assigned to MenuManager's
        // _panelButtons field. Passing true to Activator allows a non-public constructor. Each
        // entry's thePanelButtons gets one row of buttons, in panel order.
        Array panelButtons = Array.CreateInstance(wrapper, buttons.Length);
        for (int i = 0; i < buttons.Length; i++)
        {
            object entry = Activator.CreateInstance(wrapper, true);
            wrapper.GetField("thePanelButtons").SetValue(entry, buttons[i]);
            panelButtons.SetValue(entry, i);
        }

        // The shop texts come in the order Brains, Meat, Barrels, Tnt, and each gets an Animator.
        Text[] items = new[] { "Brains", "Meat", "Barrels", "Tnt" }.Select(name => Label(name, panels[1])).ToArray();
        foreach (Text item in items) item.gameObject.AddComponent<Animator>();
        // Brains Granted has no parent, so it sits outside every panel; its Text child carries the
        // message.
        GameObject brainsGranted = Obj("Brains Granted");
        Label("Text", brainsGranted);

        // Each panel gets its Animator here, and _menuPanels lists them in the panels' order.
        Add<MenuManager>(menu.gameObject, ("_menuPanels", panels.Select(p => p.AddComponent<Animator>()).ToArray()), ("_panelButtons", panelButtons),
            ("_itemsTexts", items), ("_brainsGranted", brainsGranted), ("_mainMenuAd", "mainMenuReward"), ("_mainShopAd", "mainShopReward"),
            ("_brainShopAd", "brainShopReward"), ("_fadeScreenControl", fade), ("_audioManager", audio));

        string[] slides = { "Tap the zombies to smash them.", "Pick up the brains they drop.", "Barrels block, meat slows, TNT explodes." };
        // Only the first slide starts active, and each slide gets one text child.
        GameObject[] slideObjects = slides.Select((text, i) => Obj("Slide " + (i + 1), panels[3], i == 0)).ToArray();
        for (int i = 0; i < slides.Length; i++) Label("Slide Text", slideObjects[i], slides[i]);
        help = Add<HelpControl>(Obj("Help Control"), ("_infoSlides", slideObjects));

        Popup();
    }

    public static void Game()
    {
        // The game manager, panels control and audio manager are created before the HUD, so its
        // button lambdas can capture them.
        FadeScreenControl fade = Fade();
        AudioManager audio = Obj("Audio Manager").AddComponent<AudioManager>();
        GameManager game = Obj("Game Manager").AddComponent<GameManager>();
        GamePanelsControl panels = Obj("Game Panels").AddComponent<GamePanelsControl>();

        Obj("Wave Control").AddComponent<WaveControl>();
        PlaceItem placeItem = Obj("Place Item").AddComponent<PlaceItem>();

        GameObject hud = Obj("HUD");
        // The place buttons pass 0, 1 and 2. This is the barrel, meat and tnt order that PlaceItem
        // and GameManager's _items texts share.
        Button[] hudButtons =
        {
            Btn("Pause", hud, () => { audio.PlayButtonFx(); panels.ControlPausePanel(true); game.PauseUnpause(); }),
            Btn("Place Barrel", hud, () => placeItem.SelectItem(0)),
            Btn("Place Meat", hud, () => placeItem.SelectItem(1)),
            Btn("Place Tnt", hud, () => placeItem.SelectItem(2)),
        };

        GameObject pausePanel = Obj("Pause Panel");
        Button[] pauseButtons =
        {
            Btn("Resume", pausePanel, () => { game.PauseUnpause(); panels.ControlPausePanel(false); }),
            Btn("Restart", pausePanel, () => panels.RestartGame(true)),
            Btn("Menu", pausePanel, panels.ReturnToMainMenu),
        };
        Audio(audio, pausePanel);

        GameObject gameOverPanel = Obj("Game Over Panel");
        Text[] stats = { Label("Score Stat", gameOverPanel), Label("High Score Stat", gameOverPanel), Label("Brains Stat", gameOverPanel) };
        GameObject title = Obj("Game Title", gameOverPanel);
        Add<Image>(title, ("sprite", Art("title")));
        Button[] gameOverButtons =
        {
            Btn("Revive", gameOverPanel, game.RestoreLives),
            Btn("Restart", gameOverPanel, () => panels.RestartGame(false)),
            Btn("Menu", gameOverPanel, panels.ReturnToMainMenu),
            Btn("Share", gameOverPanel, game.shareImage),
        };

        GameObject pools = Obj("Pools");
        // Eleven pool parents, indexed as PoolControl reads them: 0 zombie, 1 boss, 2 barrel, 3
        // meat, 4 tnt, 9 blood and 10 brain. Indices 5 to 8 stay empty.
        GameObject[] pool = Enumerable.Range(0, 11).Select(i => Obj("Pool " + i, pools)).ToArray();
        GameObject Pooled(int index, string name, string tag, float width, float height)
        {
            // Elements start inactive, with a box collider centred on them. Overlap uses half
            // extents, so a zombie (0.8 by 1) and a barrel (1 by 1) touch when their centres are
            // less than 0.9 apart in x and less than 1 apart in y.
            GameObject element = Obj(name, pool[index], false, tag);
            element.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            return element;
        }
        // There are twelve zombies. With WaveControl's defaults a wave brings 3 + wave − 1, so
        // wave 10 needs all twelve. In a larger wave, a call that finds all twelve active gets
        // child 0 back and moves it.
        for (int i = 0; i < 12; i++) Add<EnemyAI>(Pooled(0, "Zombie", "Enemy", 0.8f, 1), ("_zombieAppear", Clip("zombie appear")), ("_zombieDie", Clip("zombie die")));
        for (int i = 0; i < 3; i++)
        {
            GameObject boss = Pooled(1, "Boss Zombie", "Enemy", 1, 1.2f);
            // Bosses share the zombie script with _bossLikeZombie set. They are told apart by a
            // tinted SpriteRenderer and a slightly larger collider.
            boss.AddComponent<SpriteRenderer>().color = new Color(0.6f, 1, 0.6f);
            Add<EnemyAI>(boss, ("_bossLikeZombie", true), ("_zombieAppear", Clip("zombie appear")), ("_zombieDie", Clip("zombie die")));
        }
        for (int i = 0; i < 5; i++)
        {
            Add<Barrel>(Pooled(2, "Barrel", "Barrel", 1, 1), ("_barrelPlaced", Clip("barrel placed")));
            Add<Meat>(Pooled(3, "Meat", "Meat", 0.8f, 0.8f), ("_meatPlaced", Clip("meat placed")), ("_meatEaten", Clip("meat eaten")));
            GameObject tnt = Pooled(4, "Tnt", "Tnt", 0.8f, 0.8f);
            // The explosion child starts inactive and is tagged "Explosion" until Tnt switches it
            // on. Its 3 by 3 box reaches farther than the tnt's own 0.8 box.
            GameObject explosion = Obj("Explosion", tnt, false, "Explosion");
            explosion.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
            Add<Tnt>(tnt, ("_tntPlaced", Clip("tnt placed")), ("_tntExplosion", Clip("explosion")), ("_explosion", explosion));
            Add<Brain>(Pooled(10, "Brain", "Brain", 0.6f, 0.6f), ("_pickBrainSound", Clip("brain picked")));
        }
        // Blood has no collider and no shown tag, so it never triggers and Show does not list it.
        for (int i = 0; i < 10; i++) Obj("Blood", pool[9], false).AddComponent<Blood>();
        // PoolControl receives the parents' transforms in index order.
        PoolControl poolControl = Add<PoolControl>(pools, ("_pools", pool.Select(p => p.transform).ToArray()));

        GameObject dummy = Obj("Dummy");
        // The dummy keeps the default 1 by 1 collider. PlaceItem was created earlier for the HUD
        // buttons and gets its _dummy only now.
        dummy.AddComponent<BoxCollider2D>();
        Add<DummyItem>(dummy, ("_placeItemManager", placeItem));
        Add<PlaceItem>(placeItem.gameObject, ("_dummy", dummy));

        // Below the view: a zombie that walks into it has walked out.
        GameObject outside = Obj("Outside", tag: "Outside");
        outside.AddComponent<BoxCollider2D>().size = new Vector2(20, 2);
        // With orthographicSize 5 the box centre sits at y = −6.5 and spans −7.5 to −5.5. A
        // zombie's half height is 0.5, so the two overlap once |y + 6.5| < 1.5. That happens as
        // soon as the zombie's centre drops below −5, the view's bottom edge.
        outside.transform.position = new Vector3(0, -Camera.main.orthographicSize - 1.5f);

        // The HUD item texts go in barrel, meat, tnt order. _lifeSprites holds the full heart at 0
        // and the empty one at 1. _reviveButton is the game over panel's first button, Revive.
        Add<GameManager>(game.gameObject, ("audioManager", audio), ("poolControl", poolControl), ("placeItem", placeItem), ("_gamePanelsControl", panels),
            ("_items", new[] { Label("Barrels", hud), Label("Meat", hud), Label("Tnt", hud) }), ("_score", Label("Score", hud)), ("_wave", Label("Wave", hud)),
            ("_lives", Enumerable.Range(1, 3).Select(i => Obj("Life " + i, hud).AddComponent<Image>()).ToArray()),
            ("_lifeSprites", new[] { Art("heart full"), Art("heart empty") }), ("_damageScreen", Obj("Damage Screen").AddComponent<Animator>()),
            ("_gameOverSound", Clip("game over")), ("_reviveButton", gameOverButtons[0].gameObject), ("_gameTitle", title));
        // GamePanelsControl gets both panels' Animators and buttons, the HUD buttons as
        // _mainScreenButtons, and the stats in score, high score, brains order.
        Add<GamePanelsControl>(panels.gameObject, ("_pausePanel", pausePanel.AddComponent<Animator>()), ("_pauseButtons", pauseButtons),
            ("_gameOverPanel", gameOverPanel.AddComponent<Animator>()), ("_gameOverButtons", gameOverButtons), ("_count", Clip("count")),
            ("_mainScreenButtons", hudButtons), ("_audioManager", audio), ("_fadeScreenControl", fade), ("_statsTexts", stats));

        Popup();
    }
}
