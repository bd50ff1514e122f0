// The game's scene built in code, as the Unity editor would have saved it: one object per manager
// and screen, their fields wired, each button bound to its handler, placeholder prefabs for the paths
// the code loads and placeholder animation clips carrying the events the scripts wait for.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Build fills the static state below (Screens and both sprite fields) before any building block
/// reads it, so every helper here works only during or after Build.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Every screen and popup, in drawing order; the player's `screen` lists the active ones.
    /// </summary>
    public static readonly List<GameObject> Screens = new List<GameObject>();

    /// <summary>
    /// The same array instance gives the prefab names in RegisterPrefabs and is handed to the
    /// character selector, so both see the same ids in the same order.
    /// </summary>
    static readonly string[] CharacterIds = { "Indy", "Ninja", "Mummy", "Robot" };

    /// <summary>
    /// A single sprite shared by every Picture, and by each language row as its normal sprite; it
    /// stays null until Build sets it.
    /// </summary>
    static Sprite _sprite;
    /// <summary>
    /// Ten digit sprites; every Digits display is given this same array, not a copy.
    /// </summary>
    static Sprite[] _digitSprites;

    public static void Build()
    {
        // Cleared so the list holds only the panels made by this call.
        Screens.Clear();
        // The sprites are made before prefabs and screens because Picture and Digits read them as
        // they build.
        _sprite = NewSprite(32, 32);
        _digitSprites = new Sprite[10];
        for (int i = 0; i < 10; i++)
        {
            _digitSprites[i] = NewSprite(24, 32);
        }
        // Prefabs are registered before any component is created, so they already exist when
        // anything built below loads them by path.
        RegisterPrefabs();

        // These objects are active, so each component wakes as it is added; these lines set the
        // order in which the managers wake.
        new GameObject("FileManager").AddComponent<FileManager>();
        new GameObject("CallbackInvoker").AddComponent<CallbackInvoker>();
        // The Java plugin sends its answers to this object by name.
        new GameObject("HyperCuberGO").AddComponent<AndroidNativeProxy>();
        new GameObject("InAppManager").AddComponent<InAppManager>();
        new GameObject("AdsMediationManager").AddComponent<AdsMediationManager>();
        new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
        new GameObject("DebugCommands").AddComponent<DebugCommands>();

        // The root canvas has no parent; every game screen is built under it, while the
        // HyperCubeCanvas gets its own root.
        Transform canvas = Ui("Canvas", null).transform;
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        BuildGameScreens(canvas, game);
        // Built last, so its popups come after all game screens in Screens, and so in drawing
        // order.
        BuildHyperCubeCanvas();
    }

    static void RegisterPrefabs()
    {
        // Each character prefab gets an Animator, a CharacterScript and a renderer with its own
        // material instance, named after the id.
        foreach (string id in CharacterIds)
        {
            GameObject character = new GameObject(id);
            character.AddComponent<Animator>();
            character.AddComponent<CharacterScript>();
            character.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = id };
            Host.RegisterPrefab(id, character);
        }
        GameObject listener = new GameObject("SoundListener");
        listener.AddComponent<AudioListener>();
        Host.RegisterPrefab("Sound/SoundListener", listener);
        GameObject channel = new GameObject("SoundChannel");
        channel.AddComponent<AudioSource>();
        channel.AddComponent<AudioLowPassFilter>();
        Host.RegisterPrefab("Sound/SoundChannel", channel);
        // 4410 samples on one channel at 44100 Hz make a clip of 0.1 s.
        Host.RegisterPrefab("Sound/SoundFX/button_click", AudioClip.Create("button_click", 4410, 1, 44100, false));
        // Both tutorial pictures are root objects with no parent, registered under their load
        // paths.
        Host.RegisterPrefab("Tutorial/ClickTuto", Picture("ClickTuto", null).gameObject);
        Host.RegisterPrefab("Tutorial/SwipeTuto", Picture("SwipeTuto", null).gameObject);
    }

    static void BuildGameScreens(Transform canvas, GameManager game)
    {
        // Built active: Program.Main steps frames while this panel is active, for at most 30 s of
        // game time.
        GameObject loading = Panel("LoadingScreen", canvas, true);
        // This title is also handed to the home menu as FakeTitleTextLoadingScreen below.
        Text loadingTitle = Label(loading.transform, "Title", null);
        loadingTitle.fontSize = 60;
        Label(loading.transform, "Loading", null).text = "Loading...";
        game.LoadingScreen = loading;

        // The Coins panel is active from the start, and the game's currency display is a Digits
        // inside it.
        game.CurrencyDisplay = Digits(Panel("Coins", canvas, true).transform, "CoinsCount");

        // Home menu.
        GameObject homeObject = Panel("HomeMenu", canvas, false);
        // HomeMenu is inactive, so its controller does not wake until the panel is shown, by which
        // time these fields are set.
        HomeMenuController home = homeObject.AddComponent<HomeMenuController>();
        game.MenuController = home;
        home.FakeTitleTextLoadingScreen = loadingTitle;
        home.FakeTitleText = Label(homeObject.transform, "Title", null);
        home.FakeTitleText.fontSize = 60;
        Text tapToPlay = Label(homeObject.transform, "TapToPlay", null);
        // TapToPlay is a plain Label with no key; its key goes on the TextLocalizer added
        // afterwards.
        home.TapToPlayText = tapToPlay.gameObject.AddComponent<TextLocalizer>();
        home.TapToPlayText.LocalizationKey = "tap_to_play";
        Btn(homeObject.transform, "Play", "play_button", home.StartNewGame);
        Btn(homeObject.transform, "ReplayTutorial", "replay_tutorial_button", home.SetTutorialModeAndPlay);
        Btn(homeObject.transform, "CoinShop", "coinshop_button", game.OpenCoinShop);
        // A panel nested in HomeMenu: Program's Describe skips nested screens, so `screen` lists
        // this popup on its own line.
        home.TutoPopup = Panel("ReplayTutorialPopup", homeObject.transform, false);
        Label(home.TutoPopup.transform, "Message", "replay_tutorial_message");
        Btn(home.TutoPopup.transform, "TutorialYes", "yes_button", home.ReplayTutorial);
        Btn(home.TutoPopup.transform, "TutorialNo", "no_button", home.CancelReplayTotorial);

        // Built here, so GameView and its popups sit in Screens after HomeMenu and before
        // CharacterSelect.
        BuildGameView(canvas, game);

        // Character select.
        GameObject selectObject = Panel("CharacterSelect", canvas, false);
        IndySelectMenuController select = selectObject.AddComponent<IndySelectMenuController>();
        game.CharacterSelect = select;
        select.Banner = Label(selectObject.transform, "Banner", "characters_title").gameObject;
        select.CharacterName = Ui("CharacterName", selectObject.transform);
        IndySelector selector = selectObject.AddComponent<IndySelector>();
        select.CharactersManager = selector;
        // The selector shares CharacterIds itself, not a copy.
        selector.CharacterIds = CharacterIds;
        selector.Display = Ui("Character", selectObject.transform).AddComponent<IndyShopElement>();
        selector.Display.CharacterRoot = Ui("CharacterRoot", selector.Display.transform).transform;
        selector.Display.Lock = Label(selector.Display.transform, "Locked", "locked_label").gameObject;
        selector.PriceText = Label(selectObject.transform, "Price", null);
        select.ButtonsHolder = Ui("Buttons", selectObject.transform);
        Transform buttons = select.ButtonsHolder.transform;
        // Both buttons call the same Browse with a step of -1 or +1.
        Btn(buttons, "Previous", "previous_button", () => selector.Browse(-1));
        Btn(buttons, "Next", "next_button", () => selector.Browse(1));
        // The selector keeps the play and buy buttons as GameObjects rather than as Buttons.
        selector.PlayButton = Btn(buttons, "PlayCharacter", "play_button", select.PlayWithSelectedCharacter).gameObject;
        selector.BuyButton = Btn(buttons, "BuyCharacter", "buy_button", select.PurchaseSelectedCharacter).gameObject;
        Btn(buttons, "ShareCharacter", "share_button", select.ShareCharacter);
        Btn(buttons, "Gacha", "gacha_button", select.GotoGacha);
        Btn(buttons, "CharactersHome", "back_button", select.GoToHomeMenu);
        // Added only now because the lambda needs selectObject; Switch hides home and shows the
        // select screen without going through any controller.
        Btn(homeObject.transform, "Characters", "characters_button", () => Switch(homeObject, selectObject));

        // Gacha.
        GameObject gachaObject = Panel("Gacha", canvas, false);
        GachaMenuController gacha = gachaObject.AddComponent<GachaMenuController>();
        game.Gacha = gacha;
        // The gacha uses the very IndySelector that the character select screen uses.
        gacha.Characters = selector;
        // GachaScene is both the root the camera quake moves and the parent of GachaAnim.
        GameObject quakeRoot = Ui("GachaScene", gachaObject.transform);
        gacha.GachaAnim = Ui("GachaAnim", quakeRoot.transform).AddComponent<GachaAnimScript>();
        gacha.GachaAnim.CameraQuakeRoot = quakeRoot.transform;
        gacha.GachaAnim.TorchSound = gacha.GachaAnim.gameObject.AddComponent<AudioSource>();
        gacha.GachaAnim.ambientLight = new Color(0.4f, 0.3f, 0.2f, 1f);
        Animator gachaAnimator = gacha.GachaAnim.gameObject.AddComponent<Animator>();
        // The GachaOpen clip fires OpenDoor at 0.8 s, LightTorch at 1.6 s and EndOfAnim at 3 s, in
        // that order.
        Host.AddAnimationEvent(gachaAnimator, "GachaOpen", 0.8f, "OpenDoor");
        Host.AddAnimationEvent(gachaAnimator, "GachaOpen", 1.6f, "LightTorch");
        Host.AddAnimationEvent(gachaAnimator, "GachaOpen", 3f, "EndOfAnim");
        gacha.RewardDisplay = Ui("Reward", gachaObject.transform).AddComponent<CharacterUIDisplayer>();
        gacha.RewardDisplay.CharacterRoot = Ui("RewardRoot", gacha.RewardDisplay.transform);
        gacha.UI = Ui("GachaUI", gachaObject.transform);
        Label(gacha.UI.transform, "Title", "gacha_title");
        gacha.PriceText = Label(gacha.UI.transform, "Price", null);
        Btn(gacha.UI.transform, "Draw", "gacha_draw_button", gacha.OnDrawClicked);
        Btn(gacha.UI.transform, "GachaBack", "back_button", gacha.OnBackClicked);

        // Coin shop, over the other screens.
        GameObject shopObject = Panel("CoinShop", canvas, false);
        CoinShopScript shop = shopObject.AddComponent<CoinShopScript>();
        game.CoinShop = shop;
        Label(shopObject.transform, "Title", "coinshop_title");
        Btn(shopObject.transform, "CoinShopClose", "close_button", shop.Close);
        // The offers of the saved config; a config from the backend may hold none.
        List<Button> offerButtons = new List<Button>();
        // The offers are read from the local registry once, at build time; a missing list gives no
        // offer buttons.
        foreach (Offer offer in LocalRegistryManager.GetLocalRegistry().Config.Offers ?? new List<Offer>())
        {
            // Only in-app offers with a positive amount get a button.
            if (offer.IsAnInApp && offer.Amount.Value > 0)
            {
                // Copied to a local so each button's lambda buys its own offer.
                string offerId = offer.Id;
                // The button is named after the offer id, so `click` can find it by that id.
                Button button = Btn(shopObject.transform, offerId, null, () => shop.BuyOffer(offerId));
                // This label has no key and starts empty; Describe skips empty texts, so until its
                // text is set the button shows as just (Id).
                Label(button.transform, "Label", null);
                offerButtons.Add(button);
            }
        }
        // An empty or missing offer list gives an empty array, never null.
        shop.OfferButtons = offerButtons.ToArray();

        // Credits.
        GameObject creditsObject = Panel("Credits", canvas, false);
        CreditsScreenScript credits = creditsObject.AddComponent<CreditsScreenScript>();
        game.Credits = credits;
        Label(creditsObject.transform, "Title", "credits_title");
        Label(creditsObject.transform, "Body", "credits_body");
        Btn(creditsObject.transform, "CreditsBack", "back_button", credits.GoBack);
        Btn(homeObject.transform, "Credits", "credits_button", () => Switch(homeObject, creditsObject));

        // Language list: one row per language name, the device's first, in that order.
        GameObject languages = Panel("Languages", canvas, false);
        game.LanguageList = languages;
        Label(languages.transform, "Title", "languages_title");
        // One button is made per returned name, so an empty list leaves LanguageButtons as an
        // empty array.
        List<string> languageNames = LocalizationManager.Instance.LanguagesNamesList();
        game.LanguageButtons = new LanguageSelector[languageNames.Count];
        for (int i = 0; i < game.LanguageButtons.Length; i++)
        {
            // No key and no click action: the row is named by its language name, which
            // Program.Click matches without regard to case.
            Button row = Btn(languages.transform, languageNames[i], null);
            LanguageSelector language = row.gameObject.AddComponent<LanguageSelector>();
            language.ThisButton = row;
            // ButtonSprite is the Image that Picture made, which starts on the shared _sprite that
            // is also NormalSprite; each row gets its own new SelectedSprite.
            language.ButtonSprite = row.GetComponent<Image>();
            language.NormalSprite = _sprite;
            language.SelectedSprite = NewSprite(32, 32);
            language.NormalNameColor = Color.white;
            language.SelectedNameColor = Color.yellow;
            language.LanguageName = Label(row.transform, "Name", null);
            game.LanguageButtons[i] = language;
        }
        // Back switches from the language list to home directly, as the home button does the other
        // way.
        Btn(languages.transform, "LanguagesBack", "back_button", () => Switch(languages, homeObject));
        Btn(homeObject.transform, "Languages", "languages_button", () => Switch(homeObject, languages));
    }

    static void BuildGameView(Transform canvas, GameManager game)
    {
        // Every panel made in this method is nested in GameView, so each is listed in Screens as
        // its own screen.
        GameObject viewObject = Panel("GameView", canvas, false);
        GameViewScript view = viewObject.AddComponent<GameViewScript>();
        game.GameView = view;
        // The entry animation ends the transition; the pause popup's lets the back button resume.
        Animator animator = viewObject.AddComponent<Animator>();
        Host.AddAnimationEvent(animator, null, 0.5f, "OnGameViewFinishedTransition");
        Host.AddAnimationEvent(animator, "AnimPausePopup", 0.3f, "AllowPausePopupClose");
        view._endGameSound = viewObject.AddComponent<AudioSource>();
        view.ResumeSound = viewObject.AddComponent<AudioSource>();

        // The track and the character are laid in the world, under the game play object.
        GameObject track = new GameObject("GamePlay");
        // GamePlay is a plain object with a Transform rather than a RectTransform, unlike the
        // objects Ui makes; parenting with false keeps its local values.
        track.transform.SetParent(viewObject.transform, false);
        view.GamePlay = track.AddComponent<GamePlayScript>();
        view.ScoreDisplayer = Ui("ScoreDisplayer", viewObject.transform);
        view.GamePlay.ScoreText = Label(view.ScoreDisplayer.transform, "Score", null);
        // The FPS label is deactivated once its counter is added; Describe skips inactive objects,
        // so `screen` does not show it.
        view.FPSDisplay = Label(viewObject.transform, "FPS", null).gameObject;
        view.FPSDisplay.AddComponent<FPSCounter>();
        view.FPSDisplay.SetActive(false);
        view._pauseButton = Btn(viewObject.transform, "Pause", "pause_button", view.Pause).gameObject;

        // Tutorial: the mask around the tap zone, with its hand and hint.
        RectTransform tapZone = Ui("TapZone", viewObject.transform).transform as RectTransform;
        // TapZone is a sibling of the Tutorial panel, not its child, so it stays active when the
        // tutorial is hidden.
        view.TutorialHandler = Panel("Tutorial", viewObject.transform, false).AddComponent<TutorialHandler>();
        view.TutorialHandler.TapZone = tapZone;
        GameObject maskObject = Ui("TutorialMask", view.TutorialHandler.transform);
        TutorialMask mask = maskObject.AddComponent<TutorialMask>();
        view.TutorialHandler.Mask = mask;
        // Each private field gets a picture named without its leading underscore, for example
        // _topPanel gets topPanel; SetField throws if TutorialMask has no such field.
        foreach (string panel in new[] { "_topPanel", "_bottomPanel", "_leftPanel", "_rightPanel", "_maskedPanel" })
        {
            SetField(mask, panel, Picture(panel.Substring(1), maskObject.transform).transform);
        }
        SetField(mask, "_clickTutoAnchor", Ui("ClickAnchor", maskObject.transform).transform);
        SetField(mask, "_swipeTutoAnchor", Ui("SwipeAnchor", maskObject.transform).transform);
        SetField(mask, "_hintText", Ui("Hint", maskObject.transform).AddComponent<LocalizedTextField>());
        SetField(mask, "_floatingHintText", Ui("FloatingHint", maskObject.transform).AddComponent<LocalizedTextField>());

        GameObject pauseObject = Panel("PausePopup", viewObject.transform, false);
        PausePopup pause = pauseObject.AddComponent<PausePopup>();
        view._pausePopup = pauseObject;
        Label(pauseObject.transform, "Title", "pause_title");
        Btn(pauseObject.transform, "Resume", "resume_button", pause.OnResumeClicked);
        // The listeners are added in this order: the popup is hidden, then OnGameExit runs, then
        // the return to the home menu.
        Btn(pauseObject.transform, "PauseHome", "home_button",
            () => pauseObject.SetActive(false), view.OnGameExit, () => game.ReturnToHomeMenu(true));

        GameObject countdown = Panel("Countdown", viewObject.transform, false);
        view.transitionToResumeControl = countdown.AddComponent<TransitionToResumeController>();
        view.transitionToResumeControl.CountdownText = Label(countdown.transform, "Count", null);

        GameObject continueObject = Panel("ContinuePopup", viewObject.transform, false);
        ContinuePopup continuePopup = continueObject.AddComponent<ContinuePopup>();
        view.Continuepopup = continuePopup;
        // The same sprite serves as both normal and pressed, for the free and the video look
        // alike.
        continuePopup.FreeSprt = continuePopup.FreeSprtPressed = NewSprite(64, 64);
        continuePopup.VideoSprt = continuePopup.VideoSprtPressed = NewSprite(64, 64);
        Label(continueObject.transform, "Title", "continue_title");
        continuePopup.ContinueWCoins = Btn(continueObject.transform, "ContinueCoins", "continue_coins_button", continuePopup.ContinueWithCoins);
        // The cost digits sit inside the ContinueCoins button, so Describe shows their value in
        // the button's label, without a name.
        continuePopup.coinsCost = Digits(continuePopup.ContinueWCoins.transform, "Cost");
        continuePopup.ContinueWAd = Btn(continueObject.transform, "ContinueVideo", "continue_video_button", continuePopup.ContinueWithAd);
        Btn(continueObject.transform, "ContinueCancel", "no_thanks_button", continuePopup.CancelContinue);

        GameObject cancelledObject = Panel("ContinueCancelledPopup", viewObject.transform, false);
        ContinueCancelledPopup cancelled = cancelledObject.AddComponent<ContinueCancelledPopup>();
        view.CancelContinuePopup = cancelled;
        cancelled.Message = Label(cancelledObject.transform, "Message", null);
        // The OK button has no key; its label is made here so that its Text can be kept as
        // Button_Text.
        cancelled.Button_Text = Label(Btn(cancelledObject.transform, "CancelledOk", null, cancelled.ClosePopup).transform, "Label", null);

        GameObject cardObject = Panel("ScoreCard", viewObject.transform, false);
        ScoreCardScript card = cardObject.AddComponent<ScoreCardScript>();
        view._scoreCardScript = card;
        Label(cardObject.transform, "ScoreLabel", "score_label");
        card.ScoreText = Label(cardObject.transform, "Score", null);
        Label(cardObject.transform, "BestLabel", "best_label");
        card.BestText = Label(cardObject.transform, "Best", null);
        Btn(cardObject.transform, "Replay", "replay_button", card.OnReplayClicked);
        Btn(cardObject.transform, "ScoreHome", "home_button", card.OnHomeClicked);
    }

    static void BuildHyperCubeCanvas()
    {
        // The root is not made by Panel, so it is not in Screens; Describe never reaches its
        // direct children, such as the Console button.
        GameObject canvasObject = Ui("HyperCubeCanvas", null);
        canvasObject.SetActive(false);
        HyperCubeCanvas hc = canvasObject.AddComponent<HyperCubeCanvas>();
        Transform root = canvasObject.transform;
        hc.CanvasBG = Picture("CanvasBG", root).gameObject;
        hc.LoadingColor = new Color(0f, 0f, 0f, 0.9f);
        hc.RedButtonSprite = NewSprite(64, 64);
        hc.GreenButtonSprite = NewSprite(64, 64);
        hc.AdditiveMaterial = new Material(Shader.Find("Particles/Additive"));
        hc.BlackScreen = Picture("BlackScreen", root).gameObject;
        // Fully transparent black, and inactive at the start.
        hc.BlackScreen.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        hc.BlackScreen.SetActive(false);
        hc.LoadingAnim = Ui("LoadingAnim", root);
        hc.LoadingAnim.SetActive(false);
        hc.LoadingBlocAnimation = Ui("LoadingBlocAnimation", root);
        hc.LoadingBlocAnimation.SetActive(false);
        // The Console button is not inside a screen, so `screen` never lists it, though `click
        // Console` still finds it while it is active.
        hc.ConsoleBtn = Btn(root, "Console", "console_button", hc.OpenConsole);

        GameObject messageObject = Panel("MessagePopup", root, false);
        MessagePopup message = messageObject.AddComponent<MessagePopup>();
        hc.MessagePopup = message;
        // Green sprites for the action button and red for the cancel button, with the same sprite
        // for normal and pressed.
        message.ActionButtonSprite = message.ActionButtonSpritePressed = hc.GreenButtonSprite;
        message.CancelButtonSprite = message.CancelButtonSpritePressed = hc.RedButtonSprite;
        // Chained assignment: the popup and the canvas hold the same Text, and likewise the same
        // button and label below.
        message.MainText = hc.MessagePopUpText = Label(messageObject.transform, "Message", null);
        message.MainButton = Btn(messageObject.transform, "MessageOk", null, message.Close);
        message.MainBtnText = Label(message.MainButton.transform, "Label", null);
        message.SecondaryButton = hc.MessagePopUpActionButton = Btn(messageObject.transform, "MessageAction", null, message.OnMessagePopupActionClick);
        message.ActionBtnText = hc.MessagePopUpActionButtonText = Label(message.SecondaryButton.transform, "Label", null);

        hc.RatingPopup = Panel("RatingPopup", root, false);
        hc.RatingPopup.AddComponent<RatingPopup>();
        Label(hc.RatingPopup.transform, "Message", "rating_message");
        hc.RatingStars = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            // A fresh local for each star, because a for loop shares one variable; without it,
            // every lambda would see the loop's final value. Star3 calls
            // OnRatingPopupRateClicked(3).
            int stars = i + 1;
            hc.RatingStars[i] = Btn(hc.RatingPopup.transform, "Star" + stars, null, () => hc.OnRatingPopupRateClicked(stars));
        }
        hc.RatingPopupCloseButton = Btn(hc.RatingPopup.transform, "RatingClose", "close_button", hc.OnRatingPopupCloseClicked);

        hc.FeedbackPopup = Panel("FeedbackPopup", root, false);
        Label(hc.FeedbackPopup.transform, "Message", "feedback_message");
        Btn(hc.FeedbackPopup.transform, "SendFeedback", "feedback_send_button", hc.OnSendFeedbackClicked);
        Btn(hc.FeedbackPopup.transform, "FeedbackClose", "close_button", hc.OnFeedbackPopUpClosed);

        // The cross promo is sized inside a frame, from the image's aspect.
        GameObject promoFrame = Ui("CrossPromoFrame", root);
        // The cross promo popup is a screen nested in a plain frame object, not in another panel.
        hc.CrossPromoPopup = Panel("CrossPromoPopup", promoFrame.transform, false);
        hc.CrossPromoPopup.AddComponent<CrossPromoPopup>();
        hc.CrossPromoImage = Picture("Image", hc.CrossPromoPopup.transform);
        Btn(hc.CrossPromoPopup.transform, "CrossPromoBrowse", "crosspromo_browse_button", hc.OnCrossPromoBrowseClicked);
        Btn(hc.CrossPromoPopup.transform, "CrossPromoClose", "close_button", hc.OnCrossPromoClosedClicked);

        hc.UpdatePopup = Panel("UpdatePopup", root, false);
        UpdatePopup update = hc.UpdatePopup.AddComponent<UpdatePopup>();
        update.UpdateText = Label(hc.UpdatePopup.transform, "Message", null);
        // Both update buttons are built with no click listener here.
        update.Actionbutton = Btn(hc.UpdatePopup.transform, "Update", "update_button");
        update.CloseButton = Btn(hc.UpdatePopup.transform, "UpdateClose", "close_button");

        hc.ExitgamePopup = Panel("ExitgamePopup", root, false);
        hc.ExitgamePopup.AddComponent<ExitgamePopup>();
        Label(hc.ExitgamePopup.transform, "Message", "exit_message");
        Btn(hc.ExitgamePopup.transform, "ExitYes", "yes_button", hc.OnExitgameClicked);
        Btn(hc.ExitgamePopup.transform, "ExitNo", "no_button", hc.OnExitgamePopUpClosed);

        hc.ReqNotificationsPopup = Panel("NotificationsPopup", root, false);
        hc.ReqNotificationsPopup.AddComponent<RequestNotifsPopup>();
        Label(hc.ReqNotificationsPopup.transform, "Message", "notifications_message");
        Btn(hc.ReqNotificationsPopup.transform, "NotificationsYes", "yes_button", hc.ValidateNotificationsRequest);
        Btn(hc.ReqNotificationsPopup.transform, "NotificationsNo", "no_button", hc.CloseRequestNotifications);

        canvasObject.SetActive(true);
    }

    // ---- building blocks ----

    static GameObject Ui(string name, Transform parent)
    {
        // Passing RectTransform to the constructor gives the object a RectTransform instead of a
        // plain Transform; with a null parent it stays a root object.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            // false keeps the child's local position, rotation and scale rather than its world
            // values.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// A screen or popup: listed by `screen`, and built inactive so it wakes fully wired.
    /// </summary>
    static GameObject Panel(string name, Transform parent, bool active)
    {
        GameObject go = Ui(name, parent);
        // Deactivated before it is listed and before any caller adds components, so nothing on it
        // wakes until it is activated.
        go.SetActive(false);
        Screens.Add(go);
        if (active)
        {
            // With active true, any component the caller adds afterwards wakes at once, as it is
            // added.
            go.SetActive(true);
        }
        return go;
    }

    /// <summary>
    /// A text; with a key, a LocalizedTextField showing that key's text.
    /// </summary>
    static Text Label(Transform parent, string name, string key)
    {
        GameObject go = Ui(name, parent);
        if (key == null)
        {
            // With no key, a plain Text that starts empty.
            return go.AddComponent<Text>();
        }
        // The key is the field the editor saves; the text is localized when the field wakes.
        bool active = go.activeSelf;
        // Deactivated so that LocalizedTextField does not wake before _localizedText holds the
        // key.
        go.SetActive(false);
        LocalizedTextField field = go.AddComponent<LocalizedTextField>();
        SetField(field, "_localizedText", key);
        go.SetActive(active);
        // Returned as Text, so callers can use it like a plain label.
        return field;
    }

    static Image Picture(string name, Transform parent)
    {
        Image image = Ui(name, parent).AddComponent<Image>();
        // Every picture starts on the shared sprite that Build made.
        image.sprite = _sprite;
        return image;
    }

    static Button Btn(Transform parent, string name, string labelKey, params UnityAction[] onClick)
    {
        GameObject go = Picture(name, parent).gameObject;
        Button button = go.AddComponent<Button>();
        // With no actions passed, the button gets no listener; the actions run in the order given.
        foreach (UnityAction call in onClick)
        {
            button.onClick.AddListener(call);
        }
        go.AddComponent<ButtonBehaviour>();
        // The label child is always named Label, so a button's label reads as its text within
        // (Name ...) in Describe.
        if (labelKey != null)
        {
            Label(go.transform, "Label", labelKey);
        }
        return button;
    }

    static BitmapDigitDisplay Digits(Transform parent, string name)
    {
        BitmapDigitDisplay digits = Ui(name, parent).AddComponent<BitmapDigitDisplay>();
        // The digit sprites are shared with every other digit display.
        digits.Digits = _digitSprites;
        digits.SpecialChars = new List<SpecialCharacterSprite>();
        digits.TrailingZeros = 1;
        return digits;
    }

    static Sprite NewSprite(int width, int height)
    {
        // A new blank texture each call, with a full-size rect and its pivot at the centre.
        return Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// A button's persistent calls that switch screens: SetActive on both objects.
    /// </summary>
    static void Switch(GameObject from, GameObject to)
    {
        // The current screen is hidden before the next one is shown.
        from.SetActive(false);
        to.SetActive(true);
    }

    /// <summary>
    /// Sets a [SerializeField] private field, as the editor's saved scene does.
    /// </summary>
    static void SetField(object target, string name, object value)
    {
        // Walks up through the base types, because a lookup on the derived type does not find
        // private fields declared in its bases.
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            // DeclaredOnly checks each level on its own, so the first match, starting from the
            // most derived type, wins.
            FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }
        // Thrown with the runtime type's name when no level declares the field.
        throw new System.MissingFieldException(target.GetType().Name, name);
    }
}
