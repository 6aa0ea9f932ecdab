// The scenes and prefabs of the game, built in code by the host example since engine scenes are
// not written: only the objects, names, components and serialized fields that the scripts look up
// or are wired to, each button calling the script beside it as the scene's inspector would.
using System;
using System.Reflection;
using GodTouches;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>UI is laid out in the units of a 640x1136 canvas; the canvas scales them to world units.</summary>
    const float CanvasScale = 10f / 1136;

    /// <summary>
    /// Ordered as the Level enum, easy 0 to ultimate 6. Each name gives a Difficult button, e.g.
    /// "GodButton", and, lowercased, a field name, e.g. "godGrayScaleImage".
    /// </summary>
    static readonly string[] Levels = { "Easy", "Normal", "Hard", "Super", "Special", "God", "Ultimate" };

    /// <summary>
    /// Pairs each scene name with the method that builds its objects, then pairs the prefab paths
    /// with theirs.
    /// </summary>
    public static void Register()
    {
        // Splash needs only its manager and the canvas scaler. The camera that Common makes is
        // still created but is wired to nothing.
        Engine.RegisterScene("Splash", () => Set(New("SplashManager").AddComponent<SplashManager>(), "canvasScaler", Common().scaler));
        Engine.RegisterScene("Title", Title);
        Engine.RegisterScene("Difficult", Difficult);
        Engine.RegisterScene("StageSelect", StageSelect);
        Engine.RegisterScene("game", Game);
        Engine.RegisterScene("Result", Result);
        Engine.RegisterScene("GodTouchesDemo", GodTouchesDemo);
        RegisterPrefabs();
    }

    static void Title()
    {
        var (camera, scaler) = Common();
        var canvas = scaler.transform;
        var manager = New("TitleManager").AddComponent<TitleManager>();
        // Set throws a NullReferenceException when the runtime type has no instance field of that
        // name, since GetField then gives null. These strings must match the scripts' field names
        // exactly, and the value must fit the field's type.
        Set(manager, "mainCamera", camera);
        Set(manager, "canvasScaler", scaler);
        RankWidgets(canvas);
        Button<StartButton>("StartButton", canvas, 0, -250, s => s.OnClick);
        Button<SoundButton>("SoundButton", canvas, 220, 480, s => s.OnClick);
        Button<GameCenterButton>("GameCenterButton", canvas, -220, 480, s => s.OnClick);
    }

    static void Difficult()
    {
        var (camera, scaler) = Common();
        var canvas = scaler.transform;
        var manager = New("DifficultManager").AddComponent<DifficultManager>();
        Set(manager, "canvasScaler", scaler);
        // mainCamera is assigned directly, so it is reachable from here, while canvasScaler goes
        // through Set by reflection.
        manager.mainCamera = camera;
        for (int i = 0; i < Levels.Length; i++)
        {
            // Buttons step down 120 canvas units from y 380, Easy at 380 to Ultimate at -340. The
            // .transform is the button's own, so its star text and gray image become its children.
            var button = Button<SelectButton>(Levels[i] + "Button", canvas, 0, 380 - i * 120, s => s.OnClick).transform;
            Text(Levels[i] + "StarText", button, 150, 0);
            // Only Super, Special, God and Ultimate (i from 3) get a gray image. It is set into a
            // field named from the lowercased level, e.g. superGrayScaleImage.
            if (i >= 3) Set(manager, Levels[i].ToLower() + "GrayScaleImage", Image(Levels[i] + "GrayImage", button, 0, 0));
        }
        Button<SelectButton>("BackButton", canvas, -250, 500, s => s.BackButtonClick);
        Popup(canvas, 5);
    }

    static void StageSelect()
    {
        var (camera, scaler) = Common();
        var canvas = scaler.transform;
        // The added CanvasRenderer gives this text an alpha, which the show command reports when
        // it is below 1.
        Text("StageNumberText", canvas, 0, -450).gameObject.AddComponent<CanvasRenderer>();
        var manager = New("StageSelectManager").AddComponent<StageSelectManager>();
        // The page's grid of buttons is centred at x = -1216 within baseObject.
        manager.baseObject = New("StageBase", canvas, 1216, 0);
        manager.StageButton = Resources.Load<GameObject>("Prefabs/StageButton");
        Set(manager, "canvasScaler", scaler);
        manager.mainCamera = camera;
        Button<StageSelectButton>("StageNextButton", canvas, 250, -450, s => s.NextButtonClick).gameObject.AddComponent<CanvasRenderer>();
        Button<StageSelectButton>("StageBackButton", canvas, -250, -450, s => s.PreviousButtonClick).gameObject.AddComponent<CanvasRenderer>();
        Button<StageSelectButton>("BackButton", canvas, -250, 500, s => s.BackButtonClick);
    }

    static void Game()
    {
        var (camera, scaler) = Common();
        var canvas = scaler.transform;
        // GameManager comes first: its Start sizes the box before BoxModel's Start fills it.
        var manager = New("GameManager").AddComponent<GameManager>();
        // With no parent the box is placed in world units, 1.3 above the camera's centre line.
        var box = New("BoxModel", null, 0, 1.3f);
        var boxModel = box.AddComponent<BoxModel>();
        Set(boxModel, "boxSprite", box.AddComponent<SpriteRenderer>());
        var tapScreenText = Text("tapScreenText", canvas, 0, -420, false);
        Set(manager, "mainCamera", camera);
        Set(manager, "canvasScaler", scaler);
        // A plain Button: no script and no listener are added to it here.
        Set(manager, "hintButton", Button("HintButton", canvas, 220, -500));
        // Button<T> returns the script, so the Button component is fetched back for the field.
        Set(manager, "retryButton", Button<RetryButton>("RetryButton", canvas, 0, -500, s => s.OnClick).GetComponent<Button>());
        Set(manager, "boxModel", boxModel);
        Set(manager, "particle", New("Particle").AddComponent<ParticleSystem>());
        Set(manager, "tapScreenText", tapScreenText);
        Button<BackButton>("BackButton", canvas, -250, 500, s => s.OnClick);
        Text("StageNumberText", canvas, 0, 500);
        // The clear popup, hidden until the stage is cleared.
        Sprite("base_popup", 0, 0);
        Sprite("img_popup", 0, 0);
        var frame = new Texture2D(400, 300) { name = "frame_screenshot" };
        // Only the frame gets a sprite, a 400x300 one with a centred pivot. The other popup
        // sprites keep none, which show prints as "-".
        Sprite("frame_screenshot", 0, 0.5f).sprite = UnityEngine.Sprite.Create(frame, new Rect(0, 0, 400, 300), new Vector2(0.5f, 0.5f));
        Sprite("screenshot", 0, 0.5f);
        for (int i = 1; i <= 3; i++)
        {
            // Stars sit at x -1, 0 and 1 (i - 2) and y 2.6, in world units.
            Sprite("icon_star_off_" + i, i - 2, 2.6f);
            var star = Sprite("icon_star_on_" + i, i - 2, 2.6f);
            // The lit stars are enabled and opaque from the start but scaled to zero, so they stay
            // unseen until their scale grows.
            star.enabled = true;
            star.color = Color.white;
            star.transform.localScale = Vector3.zero;
        }
        Text("clear_text", canvas, 0, 400, false);
    }

    static void Result()
    {
        var (camera, scaler) = Common();
        var canvas = scaler.transform;
        var manager = New("ResultManager").AddComponent<ResultManager>();
        Set(manager, "nextButton", Button("NextButton", canvas, 0, -300));
        manager.mainCamera = camera;
        Set(manager, "canvasScaler", scaler);
        Set(manager, "particle", New("Particle").AddComponent<ParticleSystem>());
        RankWidgets(canvas);
        Text("StageNumberText", canvas, 0, 350);
        Button<ShareButton>("ShareButton", canvas, 200, -450, s => s.OnClick);
        // Two hidden popup texts, at y 60 and 20.
        Popup(canvas, 2);
        // Each tuple binds a manager method as the button's UnityAction; the No button sits left
        // at x -120 and the Yes button right at x 120.
        foreach (var (name, x, touched) in new (string, float, UnityAction)[] { ("ReleaseNoButton", -120, manager.NoButtonTouched), ("ReleaseYesButton", 120, manager.YesButtonTouched) })
        {
            var button = Button(name, canvas, x, -150);
            button.onClick.AddListener(touched);
            // Both the Button and its Image start disabled. The click command checks
            // button.enabled, so clicking these does nothing until something enables them.
            button.enabled = button.image.enabled = false;
        }
    }

    static void GodTouchesDemo()
    {
        // Demo and ClickLongPressDrag work in screen pixels, so here one world unit is one pixel.
        var camera = Common().camera;
        // An orthographic size of half the screen height makes the view exactly Screen.height
        // units tall. On the default 750x1334 screen that size is 667, and the camera centred at
        // (375, 667) puts world (0, 0) at the bottom-left pixel.
        camera.orthographicSize = Screen.height / 2f;
        camera.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
        var demo = New("Demo").AddComponent<Demo>();
        // This uses integer division: on 1334 pixels Move starts at y 889, and LongPressDrag below
        // at y 444, both at x 375.
        var move = New("Move", null, Screen.width / 2, Screen.height * 2 / 3);
        move.AddComponent<SpriteRenderer>();
        demo.Move = move.transform;
        var drag = New("LongPressDrag", null, Screen.width / 2, Screen.height / 3);
        drag.AddComponent<SpriteRenderer>();
        demo.ClickLongPressDrag = drag.AddComponent<ClickLongPressDrag>();
    }

    static void RegisterPrefabs()
    {
        Engine.RegisterPrefab("block/BlockObject", () =>
        {
            var block = New("BlockObject");
            block.AddComponent<SpriteRenderer>();
            block.AddComponent<BlockObject>();
            // A held block, at tap scale 0.8, then has its cells 0.56 apart like the box's.
            block.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            return block;
        });
        Engine.RegisterPrefab("block/HintObject", () =>
        {
            var hint = New("HintObject");
            hint.AddComponent<SpriteRenderer>();
            hint.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            return hint;
        });
        Engine.RegisterPrefab("Prefabs/BlockMassObject", () =>
        {
            var mass = New("BlockMassObject");
            mass.layer = 9;
            mass.AddComponent<BlockMassObject>();
            // A square trigger 0.6 world units wide; the box masses below use 0.56.
            Trigger(mass, 0.6f);
            return mass;
        });
        Engine.RegisterPrefab("Prefabs/BoxMassObject", () =>
        {
            var mass = New("BoxMassObject");
            mass.tag = "BoxMass";
            mass.AddComponent<BoxMassObject>();
            Trigger(mass, 0.56f);
            return mass;
        });
        Engine.RegisterPrefab("Prefabs/MovieAd", () =>
        {
            var dialog = New("MovieAd");
            var presenter = dialog.AddComponent<MovieAdPresenter>();
            Set(presenter, "movieAdButton", Button("MovieAdButton", dialog.transform, 0, 0));
            Set(presenter, "closeButton", Button("CloseButton", dialog.transform, 220, 250));
            return dialog;
        });
        Engine.RegisterPrefab("Prefabs/StageButton", () =>
        {
            var button = Button<StageButton>("StageButton", null, 0, 0, s => s.OnClick).gameObject;
            button.AddComponent<CanvasRenderer>();
            Image("LockImage", button.transform, 0, 0);
            Image("IconLockImage", button.transform, 0, 0);
            // Stars at x -20, 0 and 20, 25 units below the button's centre.
            for (int i = 1; i <= 3; i++) Image("Star" + i, button.transform, i * 20 - 40, -25);
            Text("StageNumberText", button.transform, 0, 5);
            return button;
        });
    }

    /// <summary>
    /// Every scene build makes its own camera and canvas. The MainCamera tag is what Camera.main
    /// finds, and z -10 keeps the camera in front of objects at z 0.
    /// </summary>
    static (Camera camera, CanvasScaler scaler) Common()
    {
        var camera = New("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        var canvas = New("Canvas");
        // This scale maps 1136 layout units to 10 world units, about 0.0088 each, so a child at y
        // 500 lands about 4.40 world units above the canvas origin.
        canvas.transform.localScale = new Vector3(CanvasScale, CanvasScale, 1);
        return (camera.AddComponent<Camera>(), canvas.AddComponent<CanvasScaler>());
    }

    static void RankWidgets(Transform canvas)
    {
        Image("rank_image", canvas, -120, 120);
        Text("stagerankText", canvas, 0, 120);
        Image("rank_kurai_image", canvas, 120, 120);
    }

    static void Popup(Transform canvas, int texts)
    {
        // The popup images start disabled and its texts hidden; the texts step down 40 units from
        // y 60.
        foreach (var name in new[] { "base_popup", "img_popup", "img_popup_star" }) Image(name, canvas, 0, 0).enabled = false;
        for (int i = 1; i <= texts; i++) Text("popup_text" + i, canvas, 0, 100 - i * 40, false);
    }

    static GameObject New(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // Parenting comes before the position is set, so x and y are in the parent's space. That
        // is canvas units for UI and world units when the parent is null.
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static Image Image(string name, Transform parent, float x, float y) => New(name, parent, x, y).AddComponent<Image>();

    static Text Text(string name, Transform parent, float x, float y, bool enabled = true)
    {
        var text = New(name, parent, x, y).AddComponent<Text>();
        text.enabled = enabled;
        // A hidden text is also made fully transparent white, so a fade of its alpha starts from
        // 0.
        if (!enabled) text.color = new Color(1, 1, 1, 0);
        return text;
    }

    /// <summary>A hidden world sprite of the clear popup, transparent until it fades in.</summary>
    static SpriteRenderer Sprite(string name, float x, float y)
    {
        var sprite = New(name, null, x, y).AddComponent<SpriteRenderer>();
        sprite.enabled = false;
        // The renderer is off and its colour transparent white, so showing the sprite needs both
        // enabling it and raising its alpha.
        sprite.color = new Color(1, 1, 1, 0);
        return sprite;
    }

    static Button Button(string name, Transform parent, float x, float y)
    {
        var go = New(name, parent, x, y);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    /// <summary>A button whose onClick calls a method of the script beside it.</summary>
    static T Button<T>(string name, Transform parent, float x, float y, Func<T, UnityAction> onClick) where T : MonoBehaviour
    {
        // The script goes on the same object as the Button. Its method, chosen by onClick (such as
        // s => s.OnClick), becomes the listener that the click command's onClick.Invoke reaches.
        var button = Button(name, parent, x, y);
        var script = button.gameObject.AddComponent<T>();
        button.onClick.AddListener(onClick(script));
        return script;
    }

    static void Trigger(GameObject go, float size)
    {
        var collider = go.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(size, size);
    }

    /// <summary>Sets a serialized field, private ones too, as the engine's serializer does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
