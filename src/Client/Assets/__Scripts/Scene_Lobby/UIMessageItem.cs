/*
 * Displays one received message in a list and forwards a take request for it. SetData must be
 * called first: it stores the message's UID, its list index and its object type, then picks the
 * icon and text by message category. OnClickTake uses the stored type to check inventory room
 * before passing the stored index to the message popup.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIMessageItem : MonoBehaviour
{
    int Index;

    UISprite HeroIcon;
    UISprite GuildIcon;

    UILabel LbMessage;
    UISprite SpItemIcon;

    UILabel LbRemainTime;

    /// <summary>
    /// Set in SetData and exposed read-only through messageUID.
    /// </summary>
    string MessageUID;

    MessageInfo.EObjectType ObjType;
    public string messageUID { get { return MessageUID; } }

///////////////////////////////////////////////////////////////////////////////

    public void InitUI()
    {
        HeroIcon = transform.FindChild("SP_HeroPhoto").GetComponent<UISprite>();
        GuildIcon = transform.FindChild("SP_GuildPhoto").GetComponent<UISprite>();

        LbMessage = transform.FindChild("LB_Message").GetComponent<UILabel>();
        LbRemainTime = transform.FindChild("LB_MessageTime").GetComponent<UILabel>();
        SpItemIcon = transform.FindChild("SP_MessageItem").GetComponent<UISprite>();
    }

    public void SetData(MessageInfo msgInfo, int InIndex)
    {
        MessageUID = msgInfo.UID;
        Index = InIndex;
        // Kept for the capacity check in OnClickTake.
        ObjType = msgInfo.ObjType;

        ////item icon
        ItemRes tempItemRes = ResouceManager.instance.GetResItem(msgInfo.ItemIndex);
        if (tempItemRes != null)
        {
            string tempSpName = string.Empty;

            tempSpName = tempItemRes.ItemIconName;

            SpItemIcon.spriteName = tempSpName;
        }
        else
        {
            SpItemIcon.spriteName = string.Empty;
        }
        ////////////////


        switch ((ResMessage.ECategory)msgInfo.Category)
        {
            case ResMessage.ECategory.FriendHeart:
            case ResMessage.ECategory.FriendMentee:
                GuildIcon.gameObject.SetActive(false);
                HeroIcon.gameObject.SetActive(true);

                int senderindex = 0;

                // For friend messages SenderInfo is parsed as a creature index; text that is not a
                // number clears the portrait.
                if ( Int32.TryParse(msgInfo.SenderInfo, out senderindex) )
                {
                    ResCreature tempCreature = ResouceManager.instance.GetRes(senderindex);

                    if (tempCreature != null)
                    {
                        HeroIcon.spriteName = tempCreature.IconName;
                    }
                }
                else
                {
                    HeroIcon.spriteName = string.Empty;
                }
                
                LbMessage.text = msgInfo.MsgBody;                
                break;
                
            case ResMessage.ECategory.GuildMaster:
                HeroIcon.gameObject.SetActive(false);
                GuildIcon.gameObject.SetActive(true);

                GuildIcon.spriteName = msgInfo.SenderInfo;
                
                LbMessage.text = string.Format("{0} : {1}", Localization.Get("GuildSendMsgBody"), msgInfo.MsgBody);
                break;
                
            default:
                GuildIcon.gameObject.SetActive(false);
                HeroIcon.gameObject.SetActive(true);
                HeroIcon.spriteName = "Icon_system";
                
                LbMessage.text = msgInfo.MsgBody;
                break;
        }
        
        // The remaining-time text is built from the days, hours and minutes components of
        // CoolTime.
        LbRemainTime.text = string.Format(Localization.Get("MessageCoolTime"), msgInfo.CoolTime.Days, msgInfo.CoolTime.Hours, msgInfo.CoolTime.Minutes);
    }

    /// <summary>
    /// Hero and item messages are refused with an error box when taking them would exceed capacity;
    /// other object types go straight to the popup.
    /// </summary>
    public void OnClickTake()
    {
        switch( ObjType )
        {
            case MessageInfo.EObjectType.Hero:
                // The new hero is counted too: with MaxHeroInvenCount 50 and 50 heroes held, 51 >
                // 50 blocks the take.
                if (Singleton<AccountInfo>.instance.heroes.Count + 1 > Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                    Localization.Get("ErrorHeroFull"),
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    TextAlignment.Center);      
                    
                    return;
                }
                break;

            case MessageInfo.EObjectType.Item:

                // Only unequipped equipment counts toward item capacity; entries with isEquip == 1
                // are skipped.
                int EmptyIdx = 0;

                foreach (KeyValuePair<string, EquipmentInfo> ItemPair in Singleton<AccountInfo>.instance.equipments)
                {
                    if (ItemPair.Value.isEquip == 1)
                        continue;
                    
                    EmptyIdx++;
                }

                if (EmptyIdx + 1 > Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                    Localization.Get("ErrorItemFull"),
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    TextAlignment.Center);
                    return;
                }
                break;
        }

        // The popup receives the list index given to SetData, not the UID.
        Singleton_PrefabUI<PopupUI_MessageBox>.instance.OnClickTakeMessageIdx(Index);
    }
}
