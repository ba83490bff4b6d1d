// Stand-in for the Unity engine (not the engine): time, input, screen, application, log and web
// requests. Settings come from environment variables: UNITY_LANGUAGE (a SystemLanguage name, default
// English), UNITY_DATA_PATH (the save folder, default the program's folder) and UNITY_DEBUG_BUILD (1 for a
// debug build).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        static float _levelStart;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Unity smooths deltaTime over recent frames; here it is the same value as deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - _levelStart;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            time += deltaTime;
            // This advances by the fixed step, not by wall-clock time as in Unity, and it ignores
            // timeScale, so 30 frames at 1/30 add exactly one second.
            realtimeSinceStartup += step;
        }

        internal static void LevelLoaded() => _levelStart = time;
        internal static void Reset() { time = deltaTime = realtimeSinceStartup = _levelStart = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Escape, Return, Space, Backspace, Menu }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        public static Touch[] touches => Host.touches.ToArray();
        public static int touchCount => Host.touches.Length;
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        /// <summary>Unknown, as on many phones: the scripts then assume 216.</summary>
        public static float dpi => 0f;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsPlayer, WindowsEditor, OSXEditor }
    public enum SystemLanguage { English, Russian, German, French, Spanish, Unknown }

    public static class Application
    {
        /// <summary>
        /// These are fixed values: the stub always reports an Android player outside the editor,
        /// whatever machine it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string loadedLevelName { get; internal set; } = "";

        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;

        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(p)) return AppContext.BaseDirectory.TrimEnd('/', '\\');
                System.IO.Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void LoadLevel(string name) => Host.pendingLevel = name;

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { scene = name };
            Host.loads.Add(op);
            return op;
        }

        /// <summary>There is no browser: the address is printed.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        public static bool isDebugBuild => Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1";
        public static void Log(object message) => Write(message?.ToString());
        /// <summary>
        /// The context object is ignored, where Unity uses it to highlight that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        /// <summary>
        /// This draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }

        static void Write(string line)
        {
            Host.Lines.Add(line);
            Host.Output?.Invoke(line);
        }
    }

    /// <summary>Draws nothing: there is no editor.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>Real HTTP: a GET, or a POST of the form's fields.</summary>
    public class WWW
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task _task;
        public string error { get; private set; }
        public string text { get; private set; } = "";

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { _task = Fetch(url, form); }

        public bool isDone => _task.IsCompleted;

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                using var response = form == null ? await Client.GetAsync(url) : await Client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
