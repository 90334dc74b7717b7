// The LevelSelect scene (title, main menu, settings, zone and level select, popups, store, customisation)
// and its prefabs (MenuPoint, MenuLevel, MenuZoneU, MenuZoneLocked, the store's product and the
// customisation screen's button), as the Unity editor's assets would hold them: objects, components and
// inspector fields only. What a button does, the game's classes do.
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the LevelSelect scene and registers the menu's prefabs with EngineHost by name.
/// BuildLevelSelect reads two of those prefabs back through Resources.Load by the same paths, so
/// Register must have run before the scene is loaded.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// Used both where the prefab is registered and where the store loads it, so the two paths
    /// cannot drift apart.
    /// </summary>
    public const string STORE_PRODUCT_PREFAB = "MenuPrefabs/StoreProduct";
    public const string CUSTOMISATION_BUTTON_PREFAB = "MenuPrefabs/CustomisationButton";

    /// <summary>
    /// Nothing is built here: each prefab is registered as a lambda or method, and EngineHost calls
    /// it only when that scene or prefab is asked for.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("LevelSelect", BuildLevelSelect);

        // This prefab is only an object carrying scMenuPoint and has no fields to wire, so it
        // needs no builder method.
        EngineHost.RegisterPrefab("MenuPoint", () => SceneKit.Make("MenuPoint", null, typeof(scMenuPoint)));
        EngineHost.RegisterPrefab("MenuLevel", BuildMenuLevel);
        // Both zone prefabs share one builder and differ only in the root's name. The name is all
        // that tells a copy of MenuZoneU from one of MenuZoneLocked.
        EngineHost.RegisterPrefab("MenuZoneU", () => BuildMenuZone("MenuZoneU"));
        EngineHost.RegisterPrefab("MenuZoneLocked", () => BuildMenuZone("MenuZoneLocked"));
        EngineHost.RegisterPrefab(STORE_PRODUCT_PREFAB, BuildStoreProduct);
        EngineHost.RegisterPrefab(CUSTOMISATION_BUTTON_PREFAB, BuildCustomisationButton);

        // The planets some levels show on the level select in place of the plain one (UnlockedModel).
        foreach (JSONNode level in SceneKit.LevelEntries())
        {
            // `model` is declared inside the loop body, so each registered lambda captures its own
            // level's name and not the last one. Levels with no UnlockedModel, or an empty one,
            // register nothing.
            string model = level["UnlockedModel"];
            if (!string.IsNullOrEmpty(model)) EngineHost.RegisterPrefab("CustomLevelPlanets/" + model, () => SceneKit.Make(model, null));
        }

        // Once a popup's out clip finishes, its object is turned off, as a clip event would do in
        // the editor.
        HideWhenPlayed("ZoneUnlockedOut");
        HideWhenPlayed("InformationPoup_Out");

        // What the fade clip leaves behind: the screen covered.
        Animator.RegisterStateEnd("FadeOut", animator =>
        {
            // Only alpha changes; the fade's colour stays. An Animator with no Image beside it is
            // left alone.
            Image image = animator.GetComponent<Image>();
            if (image != null)
            {
                Color c = image.color;
                image.color = new Color(c.r, c.g, c.b, 1f);
            }
        });
    }

    // A popup whose out clip has played is hidden.
    static void HideWhenPlayed(string state)
    {
        // Deactivates the Animator's own object, so the Animator must sit on the popup's root and
        // not on a child.
        Animator.RegisterStateEnd(state, animator => animator.gameObject.SetActive(false));
    }

    static void BuildLevelSelect()
    {
        // The persistent singleton first, so that a second one (after a load) stands down before the
        // menu wakes.
        SceneKit.Make("Controller", null, typeof(scController));

        // The AudioSource is added by hand and not through Make's types, so that the same
        // component is stored in the field.
        var uiAudio = SceneKit.Add<scUIAudio>("UIAudio", null);
        uiAudio.m_audioSource = uiAudio.gameObject.AddComponent<AudioSource>();
        SceneKit.Make("Analytics", null, typeof(scAnalyticsLogger));
        SceneKit.Make("InputHandler", null, typeof(scInputHandler));
        // Kept so that the global menu can be handed the same detector further down.
        var quality = SceneKit.Add<scAutomaticQualityDetection>("QualityDetection", null);

        // scPurchaser and the ad implementation share one object. The purchaser is linked both
        // ways with the store automater further down.
        GameObject purchaserObject = SceneKit.Make("Purchaser", null, typeof(scPurchaser), typeof(scFyberImplementation));
        var purchaser = purchaserObject.GetComponent<scPurchaser>();

        // The camera: its parent holds scLevelSelectCamera; the rig's animator moves it between screens.
        GameObject cameraRig = SceneKit.Make("CameraRig", null, typeof(scLevelSelectCamera), typeof(Animator));
        // The camera is a child of this rig, so the rig's Animator moves the camera by moving its
        // parent.
        cameraRig.transform.position = new Vector3(150f, 20f, 0f);
        GameObject cameraObject = SceneKit.Make("Main Camera", cameraRig.transform, typeof(Camera), typeof(AudioListener));
        cameraObject.tag = "MainCamera";

        // The rings: the zone select in the centre of its ring, the level select (off until a zone
        // is opened) in the centre of its own.
        var levelSelect = SceneKit.Add<scLevelSelectController>("LevelRing", null);
        // The level ring starts at z 300, away from the zone ring at the origin. It is disabled so
        // that only the zone ring is active until a zone opens. MenuScene.Show skips a disabled
        // ring.
        levelSelect.transform.position = new Vector3(0f, 0f, 300f);
        levelSelect.enabled = false;
        var zoneSelect = SceneKit.Add<scZoneSelectController>("ZoneRing", null);
        zoneSelect.transform.position = Vector3.zero;
        // The zone ring holds the level ring so that opening a zone can hand over to it.
        zoneSelect.m_levelSelectController = levelSelect;

        // Every UI piece below hangs under this canvas. SceneKit.Fill runs on it at the very end,
        // after all the fields here have been set.
        Transform canvas = SceneKit.Make("MenuCanvas", null, typeof(RectTransform)).transform;

        var menu = SceneKit.Add<scGlobalMenuController>("GlobalMenu", canvas);
        GameObject menuObject = menu.gameObject;
        menu.m_frontPageCamera = cameraObject.GetComponent<Camera>();
        // The menu's Animator and AudioSource sit on the menu object itself.
        menu.m_mainMenuAnimator = menuObject.AddComponent<Animator>();
        menu.m_menuCameraAnimator = cameraRig.GetComponent<Animator>();
        menu.m_audioSource = menuObject.AddComponent<AudioSource>();
        menu.m_menuMusicIntro = Resources.Load<AudioClip>("Audio/MenuMusicIntro");
        menu.m_menuMusic = Resources.Load<AudioClip>("Audio/MenuMusic");
        menu.m_automaticQualityDetection = quality;

        // Title screen.
        menu.m_frontInstructionText = SceneKit.Label("TapToStart", canvas);
        // The cover stays hidden until the menu shows it.
        menu.m_canvasCover = SceneKit.Make("CanvasCover", canvas, typeof(Image));
        menu.m_canvasCover.SetActive(false);

        // Settings.
        Transform settings = SceneKit.Make("Settings", canvas).transform;
        menu.m_backgroundMusicVolume = SceneKit.Label("MusicVolume", settings);
        menu.m_sfxVolume = SceneKit.Label("EffectsVolume", settings);
        menu.m_qualityTextHigh = SceneKit.Label("QualityHigh", settings, localisationID: "LABEL_QUALITYHIGH");
        menu.m_qualityTextLow = SceneKit.Label("QualityLow", settings, localisationID: "LABEL_QUALITYLOW");

        // Main menu pieces.
        menu.m_newCustomisationsUnlocked = SceneKit.Label("NewUnlocksBadge", canvas, localisationID: "LABEL_NEW").gameObject;
        menu.m_planetTapAnimator = SceneKit.Add<Animator>("Planet", canvas);
        var lives = SceneKit.Add<scTotalLivesDisplay>("LivesDisplay", canvas);
        lives.m_totalLives = SceneKit.Label("LivesCount", lives.transform);

        // The fade over everything, which is also the screen flash.
        GameObject fade = SceneKit.Make("Fade", canvas, typeof(Image), typeof(Animator), typeof(scTurnOffAnimatorWhenImageAlpha0), typeof(scScreenFlash));
        fade.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        fade.GetComponent<Animator>().enabled = false;
        menu.m_fadeAnimator = fade.GetComponent<Animator>();
        menu.m_fadeTurnOffScript = fade.GetComponent<scTurnOffAnimatorWhenImageAlpha0>();

        // Popups.
        Transform popups = SceneKit.Make("Popups", canvas).transform;
        menu.m_specialOfferPopup = BuildSpecialOfferPopup(popups);
        menu.m_awardPrizesPopup = BuildAwardPrizesPopup(popups);
        menu.m_zoneUnlockedPopupController = BuildZoneUnlockedPopup(popups);
        // The menu's popups animator is the very Animator of the zone-unlocked popup, not a
        // separate one.
        menu.m_popupsAnimator = menu.m_zoneUnlockedPopupController.m_popupAnimator;
        // The same builder LevelPrefabs uses for its out-of-lives prefab, so the menu and the
        // levels get the same layout.
        menu.m_outOfLifePopup = BuildOutOfLivesPopup(popups);

        // Fields are wired first and the object is turned off last, so the popup stays hidden
        // until the menu shows it. Each help popup and the bonus game popup below follow this
        // order.
        GameObject customisationHelp = SceneKit.Make("CustomisationHelp", popups, typeof(Animator));
        menu.m_customisationHelpAnimator = customisationHelp.GetComponent<Animator>();
        menu.m_customisationInfoText = SceneKit.Label("CustomisationInfo", customisationHelp.transform);
        customisationHelp.SetActive(false);

        GameObject bonusHelp = SceneKit.Make("BonusGameHelp", popups, typeof(Animator));
        menu.m_bonusGameHelpAnimator = bonusHelp.GetComponent<Animator>();
        menu.m_bonusgameInfoText = SceneKit.Label("BonusGameInfo", bonusHelp.transform);
        bonusHelp.SetActive(false);

        menu.m_bonusGamePopup = SceneKit.Make("BonusGamePopup", popups, typeof(Animator));
        menu.m_bonusGamePopupAnimator = menu.m_bonusGamePopup.GetComponent<Animator>();
        menu.m_bonusGamePopup.SetActive(false);

        // The store screen.
        Transform store = SceneKit.Make("GameStore", canvas).transform;
        var storeAutomater = store.gameObject.AddComponent<scStoreAutomater>();
        storeAutomater.m_purchaser = purchaser;
        // This works only because Register has already registered this path, which it does before
        // the scene can load.
        storeAutomater.m_storeItemPrefab = (GameObject)Resources.Load(STORE_PRODUCT_PREFAB);
        storeAutomater.m_mainTabParent = SceneKit.Make("MainTab", store, typeof(RectTransform));
        // The store's product list is loaded as a TextAsset from Resources; nothing in this file
        // registers it.
        storeAutomater.m_mainTabJson = (TextAsset)Resources.Load("StoreProducts");
        // The link is made both ways: the automater knows the purchaser and the purchaser knows
        // the automater.
        purchaser.m_storeAutomater = storeAutomater;

        var restore = SceneKit.Add<scRestoreIAPPopup>("RestorePopup", store);
        // Only the panel child is hidden. The scRestoreIAPPopup object itself stays active, and
        // the popup shows or hides the panel through m_enableObj.
        restore.m_enableObj = SceneKit.Make("RestorePanel", restore.transform, typeof(Animator));
        restore.m_animator = restore.m_enableObj.GetComponent<Animator>();
        restore.m_messageText = SceneKit.Label("RestoreMessage", restore.m_enableObj.transform);
        restore.m_enableObj.SetActive(false);

        // The customisation screen.
        Transform customisation = SceneKit.Make("CustomisationScreen", canvas).transform;
        var automater = customisation.gameObject.AddComponent<scCustomisationMenuAutomater>();
        automater.m_buttonPrefab = (GameObject)Resources.Load(CUSTOMISATION_BUTTON_PREFAB);
        // Each customisation category gets its own parent, so the automater places ship, trail and
        // colour buttons separately.
        automater.m_modelButtonParent = SceneKit.Make("ShipButtons", customisation).transform;
        automater.m_trailButtonParent = SceneKit.Make("TrailButtons", customisation).transform;
        automater.m_materialButtonParent = SceneKit.Make("ColourButtons", customisation).transform;
        menu.m_customisationAutomater = automater;
        GameObject lockedText = SceneKit.Make("LockedText", customisation, typeof(Animator));
        menu.m_customisationLockedTextAnimator = lockedText.GetComponent<Animator>();

        SceneKit.Fill(canvas.gameObject);
    }

    // For the host's show: the menu's screen and the item in the centre of the ring in use.
    public static void Show(System.IO.TextWriter output)
    {
        // Host.Show calls this on every scene. In a level scene there is no global menu, so it
        // prints nothing.
        scGlobalMenuController menu = Object.FindObjectOfType<scGlobalMenuController>();
        if (menu == null) return;
        output.WriteLine("menu: " + menu.CurrentMenuState);
        scMenuController ring = menu.ActiveController;
        // With no ring in use, or a ring that is disabled (as the level ring is until a zone
        // opens), there is no centre to report.
        if (ring == null || !ring.enabled) return;
        foreach (scMenuItem item in Object.FindObjectsOfType<scMenuItem>())
        {
            int index;
            // Every live menu item is asked of the ring, and only those in its selectable slot are
            // printed; the slot index is not used. The first Text under the item gives the printed
            // name: ZoneNumber for a zone, LevelText for a level.
            if (ring.MenuItemIsInSelectableSlot(item, out index))
                output.WriteLine((ring is scZoneSelectController ? "zone" : "level") + " in the centre: " + item.GetComponentInChildren<Text>().text);
        }
    }

    // ---- popups ----

    public static scSpecialOfferPopupController BuildSpecialOfferPopup(Transform parent)
    {
        // Both contents are built here and the controller chooses which to show. The popup is
        // public because a level's action menu reuses it as its free power-ups window.
        var popup = SceneKit.Add<scSpecialOfferPopupController>("SpecialOfferPopup", parent);
        popup.m_popupAnimator = popup.gameObject.AddComponent<Animator>();
        popup.m_specialOfferContent = SceneKit.Make("SpecialOffer", popup.transform);
        popup.m_freePowerupsContent = SceneKit.Make("FreePowerups", popup.transform);
        popup.gameObject.SetActive(false);
        return popup;
    }

    public static scAwardPrizesPopup BuildAwardPrizesPopup(Transform parent)
    {
        // Also used by a level's action menu, as the prize popup a level skip ends with.
        var popup = SceneKit.Add<scAwardPrizesPopup>("AwardPrizesPopup", parent);
        popup.m_popupAnimator = popup.gameObject.AddComponent<Animator>();
        popup.m_iconImage = SceneKit.Add<Image>("Icon", popup.transform);
        popup.m_titleText = SceneKit.Label("PrizeTitle", popup.transform);
        popup.m_messageText = SceneKit.Label("PrizeMessage", popup.transform);
        popup.gameObject.SetActive(false);
        return popup;
    }

    static scZoneUnlockedPopupController BuildZoneUnlockedPopup(Transform parent)
    {
        var popup = SceneKit.Add<scZoneUnlockedPopupController>("ZoneUnlockedPopup", parent);
        popup.m_popupAnimator = popup.gameObject.AddComponent<Animator>();
        popup.m_zoneNumberText = SceneKit.Label("UnlockedZoneNumber", popup.transform);
        popup.m_nextZoneInfo = SceneKit.Make("NextZoneInfo", popup.transform);
        popup.m_starsForNextZoneText = SceneKit.Label("StarsForNextZone", popup.m_nextZoneInfo.transform);
        popup.gameObject.SetActive(false);
        return popup;
    }

    // The out-of-lives popup, inactive until shown.
    public static scOutOfLifePopup BuildOutOfLivesPopup(Transform parent)
    {
        var popup = SceneKit.Add<scOutOfLifePopup>("OutOfLivesPopup", parent);
        popup.m_popupAnimator = popup.gameObject.AddComponent<Animator>();
        // Five hearts, named Heart1 to Heart5 through the i + 1 offset.
        popup.m_heartFillImages = new Image[5];
        for (int i = 0; i < popup.m_heartFillImages.Length; i++)
        {
            popup.m_heartFillImages[i] = SceneKit.Add<Image>("Heart" + (i + 1), popup.transform);
        }
        popup.m_timeRemainingText = SceneKit.Label("TimeRemaining", popup.transform);
        popup.m_timeRemainingText2 = SceneKit.Label("TimeRemaining2", popup.transform);
        popup.m_iapPriceText = SceneKit.Label("UnlimitedLivesPrice", popup.transform);
        popup.gameObject.SetActive(false);
        return popup;
    }

    // ---- prefabs ----

    static GameObject BuildMenuLevel()
    {
        GameObject root = SceneKit.Make("MenuLevel", null, typeof(scLevelMenuItem));
        var item = root.GetComponent<scLevelMenuItem>();
        item.m_unlockedObject = SceneKit.Make("Unlocked", root.transform);
        item.m_lockedObject = SceneKit.Make("Locked", root.transform);
        item.m_skipLevelObject = SceneKit.Make("SkipLevel", root.transform);
        // LevelText is a child of the formatter's object. This is why LevelScenes.Show looks for a
        // label's formatter on the label's parent as well as on the label.
        var formatter = SceneKit.Add<UI_AutoTextFormatter>("LevelLabel", root.transform);
        item.m_levelAutoTextFormatter = formatter;
        item.m_levelText = SceneKit.Label("LevelText", formatter.transform);
        return root;
    }

    static GameObject BuildMenuZone(string name)
    {
        GameObject root = SceneKit.Make(name, null, typeof(scZoneMenuItem));
        root.GetComponent<scZoneMenuItem>().m_zoneNumberText = SceneKit.Label("ZoneNumber", root.transform);
        return root;
    }

    static GameObject BuildStoreProduct()
    {
        // All of the product's components are added in one call and then fetched back to fill its
        // fields.
        GameObject root = SceneKit.Make("StoreProduct", null, typeof(RectTransform), typeof(scStoreProduct), typeof(scMenuItemPurchaser), typeof(Button));
        var product = root.GetComponent<scStoreProduct>();
        product.m_menuItemPurchaser = root.GetComponent<scMenuItemPurchaser>();
        product.m_button = root.GetComponent<Button>();
        product.m_titleText = SceneKit.Label("Title", root.transform);
        product.m_descriptionText = SceneKit.Label("Description", root.transform);
        product.m_priceText = SceneKit.Label("Price", root.transform);
        product.m_iconImage = SceneKit.Add<Image>("Icon", root.transform);
        product.m_counterObj = SceneKit.Make("Counter", root.transform);
        // The count label sits inside the counter object, so hiding the counter hides the count
        // with it.
        product.m_contextValueText = SceneKit.Label("Count", product.m_counterObj.transform);
        return root;
    }

    static GameObject BuildCustomisationButton()
    {
        GameObject root = SceneKit.Make("CustomisationButton", null, typeof(RectTransform), typeof(scCustomisationButton), typeof(Button));
        var button = root.GetComponent<scCustomisationButton>();
        button.m_icon = SceneKit.Add<Image>("Icon", root.transform);
        button.m_label = SceneKit.Label("Name", root.transform);
        // The third argument gives each marker its visible text. The markers are stored as game
        // objects so the button can toggle them whole.
        button.m_selectedMarker = SceneKit.Label("Selected", root.transform, "(selected)").gameObject;
        button.m_lockedMarker = SceneKit.Label("Locked", root.transform, "(locked)").gameObject;
        return root;
    }
}
