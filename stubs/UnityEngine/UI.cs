// Stand-in for the Unity engine's UI, events, scene loading and web requests (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement, UnityEngine.Networking).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public bool interactable = true;

        public Image image => GetComponent<Image>();
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene's objects go and the scene that host registered is built at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    /// <summary>There is no network here: the game's server is the folder host names, and with none every request is a network error.</summary>
    public class UnityWebRequest : System.IDisposable
    {
        internal static string root;
        readonly string url;

        public bool isNetworkError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url) => this.url = url;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public AsyncOperation Send()
        {
            string file = root == null ? null : Path.Combine(root, new System.Uri(url).AbsolutePath.TrimStart('/'));
            if (file == null)
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
            }
            else if (File.Exists(file))
            {
                responseCode = 200;
                downloadHandler.text = File.ReadAllText(file);
            }
            else
            {
                responseCode = 404;
                error = "HTTP/1.1 404 Not Found";
            }
            Debug.Log("[Web] GET " + url + " -> " + (isNetworkError ? error : responseCode.ToString()));
            return new AsyncOperation { isDone = true };
        }

        /// <summary>Releases the downloaded text, as the engine releases the request's native buffers.</summary>
        public void Dispose() => downloadHandler.text = null;
    }
}
