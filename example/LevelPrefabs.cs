// The prefabs a level loads by name, as the Unity editor's prefab assets would hold them: the level UI,
// the trajectory predictor, the hold ring, the ship models and trails of scItemKing's resource names.
// (The ship materials need no prefab: scRocket loads them as Material, which Resources gives as a blank
// placeholder.)
using System;
using UnityEngine;
using UnityEngine.UI;

public static class LevelPrefabs
{
    // The out-of-lives popup that the action menu instantiates from its m_outOfLivesPrefab.
    public const string OutOfLivesPopupPath = "LevelUI/OutOfLivesPopup";

    public static void Register()
    {
        EngineHost.RegisterPrefab("UI", BuildUI);
        EngineHost.RegisterPrefab(OutOfLivesPopupPath, BuildOutOfLivesPopup);
        EngineHost.RegisterPrefab("TrajectoryPredictor", BuildTrajectoryPredictor);
        EngineHost.RegisterPrefab("TouchHold", BuildTouchHold);

        foreach (scItemKing.Items item in Enum.GetValues(typeof(scItemKing.Items)))
        {
            string resource = scItemKing.GetResourceName(item);
            switch (scItemKing.GetCustomisationCategory(item))
            {
                case CustomisationCategory.Model:
                    EngineHost.RegisterPrefab("CustomisationScreen/ShipModels/" + resource, () => BuildShipModel(resource));
                    break;
                case CustomisationCategory.Trail:
                    EngineHost.RegisterPrefab("CustomisationScreen/Trails/" + resource, () => BuildTrail(resource));
                    break;
            }
        }

        // Clips are assets: what the action menu's clips leave behind on its Image, which
        // scTurnOffAnimatorWhenImageAlpha0 reads to turn the Animator off once the menu is out.
        Animator.RegisterStateEnd("ActionMenu_In", a => SetImageAlpha(a, 1f));
        Animator.RegisterStateEnd("ActionMenu_Out", a => SetImageAlpha(a, 0f));
    }

