// Stand-in for the Unity engine (for the player): UI components, events, event system and web requests.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// EventSystem.current always exists here as a plain object, while Unity's EventSystem is a
    /// scene component and current is null when no scene has one; UnityWebRequest's
    /// downloadProgress stays 0 until the request completes and then reads 1, where Unity reports
    /// partial progress along the way.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        internal UnityEventBase Copy(Func<Delegate, Delegate> map)
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.calls = calls.ConvertAll(d => map(d));
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool value;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return value; }
            set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); }
        }
    }

    // The content's top-left sits at the view's top-left at vertical 1 / horizontal 0; the range is
    // the content's sizeDelta minus this object's sizeDelta.
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        Vector2 Range => new Vector2(Math.Max(0, content.sizeDelta.x - View.x), Math.Max(0, content.sizeDelta.y - View.y));
        Vector2 View => ((RectTransform)transform).sizeDelta;

        public float verticalNormalizedPosition
        {
            get { var y = content.localPosition.y; return Range.y > 0 ? 1 - y / Range.y : y > 0 ? 0 : 1; }
            set { var p = content.localPosition; p.y = (1 - value) * Range.y; content.localPosition = p; }
        }
        public float horizontalNormalizedPosition
        {
            get { var x = content.localPosition.x; return Range.x > 0 ? -x / Range.x : x < 0 ? 1 : 0; }
            set { var p = content.localPosition; p.x = -value * Range.x; content.localPosition = p; }
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        // The player sets it while a full-screen panel covers the touch (Unity finds that by a UI raycast).
        public bool pointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    // A real HTTP GET; a host that doesn't answer in 10 seconds is an error.
    public class UnityWebRequest
    {
        /// <summary>
        /// Unity's requests have no timeout unless one is set, but here every request shares this
        /// 10-second limit.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string url;
        Task<long> task;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };
        public AsyncOperation Send()
        {
            task = Fetch();
            return new AsyncOperation { check = () => task.IsCompleted };
        }
        async Task<long> Fetch()
        {
            try
            {
                var r = await http.GetAsync(url);
                downloadHandler.data = await r.Content.ReadAsByteArrayAsync();
                return (long)r.StatusCode;
            }
            catch (Exception e) { error = e.Message; return 0; }
        }
        public bool isDone => task != null && task.IsCompleted;
        public bool isError => isDone && error != null;
        public long responseCode => isDone ? task.Result : 0;
        public float downloadProgress => isDone ? 1f : 0f;
        // Nothing native to release here.
        public void Dispose() { }
    }
}
