/*
 * Copies one reward item from its Java object into plain public fields. The data is read through
 * the Java getters when the object is constructed, not later.
 */
using UnityEngine;

namespace AdFresca
{
    public class RewardItem {
        
        public RewardItem() {
        }
        
        public RewardItem(AndroidJavaObject androidRewardItem) {
            // A null Java object leaves name, uniqueValue and securityToken null and quantity 0.
            if (androidRewardItem == null) {
                return;
            }
            this.name = androidRewardItem.Call<string>("getName");
            this.quantity = androidRewardItem.Call<int>("getQuantity");
            this.uniqueValue = androidRewardItem.Call<string>("getUniqueValue");
            this.securityToken = androidRewardItem.Call<string>("getSecurityToken");
        }
        
        public string name;
        
        public int quantity;
        
        public string uniqueValue;
        
        public string securityToken;
        
    }
}
