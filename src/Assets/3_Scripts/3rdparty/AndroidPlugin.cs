/*
 * Wraps a static Java plugin class so C# code can drive it on Android. Each method forwards its
 * arguments unchanged to a static Java method of the same or a close name. Only
 * GetAvailableRewardItems does more work: it walks the returned Java list and copies each entry
 * into a RewardItem. The shared instance is created on the first read of Instance and reused after
 * that. There are no platform checks here, so callers such as Plugin choose when to reach it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AdFresca
{
    public class AndroidPlugin {
        
        /// <summary>
        /// Lazily created shared instance. It stays null until Instance is first read.
        /// </summary>
        private static AndroidPlugin _instance;

        /// <summary>
        /// The Java class handle that every call goes through. It is set once in the constructor.
        /// </summary>
        private AndroidJavaClass pluginClass;
        
        public AndroidPlugin() {
            // The class is looked up by its fully qualified Java name. Renaming or moving the Java
            // class on the plugin side breaks every call here.
            pluginClass = new AndroidJavaClass("com.adfresca.unity.AdFrescaPlugin");
        }
        
        /// <summary>
        /// Returns the same AndroidPlugin on every read. The Java class is only looked up when this
        /// getter runs for the first time.
        /// </summary>
        public static AndroidPlugin Instance {
            get {
                if (_instance == null) {
                    _instance = new AndroidPlugin();
                }
                
                return _instance;
            }
        }
        
        public void Init(string apiKey) {
            this.pluginClass.CallStatic("init", apiKey);
        }
        
        public void SetGCMSenderId(string gcmSenderId) {
            this.pluginClass.CallStatic("setGCMSenderId", gcmSenderId);
        }
        
        public void SetGCMPushRegistrationIdentifier(string pushRegistrationId) {
            this.pluginClass.CallStatic("setGCMPushRegistrationIdentifier", pushRegistrationId);
        }
        
        public void StartSession() {
            this.pluginClass.CallStatic("startSession");
        }
        
        /// <summary>
        /// Forwards the event index as a Java int. Plugin.Load() sends 1 when no index is given.
        /// </summary>
        public void Load(int eventIndex) {
            this.pluginClass.CallStatic("load", eventIndex);
        }
        
        public void Show() {
            this.pluginClass.CallStatic("show");
        }

        /// <summary>
        /// Maps onto the Java method isDefaultViewVisible and reads its boolean result.
        /// </summary>
        public bool IsVisible() {
            return this.pluginClass.CallStatic<bool>("isDefaultViewVisible");
        }
        
        public void CloseDefaultView() {
            this.pluginClass.CallStatic("closeDefaultView");
        }
        
        public void CloseDefaultViewWhenVisible() {
            this.pluginClass.CallStatic("closeDefaultViewWhenVisible");
        }
        
        /// <summary>
        /// The Java method name here is setInAppPurchaseCount, not the C# name.
        /// </summary>
        public void SetNumberOfInAppPurchases(int numberOfInAppPurchases) {
            this.pluginClass.CallStatic("setInAppPurchaseCount", numberOfInAppPurchases);
        }
        
        /// <summary>
        /// The argument types pick the Java overload: a string key with a long sends (String,
        /// long), while the bool overload below sends (String, boolean).
        /// </summary>
        public void SetCustomParameter(string key, long value) {
            this.pluginClass.CallStatic("setCustomParameter", key, value);
        }

        public void SetCustomParameter(string key, bool value) {
            this.pluginClass.CallStatic("setCustomParameter", key, value);
        }
        
        public void IncrCustomParameter(string key, long amount) {
            this.pluginClass.CallStatic("incrCustomParameter", key, amount);
        }

        /// <summary>
        /// Same Java method name as the key-based overloads, but the int index selects the (int,
        /// ...) Java signatures instead.
        /// </summary>
        public void SetCustomParameter(int index, long value) {
            this.pluginClass.CallStatic("setCustomParameter", index, value);
        }

        public void SetCustomParameter(int index, bool value) {
            this.pluginClass.CallStatic("setCustomParameter", index, value);
        }
        
        public void SetTimeoutInterval(int timeoutInterval) {
            this.pluginClass.CallStatic("setTimeoutInterval", timeoutInterval);
        }

        public void SetPrintTestDeviceId(bool isPrinting) {
            this.pluginClass.CallStatic("setPrintTestDeviceId", isPrinting);
        }
        
        public string TestDeviceId() {
            return this.pluginClass.CallStatic<string>("getTestDeviceId");
        }
        
        public void PrintTestDeviceIdByLog() {
            this.pluginClass.CallStatic("printTestDeviceIdByLog");
        }
        
        public void PrintReferrerByLog() {
            this.pluginClass.CallStatic("printReferrerByLog");
        }
        
        public void SetReferrer(string referrer) {
            this.pluginClass.CallStatic("setReferrer", referrer);
        }
        
        /// <summary>
        /// The flag is passed through as a Java boolean. Plugin.CheckRewardItems() sends false by
        /// default.
        /// </summary>
        public void CheckRewardItems(bool isSynchronized) {
            this.pluginClass.CallStatic("checkRewardItems", isSynchronized);
        }
        
        /// <summary>
        /// Passes the names of a scene object and a method as plain strings. Nothing here checks
        /// that they exist.
        /// </summary>
        public void SetRewardItemListener(string GameObjectName, string MethodName) {
            this.pluginClass.CallStatic("setRewardItemListener", GameObjectName, MethodName);
        }
        
        public void SetPromotionListener(string GameObjectName, string MethodName) {
            this.pluginClass.CallStatic("setPromotionListener", GameObjectName, MethodName);
        }
        
        /// <summary>
        /// Converts the Java list of reward items into a C# list in the same order. An empty Java
        /// list gives an empty C# list.
        /// </summary>
        public IList<RewardItem> GetAvailableRewardItems() {
            IList<RewardItem> rewardItems = new List<RewardItem>();
            AndroidJavaObject javaRewardItems = this.pluginClass.CallStatic<AndroidJavaObject>("getAvailableRewardItems");
            // The count is read once. Index i then runs from 0 to size - 1 through the Java
            // get(int) method.
            int size = javaRewardItems.Call<int>("size");
            for(int i = 0; i < size; i++) {
                AndroidJavaObject javaRewardItem = javaRewardItems.Call<AndroidJavaObject>("get", i);
                // Each Java element is read through its getters immediately, in the RewardItem
                // constructor.
                RewardItem rewardItem = new RewardItem(javaRewardItem);
                rewardItems.Add(rewardItem);
            }
            return rewardItems;
        }
        
        public void Cancel() {
            this.pluginClass.CallStatic("cancel");
        }
        
        public void LogPurchase(Purchase purchase) {
            // The purchase crosses to Java as one JSON string produced by Purchase.ToString.
            this.pluginClass.CallStatic("logPurchase", purchase.ToString());
        }
        
        public void CancelPromotionPurchase() {
            this.pluginClass.CallStatic("cancelPromotionPurchase");
        }
        
    }
}
