// Stand-ins for what lies outside the scripts: scene loading (UnityEngine.SceneManagement), Unity
// Analytics (UnityEngine.Analytics: each event is a log line, kept for tests), Unity Ads
// (UnityEngine.Monetization: an ad plays at once and its callback comes in the next frame with
// Finished, or with the result a test sets) and the Android bridge (AndroidJavaClass and
// AndroidJavaObject record the calls made on them; startActivity logs the intent built).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the frame's end every object not kept by DontDestroyOnLoad goes, and the
        /// builder the host registered in Engine.scenes builds the scene.</summary>
        public static void LoadSceneAsync(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}

namespace UnityEngine.Analytics
{
    public enum AcquisitionType { Soft, Premium }
    public enum ScreenName { Main, Pause }
    public enum StoreType { Soft, Premium }
    public enum AdvertisingNetwork { Unity }

    public static class AnalyticsEvent
    {
        public static readonly List<string> events = new List<string>();

        static void Send(string name, params object[] args)
        {
            string line = name + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")";
            events.Add(line);
            Debug.Log("Analytics: " + line);
        }

        public static void GameStart() => Send("GameStart");
        public static void GameOver(string name) => Send("GameOver", name);
        public static void ScreenVisit(ScreenName screen) => Send("ScreenVisit", screen);
        public static void ScreenVisit(string screen) => Send("ScreenVisit", screen);
        public static void StoreOpened(StoreType store) => Send("StoreOpened", store);
        public static void ItemAcquired(AcquisitionType type, string context, float amount, string itemId, string itemType, string level = null) => Send("ItemAcquired", type, context, amount, itemId, itemType, level);
        public static void ItemSpent(AcquisitionType type, string context, float amount, string itemId, string itemType) => Send("ItemSpent", type, context, amount, itemId, itemType);
        public static void AdComplete(bool rewarded, AdvertisingNetwork network, string placementId) => Send("AdComplete", rewarded, network, placementId);
        public static void AdSkip(bool rewarded, AdvertisingNetwork network, string placementId) => Send("AdSkip", rewarded, network, placementId);
        public static void IAPTransaction(string context, float price, string itemId, string itemType) => Send("IAPTransaction", context, price, itemId, itemType);
    }
}

namespace UnityEngine.Monetization
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowAdCallbacks
    {
        public Action<ShowResult> finishCallback;
    }

    public class PlacementContent
    {
        public string placementId;
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public void Show(ShowAdCallbacks callbacks)
        {
            // The ad ends after Show returns: its callback comes in the next frame.
            ShowResult result = Monetization.result;
            Debug.Log("Ad shown: " + placementId + ", " + result);
            Engine.callbacks.Add(() => callbacks.finishCallback?.Invoke(result));
        }
    }

    public static class Monetization
    {
        static bool _initialized;
        /// <summary>Tests may turn these: a device without ads, or an ad skipped or failed.</summary>
        public static bool isSupported = true;
        public static ShowResult result = ShowResult.Finished;

        internal static void Reset()
        {
            _initialized = false;
            isSupported = true;
            result = ShowResult.Finished;
        }

        public static void Initialize(string gameId, bool testMode)
        {
            _initialized = true;
            Debug.Log("Monetization.Initialize: " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId) => _initialized;
        public static PlacementContent GetPlacementContent(string placementId) => new ShowAdPlacementContent { placementId = placementId };
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public readonly string className;
        public readonly List<string> calls = new List<string>();
        readonly object[] _args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            _args = args;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (methodName == "startActivity") Debug.Log("startActivity: " + args[0] + " " + string.Join(", ", ((AndroidJavaObject)args[0]).calls));
        }

        /// <summary>Intent's builder calls return the intent itself.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return (T)(object)this;
        }

        /// <summary>"ACTION_SEND" reads as "android.intent.action.SEND"; an object field is a new object of that name.</summary>
        public T GetStatic<T>(string fieldName)
        {
            calls.Add(fieldName);
            int split = fieldName.IndexOf('_');
            return typeof(T) == typeof(string)
                ? (T)(object)("android.intent." + fieldName.Substring(0, split).ToLowerInvariant() + "." + fieldName.Substring(split + 1))
                : (T)(object)new AndroidJavaObject(fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return (T)(object)new AndroidJavaObject(className, args);
        }

        void Record(string methodName, object[] args) => calls.Add(methodName + "(" + string.Join(", ", args) + ")");
        public override string ToString() => _args.Length == 0 ? className : className + "(" + string.Join(", ", _args) + ")";
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