    static void SetImageAlpha(Animator animator, float alpha)
    {
        Image image = animator.GetComponent<Image>();
        if (image == null) return;
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    // The level's UI: scCancelLaunch with its action menu (which is also the pause menu it shows), the
    // rewind tutorial both use, the lives display; the rest filled with placeholders.
    static GameObject BuildUI()
    {
        GameObject root = SceneKit.Make("UI", null);
        scCancelLaunch cancelLaunch = root.AddComponent<scCancelLaunch>();

        GameObject menuGo = SceneKit.Make("ActionMenu", root.transform, typeof(Image), typeof(Animator), typeof(scTurnOffAnimatorWhenImageAlpha0));
        Image menuImage = menuGo.GetComponent<Image>();
        menuImage.color = new Color(1f, 1f, 1f, 0f);
        scActionMenu menu = menuGo.AddComponent<scActionMenu>();

        scRewindTutorialController rewindTutorial = SceneKit.Add<scRewindTutorialController>("RewindTutorial", root.transform);
        SceneKit.FillComponent(rewindTutorial);

        cancelLaunch.m_actionMenu = menu;
        cancelLaunch.m_actionMenuAnimator = menuGo.GetComponent<Animator>();
        cancelLaunch.pauseMenu = menuGo;
        cancelLaunch.m_rewindTutorialController = rewindTutorial;
        cancelLaunch.m_superPredictorButton = SceneKit.Make("SuperPredictorButton", menuGo.transform, typeof(Button));

        menu.m_rewindTutorialController = rewindTutorial;
        menu.m_outOfLivesPrefab = (GameObject)Resources.Load(OutOfLivesPopupPath);
        // The level scene's purchaser, which the UI is instantiated into.
        menu.m_purchaser = UnityEngine.Object.FindObjectOfType<scPurchaser>();
        menu.m_boostProduct0ID = "3boosts";
        menu.m_boostProduct1ID = "6boosts";
        menu.m_rewindProduct0ID = "3rewinds";
        menu.m_rewindProduct1ID = "6rewinds";
        menu.m_tracerProduct0ID = "3predictors";
        menu.m_tracerProduct1ID = "6predictors";
        menu.m_levelTitleText = SceneKit.Label("LevelTitle", menuGo.transform);
        menu.m_retryButton = SceneKit.Make("RetryButton", menuGo.transform, typeof(Button));
        menu.m_retyText = SceneKit.Label("RetryText", menu.m_retryButton.transform, localisationID: "LABEL_RETRY");
        menu.m_continueButton = SceneKit.Make("ContinueButton", menuGo.transform, typeof(Button));
        menu.m_continueText = SceneKit.Label("ContinueText", menu.m_continueButton.transform, localisationID: "LABEL_CONTINUE");
        // The challenge panel holds its text and icon, so they hide with it.
        menu.m_challengePanel = SceneKit.Make("ChallengePanel", menuGo.transform, typeof(Animator));
        menu.m_challengeAnimator = menu.m_challengePanel.GetComponent<Animator>();
        menu.m_challengeText = SceneKit.Label("ChallengeText", menu.m_challengePanel.transform);
        menu.m_challengeIcon = SceneKit.Add<Image>("ChallengeIcon", menu.m_challengePanel.transform);
        // The power-up store panel, shown by ShowIAPPanel; its packs' titles get their text before
        // their first frame, so that the scrolling titles measure it.
        GameObject iapPanel = SceneKit.Make("PowerupIAPPanel", menuGo.transform, typeof(Animator));
        menu.m_powerupIAPAnimator = iapPanel.GetComponent<Animator>();
        menu.m_product0 = Product("Product0", iapPanel.transform, out menu.m_product0AutoText);
        menu.m_product1 = Product("Product1", iapPanel.transform, out menu.m_product1AutoText);
        iapPanel.SetActive(false);

        BuildPopups(menu, root.transform);

        GameObject lives = SceneKit.Make("TotalLives", root.transform);
        lives.AddComponent<scTotalLivesDisplay>().m_totalLives = SceneKit.Label("TotalLivesText", lives.transform);

        SceneKit.Fill(root);
        return root;
    }

    // The action menu's popups, hidden until shown: the skip-level offer (the menu shows the parent of its
    // animator), the prize popup a skip ends with, and the free power-ups offer.
    static void BuildPopups(scActionMenu menu, Transform parent)
    {
        GameObject skip = SceneKit.Make("SkipLevelPopup", parent);
        GameObject skipPanel = SceneKit.Make("SkipLevelPanel", skip.transform, typeof(Animator));
        menu.m_skipLevelPopupAnimator = skipPanel.GetComponent<Animator>();
        menu.m_skipLevelSkipText = SceneKit.Label("SkipLevelName", skipPanel.transform);
        skip.SetActive(false);

        menu.m_awardPrizesPopup = MenuScene.BuildAwardPrizesPopup(parent);
        menu.m_freePowerupWindow = MenuScene.BuildSpecialOfferPopup(parent);
    }

    // A power-up pack of the action menu's store panel. Its title is one line in a 300 x 40 box and
    // carries the formatter, which scrolls it when too long (sideways; the copy only a vertical
    // ticker uses stays off).
    static scStoreProduct Product(string name, Transform parent, out UI_AutoTextFormatter titleFormatter)
    {
        scStoreProduct product = SceneKit.Add<scStoreProduct>(name, parent);
        product.m_menuItemPurchaser = product.gameObject.AddComponent<scMenuItemPurchaser>();
        product.m_titleText = SceneKit.Label("Title", product.transform);
        product.m_titleText.fontSize = 24;
        product.m_titleText.horizontalOverflow = HorizontalWrapMode.Overflow;
        product.m_titleText.rectTransform.sizeDelta = new Vector2(300f, 40f);
        titleFormatter = product.m_titleText.gameObject.AddComponent<UI_AutoTextFormatter>();
        titleFormatter.m_textCopy = SceneKit.Label("TitleCopy", product.transform);
        titleFormatter.m_textCopy.gameObject.SetActive(false);
        SceneKit.FillComponent(product);
        return product;
    }

    // The prefab the action menu instantiates: a root holding the same popup the menu scene has.
    static GameObject BuildOutOfLivesPopup()
    {
        GameObject root = SceneKit.Make("OutOfLivesPopup", null);
        MenuScene.BuildOutOfLivesPopup(root.transform);
        return root;
    }

    static GameObject BuildTrajectoryPredictor()
    {
        GameObject root = SceneKit.Make("TrajectoryPredictor", null, typeof(scGravityMovement), typeof(LineRenderer), typeof(Animator));
        root.AddComponent<scTrajectoryPredictor>().m_trajectorAnimator = root.GetComponent<Animator>();
        return root;
    }

    // The hold ring: its 300-point square is the safe area a held finger may not leave.
    static GameObject BuildTouchHold()
    {
        GameObject root = SceneKit.Make("TouchHold", null, typeof(Animator));
        scTouchHold hold = root.AddComponent<scTouchHold>();
        hold.m_animator = root.GetComponent<Animator>();
        hold.m_ring = SceneKit.Add<RectTransform>("Ring", root.transform);
        hold.m_ring.sizeDelta = new Vector2(300f, 300f);
        hold.m_holdIndicator = SceneKit.Add<RectTransform>("HoldIndicator", root.transform);
        hold.m_holdIndicator.sizeDelta = new Vector2(80f, 80f);
        return root;
    }

    // A ship model: its box collider (tagged "PlayerVisible", which pickups look for), the points that
    // hit death planets, its renderer and an animator the rocket stops while landed.
    static GameObject BuildShipModel(string resource)
    {
        GameObject root = SceneKit.Make(resource, null, typeof(MeshRenderer));
        root.tag = "PlayerVisible";
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.size = new Vector3(0.6f, 1f, 0.6f);

        scRocketCustomisationLinks links = root.AddComponent<scRocketCustomisationLinks>();
        links.m_boxCollider = box;
        links.m_renderer = root.GetComponent<MeshRenderer>();
        links.m_additionalRenderers = new MeshRenderer[0];
        links.m_animators = new[] { SceneKit.Add<Animator>("Thruster", root.transform) };
        GameObject nose = SceneKit.Make("DeathPointNose", root.transform);
        nose.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        GameObject tail = SceneKit.Make("DeathPointTail", root.transform);
        tail.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        links.m_deathPoints = new[] { nose, tail };
        return root;
    }

    // A trail: a particle part that follows the ship (scTrailCustomisation) and a trail renderer.
    static GameObject BuildTrail(string resource)
    {
        GameObject root = SceneKit.Make(resource, null);
        SceneKit.Make("Particles", root.transform, typeof(ParticleSystem), typeof(scTrailCustomisation));
        SceneKit.Add<TrailRenderer>("Trail", root.transform).time = 0.5f;
        return root;
    }
}
