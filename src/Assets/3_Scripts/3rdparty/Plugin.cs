/*
 * Gives game code a single entry point to the plugin and delegates everything to
 * AndroidPlugin.Instance. Some methods check Application.platform and do nothing off Android; the
 * rest forward whatever the platform. The class also adds convenience overloads that fill in
 * default arguments: event index 1, an increment of 1, and unsynchronized reward checks. Plugin
 * holds no state of its own beyond its shared instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AdFresca
{
    public class Plugin {
        
        private static Plugin _instance;
        
        public Plugin() {
        }
        
        /// <summary>
        /// Lazily created shared instance. It carries no fields, so every state change lives on the
        /// Java side.
        /// </summary>
        public static Plugin Instance {
            get {
                if (_instance == null) {
                    _instance = new Plugin();
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// Forwards without a platform check, unlike StartSession and the GCM setters.
        /// </summary>
        public void Init(string apiKey) {
            AndroidPlugin.Instance.Init(apiKey);
        }
        
        public void SetGCMSenderId(string gcmSenderId) {
            // Off Android this method is a no-op, so the sender id is silently dropped.
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.SetGCMSenderId(gcmSenderId);                
            }
        }
        
        public void SetGCMPushRegistrationIdentifier(string pushRegistrationId) {
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.SetGCMPushRegistrationIdentifier(pushRegistrationId);                
            }
        }
        
        public void StartSession() {
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.StartSession();                
            }
        }
        
        /// <summary>
        /// Shorthand for Load(1).
        /// </summary>
        public void Load() {
            Load(1);
        }
        
        public void Load(int eventIndex) {
            AndroidPlugin.Instance.Load(eventIndex);
        }
        
        public void Show() {
            AndroidPlugin.Instance.Show();
        }
        
        public bool IsVisible() {
            return AndroidPlugin.Instance.IsVisible();
        }
        
        public void CloseDefaultViewWhenVisible() {
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.CloseDefaultViewWhenVisible();
            }
        }
        
        public void CloseDefaultView() {
            AndroidPlugin.Instance.CloseDefaultView();
        }
        
        public void SetNumberOfInAppPurchases(int numberOfInAppPurchases) {
            AndroidPlugin.Instance.SetNumberOfInAppPurchases(numberOfInAppPurchases);
        }
        
        public void SetCustomParameter(string key, long value) {
            AndroidPlugin.Instance.SetCustomParameter(key, value);
        }
        
        public void SetCustomParameter(string key, bool value) {
            AndroidPlugin.Instance.SetCustomParameter(key, value);
        }
        
        public void IncrCustomParameter(string key, long amount) {
            AndroidPlugin.Instance.IncrCustomParameter(key, amount);
        }
        
        /// <summary>
        /// Shorthand for adding 1. For example, IncrCustomParameter("x") sends ("x", 1L) to the
        /// Java side.
        /// </summary>
        public void IncrCustomParameter(string key) {
            this.IncrCustomParameter(key, 1L);
        }
        
        public void SetCustomParameter(int index, long value) {
            AndroidPlugin.Instance.SetCustomParameter(index, value);
        }

        public void SetCustomParameter(int index, bool value) {
            AndroidPlugin.Instance.SetCustomParameter(index, value);
        }

        public void SetTimeoutInterval(int timeoutInterval) {
            AndroidPlugin.Instance.SetTimeoutInterval(timeoutInterval);
        }
        
        public void SetPrintTestDeviceId(bool isPrinting) {
            AndroidPlugin.Instance.SetPrintTestDeviceId(isPrinting);
        }
        
        /// <summary>
        /// Returns null on any platform other than Android, so callers must handle null.
        /// </summary>
        public string TestDeviceId() {
            if (Application.platform == RuntimePlatform.Android) {
                return AndroidPlugin.Instance.TestDeviceId();
            }
            return null;
        }

        public void PrintTestDeviceIdByLog() {
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.PrintTestDeviceIdByLog();
            }
        }
        
        public void PrintReferrerByLog() {
            if(Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.PrintReferrerByLog();
            }
        }
        
        public void SetReferrer(string referrer) {
            if(Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.SetReferrer(referrer);
            }
        }
        
        /// <summary>
        /// Defaults to isSynchronized = false.
        /// </summary>
        public void CheckRewardItems() {
            this.CheckRewardItems(false);
        }
        
        public void CheckRewardItems(bool isSynchronized) {
            AndroidPlugin.Instance.CheckRewardItems(isSynchronized);
        }
        
        /// <summary>
        /// Forwards without a platform check and returns the list built by AndroidPlugin.
        /// </summary>
        public IList<RewardItem> GetAvailableRewardItems() {
            return AndroidPlugin.Instance.GetAvailableRewardItems();
        }

        /// <summary>
        /// Unlike the other members, this name carries an "Android" prefix. It forwards to
        /// SetRewardItemListener.
        /// </summary>
        public void SetAndroidRewardItemListener(string GameObjectName, string MethodName) {
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.SetRewardItemListener(GameObjectName, MethodName);                
            }
        }
        
        public void SetPromotionListener(string GameObjectName, string MethodName) {
            if (Application.platform == RuntimePlatform.Android) {
                AndroidPlugin.Instance.SetPromotionListener(GameObjectName, MethodName);
            }
        }

        public void Cancel() {
            AndroidPlugin.Instance.Cancel();
        }
        
        public void LogPurchase(Purchase purchase) {
            AndroidPlugin.Instance.LogPurchase(purchase);
        }
        
        public void CancelPromotionPurchase() {
            AndroidPlugin.Instance.CancelPromotionPurchase();
        }
        
    }
}
