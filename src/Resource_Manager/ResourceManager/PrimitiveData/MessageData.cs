/*
 * Loads message rows from the "MessageData" asset, fills their body text from LanguagePack by row
 * position and caches them under a key packed from category and type.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitMessageData()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("MessageData");

        MessageData = (GameObject)AssetObject;

        MessageDataStorage MessageStorage = MessageData.GetComponent<MessageDataStorage>();

        for (int i = 0; i < MessageStorage.MsgData.Length; ++i)
        {
            MessageStorage.MsgData[i].Body = LanguagePack.ResMessage_Body[i];

            // The key is Category * 1000 + Type, so category 3, type 15 gives 3015; Type must stay
            // below 1000 to keep keys from colliding.
            DicMessage.Add((MessageStorage.MsgData[i].Category * 1000 + MessageStorage.MsgData[i].Type), MessageStorage.MsgData[i]);
        }
    }

    public ResMessage GetResMessage(int Category, int Type)
    {
        int iKey = Category * 1000 + Type;
        if (DicMessage.ContainsKey(iKey) == false)
        {
            return null;
        }

        return DicMessage[iKey];
    }

   
}
