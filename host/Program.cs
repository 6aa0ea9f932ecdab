// The host example: it does the Unity player's part for the game and no more. It registers the
// scenes and prefabs (built in code in Scenes.cs, since engine scenes are not written), starts the
// first scene, steps frames and feeds typed input, one command a line:
//   wait S | down X Y | move X Y | up X Y | click NAME | show | pause | resume
// Options: --screen WxH (default 750x1334), --prefs FILE, --web DIR, --scene NAME (default Splash).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        string Option(string name, string fallback)
        {
            int at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : fallback;
        }

        var screen = Option("--screen", "750x1334").Split('x').Select(int.Parse).ToArray();
        Engine.SetScreen(screen[0], screen[1]);
        Engine.SetPrefsFile(Option("--prefs", null));
        Engine.SetServer(Option("--web", null));
        Scenes.Register();
        Commands.Start(Option("--scene", "Splash"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
        }
        Engine.Quit();
    }
}

public static class Commands
{
    public static void Start(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        float Number(int at) => float.Parse(words[at], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "wait":
                    Engine.Wait(Number(1));
                    break;
                case "down":
                case "move":
                case "up":
                    Engine.SetMouse(new Vector3(Number(1), Number(2)), words[0] != "up");
                    Engine.Step();
                    break;
                case "click":
                    Click(words[1]);
                    Engine.Step();
                    break;
                case "show":
                    Show();
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(words[0] == "pause");
                    break;
                default:
                    Engine.Log("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            Engine.Log("bad command: " + line);
        }
    }

    /// <summary>A UI press as the event system makes it: OnSelect, OnPointerUp, then the button's onClick.</summary>
    static void Click(string name)
    {
        var target = GameObject.Find(name);
        if (target == null)
        {
            Engine.Log("no active object " + name);
            return;
        }
        try
        {
            foreach (var handler in target.GetComponents<ISelectHandler>()) handler.OnSelect(new BaseEventData());
            foreach (var handler in target.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(new PointerEventData());
            var button = target.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
        }
        catch (Exception e)
        {
            Engine.Log("Exception: " + e);
        }
    }

    /// <summary>What a person would see: each active object, what it shows, its scale and the fade, then the BGM and sound effect.</summary>
    static void Show()
    {
        Engine.Log("scene " + Engine.SceneName);
        var camera = Camera.main;
        foreach (var go in Engine.Objects)
        {
            var line = go.name + " at " + go.transform.position;
            if (camera != null) line += " screen " + (Vector2)camera.WorldToScreenPoint(go.transform.position);
            if (go.transform.localScale.x != 1) line += " scale " + go.transform.localScale.x.ToString("F2", CultureInfo.InvariantCulture);
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled) line += " text \"" + text.text + "\"";
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled) line += " image " + (image.sprite?.name ?? "-");
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled) line += " sprite " + (sprite.sprite?.name ?? "-") + " alpha " + sprite.color.a;
            var button = go.GetComponent<Button>();
            if (button != null) line += button.enabled && button.interactable ? " button on" : " button off";
            var particles = go.GetComponent<ParticleSystem>();
            if (particles != null && particles.isPlaying) line += " particles playing";
            var canvasRenderer = go.GetComponent<CanvasRenderer>();
            if (canvasRenderer != null && canvasRenderer.GetAlpha() < 1) line += " alpha " + canvasRenderer.GetAlpha();
            var fade = go.GetComponent<FadeManager>();
            if (fade != null && fade.alpha > 0) line += " fade " + fade.alpha.ToString("F2", CultureInfo.InvariantCulture);
            Engine.Log("  " + line);
        }
        var sources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        var bgm = sources.FirstOrDefault(a => a.loop);
        if (bgm != null) Engine.Log("BGM " + (bgm.isPlaying ? bgm.clip.name : "stopped") + " volume " + bgm.volume + (bgm.mute ? " muted" : ""));
        var se = sources.FirstOrDefault(a => !a.loop);
        if (se != null && se.isPlaying) Engine.Log("SE " + se.clip.name + (se.mute ? " muted" : ""));
    }
}
