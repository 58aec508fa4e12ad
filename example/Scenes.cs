// The host's scenes: each builder makes in code what loading the Unity scene makes — the objects,
// their components and the field values the scripts look up, and each button's listener. No art:
// a sprite is a blank placeholder with a size.
using System;
using System.Collections.Generic;
using System.Linq;
using CharScreen;
using Comic;
using Common;
using Gallery;
using MainScreen;
using Shop;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Enum.GetValues returns the values sorted by number, and every per-game list below follows
    /// that order: scenes, mapping, characters and gallery.
    /// </summary>
    public static readonly RatingGameType[] Games = (RatingGameType[]) Enum.GetValues(typeof(RatingGameType));

    public static void RegisterAll()
    {
        SceneManager.RegisterBuilder("MechnicsScene", Mechnics);
        foreach (var game in Games)
        {
            // Each game gets two builders; Cat gives "CatScene" and "CatSuperScene", the same
            // names Mapping hands the loaders. Each lambda captures its own game, since a foreach
            // variable is new in every iteration.
            SceneManager.RegisterBuilder(game + "Scene", () => MiniGame(game, false));
            SceneManager.RegisterBuilder(game + "SuperScene", () => MiniGame(game, true));
        }
    }

    private static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false keeps the new child at local zero rather than preserving its world
        // position.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        // A null action leaves the button with no listener, as for the character buttons, which
        // get a CharScreenButton instead.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    private static Sprite Blank(string name, float width = 1, float height = 1) =>
        new Sprite {name = name, size = new Vector2(width, height)};

    private static AudioClip Clip(string name) => new AudioClip {name = name};

    /// <summary>A character's animation: while it plays it sets CharAudioController.state, which picks the sound.</summary>
    private static AnimationClip SoundState(string name, float length, int state)
    {
        var clip = new AnimationClip {name = name};
        // The constant curve holds state from 0 to length on the animated object itself (the empty
        // path), so "Tap" holds 1 for 0.5 seconds.
        clip.SetCurve("", typeof(CharAudioController), "state", AnimationCurve.Constant(0, length, state));
        return clip;
    }

    private static MiniGameLoader.CharNameSceneMapping[] Mapping() => Games.Select(g =>
        new MiniGameLoader.CharNameSceneMapping {gameType = g, Scene = g + "Scene", SuperScene = g + "SuperScene"}).ToArray();

    /// <summary>
    /// Unlike Obj, this makes a root object and passes it straight to Engine.Prefab.
    /// </summary>
    private static T Prefab<T>(string name) where T : Component => Engine.Prefab(new GameObject(name).AddComponent<T>());

    private static GameObject MainCamera(Vector3 position, float size = 5)
    {
        var cam = Obj("MainCamera");
        // This tag is what Camera.main looks up, and Program.ScreenPoint relies on Camera.main.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographicSize = size;
        cam.transform.position = position;
        return cam;
    }

    private static Item Food(string name, int id, int energy, int exp, bool premium)
    {
        var item = Prefab<Item>(name);
        item.Id = id;
        item.EnergyGain = energy;
        item.ExpGain = exp;
        item.IsPremium = premium;
        item.gameObject.AddComponent<Image>().sprite = Blank(name);
        // The count label is a child named after the food, as "AppleCount".
        Label(name + "Count", item.transform);
        return item;
    }

    private static UiBar Bar(string name, Transform parent)
    {
        var bar = Obj(name, parent).AddComponent<UiBar>();
        bar.ImageToFill = Obj(name + "Fill", bar.transform).AddComponent<Image>();
        return bar;
    }

    /// <summary>
    /// Each call makes its own "ShopItem" prefab, so the free and premium panels hold separate
    /// ones.
    /// </summary>
    private static ShopFoodPanel ShopPanel(string name, Transform parent, bool premium)
    {
        var panel = Obj(name, parent).AddComponent<ShopFoodPanel>();
        panel.IsPremium = premium;
        panel.ItemPrefab = Prefab<ShopItemView>("ShopItem");
        panel.ItemPrefab.gameObject.AddComponent<Image>();
        Label("ShopItemCount", panel.ItemPrefab.transform);
        panel.NoFoodPanel = Obj(name + "NoFood", panel.transform);
        Label(name + "NoFoodText", panel.NoFoodPanel.transform, "No coins yet, come back later");
        panel.CollectFoodPanel = Obj(name + "Collect", panel.transform);
        Label(name + "CollectText", panel.CollectFoodPanel.transform, "Your food is here, collect it!");
        // The collect button passes this panel's own premium flag to OnBuyButtonClick.
        Btn(name + "CollectButton", panel.CollectFoodPanel.transform, () => panel.OnBuyButtonClick(premium));
        // Premium panels return here with MoneyCounter unset; only free panels get the coin
        // counter.
        if (premium) return panel;
        panel.MoneyCounter = Obj(name + "Coins", panel.transform);
        Label(name + "CoinsText", panel.MoneyCounter.transform);
        return panel;
    }

    /// <summary>The main scene: the main screen, the character screens, the shop and the windows.</summary>
    public static void Mechnics()
    {
        MainCamera(new Vector3(0, 0, -10));
        // PopUpManager, RatingManager, MiniGameLoader, Inventory, ShopManager and later
        // RateAppManager all share the one Managers object.
        var managers = Obj("Managers");
        var popUpManager = managers.AddComponent<PopUpManager>();
        managers.AddComponent<RatingManager>();
        managers.AddComponent<MiniGameLoader>().Char2SceneMapping = Mapping();
        var inventory = managers.AddComponent<Inventory>();
        // The ids are 1, 2 and 3 for the free foods and 10 and 11 for the premium ones; each food
        // pairs an energy gain with an experience gain.
        inventory.ItemTypes = new[]
        {
            Food("Apple", 1, 1, 10, false), Food("Fish", 2, 2, 5, false), Food("Milk", 3, 1, 20, false),
            Food("Cake", 10, 3, 40, true), Food("IceCream", 11, 2, 60, true)
        };
        // The starting ids repeat 1, listing the apple twice.
        inventory.StartingItemsIds = new[] {1, 1, 2, 3};
        managers.AddComponent<ShopManager>();

        var music = Obj("Music");
        var musicSource = music.AddComponent<AudioSource>();
        musicSource.clip = Clip("MainTheme");
        musicSource.loop = true;
        music.AddComponent<BackgroundMusic>();
        music.AddComponent<SoundManager>().Source = musicSource;

        var layerManager = Obj("Layers").AddComponent<LayerManager>();
        // The list is created here because both the character loop and Comic add to it.
        layerManager.CharGroups = new List<LayerManager.CharScreen>();
        // Pop-ups are gathered here and handed to PopUpManager only after every one of them
        // exists.
        var popUps = new List<PopUp>();
        var itemView = Prefab<ItemDragableView>("ItemView");
        itemView.gameObject.AddComponent<Image>();

        // The rating window is an inactive root object. Each character's Rating button opens it,
        // and RatingClose hides it.
        var ratingWindow = Obj("RatingWindow", null, false).AddComponent<CharRatingWindow>();
        ratingWindow.UserTopScore = Label("RatingUserScore", ratingWindow.transform);
        ratingWindow.RatingUpdateText = Label("RatingUpdateText", ratingWindow.transform);
        ratingWindow.PersonalScore = Label("RatingPersonal", ratingWindow.transform, "You are in the rating").transform;
        ratingWindow.NoExpFrame = Label("RatingNoExp", ratingWindow.transform, "Reach full experience to join the rating").transform;
        ratingWindow.NoConnectionFrame = Label("RatingNoConnection", ratingWindow.transform, "No connection").transform;
        // The no-connection frame starts hidden, while the other two frames stay visible.
        ratingWindow.NoConnectionFrame.gameObject.SetActive(false);
        ratingWindow.Prefix = "Next rating update:";
        Obj("RatingList", ratingWindow.transform).AddComponent<VerticalLayoutGroup>();
        ratingWindow.RatingBarPrefab = Prefab<CharRatingBar>("RatingBar");
        ratingWindow.RatingBarPrefab.RatingPosition = Label("RatingPosition", ratingWindow.RatingBarPrefab.transform);
        ratingWindow.RatingBarPrefab.RatingName = Label("RatingName", ratingWindow.RatingBarPrefab.transform);
        ratingWindow.RatingBarPrefab.RatingScore = Label("RatingScore", ratingWindow.RatingBarPrefab.transform);
        Btn("RatingClose", ratingWindow.transform, () => ratingWindow.gameObject.SetActive(false));

        // One controller serves every character: idle sets state 0, and the onTap, onFeed and
        // isHungry clips set 1, 2 and 3.
        var charAnimations = new RuntimeAnimatorController
        {
            idle = SoundState("Idle", 1, 0),
            clips = {["onTap"] = SoundState("Tap", 0.5f, 1), ["onFeed"] = SoundState("Eat", 1, 2), ["isHungry"] = SoundState("Sleep", 1, 3)}
        };
        var characters = Obj("Characters");
        var mainScreen = Obj("MainScreen", layerManager.transform);
        foreach (var game in Games)
        {
            var g = game.ToString();
            // For each game, the character and its UI group start inactive, with names built from
            // the game, as "CatChar" and "CatUi".
            var ch = Obj(g + "Char", characters.transform, false);
            var character = ch.AddComponent<Character>();
            character.RatingGameType = game;
            ch.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
            ch.AddComponent<Animator>().runtimeAnimatorController = charAnimations;
            Obj(g + "HungryFx", ch.transform, false).AddComponent<ParticleSystem>();
            ch.AddComponent<AudioSource>();
            // The sound clips are named per game, as "CatHello", "CatTap1" and "CatTap2".
            var audio = ch.AddComponent<CharAudioController>();
            audio.sfx_hello = Clip(g + "Hello");
            audio.sfx_eat = Clip(g + "Eat");
            audio.sfx_sleep = Clip(g + "Sleep");
            audio.sfx_tap = new[] {Clip(g + "Tap1"), Clip(g + "Tap2")};

            var ui = ch.AddComponent<UiManager>();
            var t = Obj(g + "Ui", layerManager.transform, false).transform;
            ui.ItemViewPrefab = itemView;
            ui.EnergyBar = Bar(g + "EnergyBar", t);
            ui.ExpBar = Bar(g + "ExpBar", t);
            ui.FeedPanel = Obj(g + "Food", t, false).AddComponent<FoodPanel>();
            ui.NoFoodPanel = Obj(g + "NoFood", t, false).transform;
            Label(g + "NoFoodText", ui.NoFoodPanel, "No food left, visit the shop");
            ui.HungryPanel = Obj(g + "HungryPanel", t, false);
            Label(g + "HungryText", ui.HungryPanel.transform, "Feed me first!");
            ui.LevelPanel = Obj(g + "LevelPanel", t, false);
            Btn(g + "Training", ui.LevelPanel.transform, ui.OnTrainingButtonClick);
            Btn(g + "Super", ui.LevelPanel.transform, ui.OnSuperGameButtonClick);
            ui.FavoriteFoodMsg = Obj(g + "FavoriteMsg", t).AddComponent<Animator>();
            ui.FullEnergyMsg = Obj(g + "FullMsg", t).AddComponent<Animator>();
            ui.HungryyMsg = Obj(g + "HungryMsg", t).AddComponent<Animator>();
            Btn(g + "Play", t, ui.OnPlayButtonClick);
            Btn(g + "Feed", t, ui.OnFeedButtonClick);
            Btn(g + "Shop", t, ui.OnShopButtonClick);
            // Every character's Rating button opens the one shared rating window.
            Btn(g + "Rating", t, () => ratingWindow.gameObject.SetActive(true));
            Btn(g + "Back", t, layerManager.EnableMainScreen);
            var heroPopUp = Obj(g + "HeroPopUp", t, false).AddComponent<PopUp>();
            Label(g + "HeroText", heroPopUp.transform, "Your hero has grown up: a super game is open!");
            Btn(g + "HeroPopUpClose", heroPopUp.transform, () => heroPopUp.gameObject.SetActive(false));
            // The hero pop-up starts inactive inside the character's UI group. The character holds
            // it as SuperHeroPopUp, and the pop-up manager gets it too.
            character.SuperHeroPopUp = heroPopUp;
            popUps.Add(heroPopUp);
            // Groups are added in Games order, each linking a character object with its UI group;
            // Comic appends its own group afterwards.
            layerManager.CharGroups.Add(new LayerManager.CharScreen {Character = ch, UiGroup = t});

            // This main-screen button has no onClick listener; its CharScreenButton holds the
            // character.
            Btn(g + "Button", mainScreen.transform, null).gameObject.AddComponent<CharScreenButton>().Character = character;
        }

        var shopButton = Btn("ShopButton", mainScreen.transform, layerManager.EnableShop).gameObject.AddComponent<MainScreenShopButton>();
        // The money timer and its label are children of the shop button, and the ready label
        // starts visible.
        shopButton.MoneyAddCounter = Obj("MoneyTimer", shopButton.transform).AddComponent<MoneyAddCounter>();
        shopButton.MoneyAddCounter.Text = Label("MoneyTimerText", shopButton.MoneyAddCounter.transform);
        shopButton.ReadyIndicator = Label("ShopReady", shopButton.transform, "Free food is ready!").gameObject;

        var hello = Obj("HelloPopUp").AddComponent<PopUp>();
        Label("HelloText", hello.transform, "Hello! Feed the heroes and play with them.");
        Btn("HelloPopUpClose", hello.transform, () => hello.gameObject.SetActive(false));
        popUps.Add(hello);
        // The array holds every hero pop-up in Games order, then the hello pop-up, which alone
        // starts active.
        popUpManager.PopUps = popUps.ToArray();

        var winner = Obj("WinnerWindow", mainScreen.transform).AddComponent<WinnerWindow>();
        winner.CodeGroup = Obj("WinnerCodes", winner.transform).transform;
        winner.WinnerScreen = Obj("WinnerScreen", winner.transform).transform;
        Label("WinnerText", winner.WinnerScreen, "You won! Your prize codes:");
        winner.WinnerButton = Btn("WinnerButton", winner.transform, () => winner.WinnerScreen.gameObject.SetActive(true));
        winner.CodePanelPrefab = Prefab<WinnerBar>("WinnerCode");
        Label("WinnerCodeText", winner.CodePanelPrefab.transform);

        var nameWindow = Obj("NameWindow").AddComponent<NameWindow>();
        nameWindow.MainText = Label("NameText", nameWindow.transform, "What is your name?");
        nameWindow.InputField = Obj("NameInput", nameWindow.transform).AddComponent<InputField>();
        Btn("NameOk", nameWindow.transform, nameWindow.Register);
        // The name window is an active root object, and NameButton sets it active again after it
        // has been hidden.
        Btn("NameButton", mainScreen.transform, () => nameWindow.gameObject.SetActive(true));

        var rateApp = managers.AddComponent<RateAppManager>();
        rateApp.RateAppWindow = Obj("RateAppWindow", null, false).transform;
        Label("RateAppText", rateApp.RateAppWindow, "Do you like the game? Rate it!");
        Btn("RateAppRate", rateApp.RateAppWindow, rateApp.OpenMarket);
        Btn("RateAppClose", rateApp.RateAppWindow, () => rateApp.RateAppWindow.gameObject.SetActive(false));

        // The global:: prefix selects the top-level Settings type. Every slider change calls
        // UpdateSettings, including the one Program.Type makes by invoking onValueChanged.
        var settings = Obj("Settings", mainScreen.transform).AddComponent<global::Settings>();
        settings.slider = Obj("VolumeSlider", settings.transform).AddComponent<Slider>();
        settings.slider.onValueChanged.AddListener(value => settings.UpdateSettings());
        var siteLink = Obj("SiteLink", mainScreen.transform).AddComponent<SiteLink>();
        Btn("SiteLinkButton", siteLink.transform, siteLink.UseLink);

        var shop = Obj("Shop", layerManager.transform, false);
        var qr = shop.AddComponent<QrManager>();
        var freeFood = ShopPanel("FreeFood", shop.transform, false);
        qr.QrCodeGroup = Obj("QrGroup", shop.transform, false);
        Label("QrHint", qr.QrCodeGroup.transform, "Point the camera at the receipt's QR code");
        // The QR camera is built with RectTransform, RawImage and QrScanner at once, then parented
        // under the hidden QR group.
        var qrCamera = new GameObject("QrCamera", typeof(RectTransform), typeof(RawImage), typeof(QrScanner));
        qrCamera.transform.SetParent(qr.QrCodeGroup.transform, false);
        // QrBack and ScanQr swap the free-food panel and the QR group, so only one of them shows
        // at a time.
        Btn("QrBack", qr.QrCodeGroup.transform, () =>
        {
            qr.QrCodeGroup.SetActive(false);
            freeFood.gameObject.SetActive(true);
        });
        Btn("ScanQr", shop.transform, () =>
        {
            freeFood.gameObject.SetActive(false);
            qr.QrCodeGroup.SetActive(true);
        });
        qr.PopUpResult = Obj("PopUpResult", shop.transform, false);
        qr.QrSumText = Label("QrSum", qr.PopUpResult.transform);
        // The premium food panel lives inside the hidden result pop-up. ResultClose hides the
        // pop-up and shows free food again.
        ShopPanel("PremiumFood", qr.PopUpResult.transform, true);
        Btn("ResultClose", qr.PopUpResult.transform, () =>
        {
            qr.PopUpResult.SetActive(false);
            freeFood.gameObject.SetActive(true);
        });
        qr.QrErrorText = "This receipt's code is not valid";
        qr.QrAlreadyUserQrText = "This receipt has already been used";
        qr.PermissionErrorText = "The camera is not allowed";
        Btn("ShopBack", shop.transform, layerManager.EnableMainScreen);

        // Comic runs after the character loop, so its group comes last in CharGroups.
        Comic(layerManager, mainScreen.transform);
        Gallery(mainScreen.transform);

        // The error screen is itself a button, hidden at start, that calls OnErrorScreenTap.
        var error = Btn("Error", layerManager.transform, layerManager.OnErrorScreenTap);
        error.gameObject.SetActive(false);
        Label("ErrorText", error.transform, "Something went wrong");

        // The three groups are assigned only once all their children exist.
        layerManager.MainScrenGroup = mainScreen.transform;
        layerManager.ShopGroup = shop.transform;
        layerManager.ErrorGroup = error.transform;
    }

    /// <summary>The comic maker: a character group whose "character" is the world root of the photo and stickers.</summary>
    private static void Comic(LayerManager layerManager, Transform mainScreen)
    {
        // The world root and the UI group both start inactive, and ComicBg under the root is
        // scaled to 6 by 10.
        var root = Obj("ComicRoot", null, false);
        var ui = Obj("ComicUi", layerManager.transform, false);
        var comic = ui.AddComponent<ComicManager>();
        var overlay = Obj("ComicPhotoOverlay", ui.transform, false);
        Label("ComicPhotoText", overlay.transform, "Photo taken: add stickers, save or share");
        // Save, Share and Close sit on the overlay, which starts hidden.
        Btn("ComicSave", overlay.transform, comic.Save);
        Btn("ComicShare", overlay.transform, comic.Share);
        Btn("ComicClose", overlay.transform, comic.Close);
        comic.ComicBg = Obj("ComicBg", root.transform).transform;
        comic.ComicBg.gameObject.AddComponent<Renderer>();
        comic.ComicBg.localScale = new Vector3(6, 10, 1);
        comic.ShareSubject = "My comic";
        comic.ShareTitle = "Share the comic";
        comic.ShareText = "Look at my comic!";
        comic.PermissionErrorText = "The gallery is not allowed";
        Obj("ComicCamera", ui.transform).AddComponent<CameraPlain>();
        var images = ui.AddComponent<ImageManager>();
        images.Pointer = Engine.Prefab(new GameObject("StickerPointer", typeof(SpriteRenderer)));
        images.Pointer.GetComponent<SpriteRenderer>().sprite = Blank("Pointer");
        comic.StickerPanel = Obj("StickerPanel", overlay.transform, false).transform;
        Label("StickerPanelText", comic.StickerPanel, "Pick a sticker");
        // Each name makes a 2 by 2 Draggable prefab and an Add button whose lambda captures that
        // iteration's sticker.
        foreach (var name in new[] {"Star", "Heart", "Bubble"})
        {
            var sticker = Prefab<Draggable>(name);
            sticker.gameObject.AddComponent<SpriteRenderer>().sprite = Blank(name, 2, 2);
            Btn("Add" + name, comic.StickerPanel, () => comic.SpawnImage(sticker));
        }
        // The control panel starts hidden inside the overlay, and each of its buttons calls one
        // ImageManager action.
        comic.ControlPanel = Obj("ControlPanel", overlay.transform, false).transform;
        Label("ControlPanelText", comic.ControlPanel, "Move, scale, turn, flip or delete the sticker");
        Btn("ScaleUp", comic.ControlPanel, images.ScaleUp);
        Btn("ScaleDown", comic.ControlPanel, images.ScaleDown);
        Btn("RotateCW", comic.ControlPanel, images.RotateCW);
        Btn("RotateCCW", comic.ControlPanel, images.RotateCCW);
        Btn("Flip", comic.ControlPanel, images.Flip);
        Btn("Delete", comic.ControlPanel, images.Delete);
        Btn("Apply", comic.ControlPanel, images.Apply);
        // The comic group's Character is the plain world root, not an object with a Character
        // component.
        layerManager.CharGroups.Add(new LayerManager.CharScreen {Character = root, UiGroup = ui.transform});
        // The two main-screen buttons call SetCamera, with true and with false.
        Btn("ComicFront", mainScreen, () => comic.SetCamera(true));
        Btn("ComicBack", mainScreen, () => comic.SetCamera(false));
    }

    private static void Gallery(Transform mainScreen)
    {
        // The gallery starts as an inactive root object; GalleryButton shows it and GalleryClose
        // hides it.
        var gallery = Obj("Gallery", null, false).AddComponent<GalleryManager>();
        // There is one entry per game, in Games order, each with a 3 by 3 portrait prefab and
        // texts built from the game's name, as "The Cat hero".
        gallery.Entries = Games.Select(g =>
        {
            var portrait = Engine.Prefab(new GameObject(g + "Portrait", typeof(SpriteRenderer))).transform;
            portrait.GetComponent<SpriteRenderer>().sprite = Blank(g + "Portrait", 3, 3);
            return new GalleryManager.GalleryEntry {Name = g.ToString(), Tittle = "The " + g + " hero", Prefab = portrait, Text = "All about " + g};
        }).ToArray();
        gallery.NameText = Label("GalleryName", gallery.transform);
        gallery.TittleText = Label("GalleryTitle", gallery.transform);
        gallery.MainText = Label("GalleryText", gallery.transform);
        gallery.CharParent = Obj("GalleryPortrait", gallery.transform).transform;
        gallery.prevButton = Btn("GalleryPrev", gallery.transform, gallery.Prev);
        gallery.nextButton = Btn("GalleryNext", gallery.transform, gallery.Next);
        for (int i = 0; i < Games.Length; i++)
        {
            // A for loop shares one i across all iterations, so this copy gives each button its
            // own index. Without it, every button would pass Games.Length.
            var index = i;
            Btn("GalleryGo" + Games[i], gallery.transform, () => gallery.setCharIndex(index));
        }
        Btn("GalleryClose", gallery.transform, () => gallery.gameObject.SetActive(false));
        Btn("GalleryButton", mainScreen, () => gallery.gameObject.SetActive(true));
    }

}
