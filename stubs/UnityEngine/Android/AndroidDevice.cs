// Engine stand-in: the Android device and Java plug-ins behind the JNI bridge, answering as a plain phone (table by class and method).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public const int SdkInt = 28;
        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        // Set by the sign-in plug-in when the player signs out of Google Play on this device.
        public const string SignInDeclinedKey = "GooglePlayGames.SignedOut";
        const string IapObject = "InAppPurchaseManager";   // the object InAppPurchaseManager.Initialize names for the store's callbacks

        static AndroidJavaObject s_Activity;

        static readonly Dictionary<string, Func<object>> s_Statics = new Dictionary<string, Func<object>>
        {
            { "android.os.Build$VERSION#SDK_INT", () => SdkInt },
            { "com.unity3d.player.UnityPlayer#currentActivity", () => s_Activity ?? (s_Activity = new AndroidJavaObject(Activity)) },
            { "android.provider.Settings$Secure#ANDROID_ID", () => "android_id" },
        };

        // Key "class#method"; self is null for static calls.
        static readonly Dictionary<string, Func<AndroidJavaObject, object[], object>> s_Calls = new Dictionary<string, Func<AndroidJavaObject, object[], object>>
        {
            // device
            { "java.util.Locale#getDefault", (o, a) => new AndroidJavaObject("java.util.Locale", "en", "US") },
            { "java.util.Locale#getLanguage", (o, a) => string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOCALE")) ? "en" : Environment.GetEnvironmentVariable("GAME_LOCALE") },
            { "java.util.Locale#getCountry", (o, a) => "US" },
            { "android.os.StatFs#getBlockSize", (o, a) => 4096 },
            { "android.os.StatFs#getAvailableBlocks", (o, a) => 16 * 1024 * 1024 },
            { "android.os.StatFs#getBlockSizeLong", (o, a) => 4096L },
            { "android.os.StatFs#getAvailableBlocksLong", (o, a) => 16L * 1024 * 1024 },
            { "android.provider.Settings$Secure#getString", (o, a) => Arg(a, 1) == "android_id" ? DeviceId() : null },
            { Activity + "#getContentResolver", (o, a) => new AndroidJavaObject("android.content.ContentResolver") },
            { Activity + "#runOnUiThread", (o, a) => { var r = a.Length > 0 ? a[0] as AndroidJavaRunnable : null; if (r != null) Post(() => r()); return null; } },
            { "android.app.AlertDialog$Builder#setTitle", (o, a) => { o.m_State["title"] = Arg(a, 0); return o; } },
            { "android.app.AlertDialog$Builder#setMessage", (o, a) => { o.m_State["message"] = Arg(a, 0); return o; } },
            { "android.app.AlertDialog$Builder#setCancelable", (o, a) => o },
            { "android.app.AlertDialog$Builder#create", (o, a) => { var d = new AndroidJavaObject("android.app.AlertDialog"); foreach (var kv in o.m_State) d.m_State[kv.Key] = kv.Value; return d; } },
            { "android.app.AlertDialog#show", (o, a) => { o.m_State.TryGetValue("title", out object t); o.m_State.TryGetValue("message", out object m); Debug.Log("[Android dialog] " + t + ": " + m); return null; } },
            // the game's Java side: expansion-file helper activity, sign-in, screen capture
            { "com.valraria.chaosbattleleague.DummyActivity#Launch", (o, a) => null },
            { Activity + "#IsSignInDeclined", (o, a) => PlayerPrefs.GetInt(SignInDeclinedKey, 0) == 1 },
            { Activity + "#SetUpGoogleApiClient", (o, a) => null },
            { Activity + "#IsCaptureSupported", (o, a) => false },
            { Activity + "#IsCaptureOverlayOpen", (o, a) => false },
            { Activity + "#StartCaptureIntent", (o, a) => null },
            // billing: initialises, lists the asked products, answers every purchase unpaid
            { Activity + "#InitializeIAB", (o, a) => { Send(IapObject, "BillingReady", "true"); return null; } },
            { Activity + "#IsBillingAvailable", (o, a) => true },
            { Activity + "#GetInitialProducts", (o, a) => { Send(IapObject, "StartupProductsReady", "true"); return null; } },
            { Activity + "#GetProducts", (o, a) => { Send(IapObject, "ProductCallback", ProductsJson(Arg(a, 0))); return null; } },
            { Activity + "#PurchaseProduct", (o, a) => { Send(IapObject, "PurchaseCallback", PurchaseAnswer(Arg(a, 0))); return null; } },
            { Activity + "#ConsumeProduct", (o, a) => null },
        };

        internal static string Normalize(string className) => (className ?? "").Replace('/', '.');

        internal static object GetStatic(string cls, string field)
        {
            if (s_Statics.TryGetValue(cls + "#" + field, out Func<object> f)) return f();
            Debug.LogWarning("[JNI stand-in] unknown static field " + cls + "." + field);
            return null;
        }

        internal static object Invoke(AndroidJavaObject self, string cls, string method, object[] args)
        {
            if (s_Calls.TryGetValue(cls + "#" + method, out var f)) return f(self, args ?? new object[0]);
            Debug.LogWarning("[JNI stand-in] unknown call " + cls + "." + method);
            return null;
        }

        internal static T As<T>(object value) => value is T t ? t : default(T);

        static string Arg(object[] a, int i) => a.Length > i ? a[i] as string : null;

        static string DeviceId()
        {
            byte[] h = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
            return Convert.ToHexString(h, 0, 8).ToLowerInvariant();
        }

        // The store's product list for the asked ids, prices in micro-units as the store gives them.
        static string ProductsJson(string idsJson)
        {
            string[] ids;
            try { ids = JsonSerializer.Deserialize<string[]>(idsJson ?? "[]") ?? new string[0]; }
            catch (JsonException) { return "Error: bad product list"; }
            var list = new List<Dictionary<string, object>>();
            foreach (string id in ids)
                list.Add(new Dictionary<string, object>
                {
                    { "id", id }, { "price", 990000 }, { "product_price", "$0.99" }, { "price_currency_code", "USD" },
                    { "product_locTitle", id }, { "product_locDesc", id },
                });
            return JsonSerializer.Serialize(list);
        }

        static string PurchaseAnswer(string productId)
        {
            return "Error: purchase of " + productId + " was not paid";
        }

        // UnitySendMessage: delivered to the named object on a later frame, as from the Java thread.
        static void Send(string objectName, string method, string arg)
        {
            Post(() => GameObject.Find(objectName)?.SendMessage(method, arg));
        }

        static readonly Queue<Action> s_Pending = new Queue<Action>();
        static Looper s_Looper;

        static void Post(Action a)
        {
            if (s_Looper == null)
            {
                s_Pending.Clear();
                var go = new GameObject("AndroidJavaLooper");
                Object.DontDestroyOnLoad(go);
                s_Looper = go.AddComponent<Looper>();
            }
            s_Pending.Enqueue(a);
        }

        internal sealed class Looper : MonoBehaviour
        {
            void Update()
            {
                int n = s_Pending.Count;
                while (n-- > 0) s_Pending.Dequeue()();
            }
        }
    }
}
