/*
 * Loads the mailbox with packet type 70 into MsgList, using a tutorial handler while
 * PopupUI_Tutorial reports a tutorial. The normal handler builds a MessageInfo for every entry: it
 * composes the body from a ResMessage template, computes CoolTime against server time and
 * classifies the message with SetMessageType. The tutorial handler does the same only during the
 * ItemTake step and only for category 12 entries. One shared StringBuilder formats the bodies and
 * is emptied after each use, and Reset clears MsgList.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class WebProtocol_MessageLoad : WebProtocol
{
    /// <summary>
    /// Reused for every formatted body; setting Length to 0 after each use keeps text from carrying
    /// over to the next message.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Returns the list itself, so callers see later clears and additions.
	/// </summary>
	public List<MessageInfo> msgList { get { return MsgList; } }
	
	private List<MessageInfo> MsgList = new List<MessageInfo>();
	
    protected override void Reset()
    {
    	// Cleared on Reset; without it, ack handlers would append to earlier results.
    	MsgList.Clear();
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);	
    }

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
    		List<Parameter> ListParams = new List<Parameter>();

    		ListParams.Add(new Parameter("packet_type", "70"));

            if (PopupUI_Tutorial.IsTutorial() == true)
            {
                StartCoroutine(httpPost(ListParams, new OnResultDelegate(Ack_MessageLoadTutorial)));
            }
            else
            {
                StartCoroutine(httpPost(ListParams, new OnResultDelegate(Ack_MessageLoad)));
            }	    		

    		return true;
        }

		return false;
    }

    private void Ack_MessageLoad(bool bError, string result)
    {
        base.Ack(bError, result);
		
		if (ErrorCode != 0) {
            return;
		}

        Singleton<AccountInfo>.instance.RefreshMessageTime = DateTime.Now;

        var MsgArray = JsonData_Ack["message_list"];

		for(int i=0; i<MsgArray.Count; ++i)
		{
			var MsgJson = MsgArray[i];
		
			MessageInfo msg;
			msg = new MessageInfo();
			msg.UID = MsgJson["id"].Value;

			

            msg.ItemIndex = MsgJson["item_index"].AsInt;
			
			msg.Category = MsgJson["category"].AsInt;
			
			//시스템 메시지일 경우
			if(msg.Category == 22)
			{
				//출력 메시지와 파라미터를 조합하여 메시지 구성
				ResMessage ResMsg = ResouceManager.instance.GetResMessage(msg.Category, MsgJson["message_type"].AsInt);
				// With no template, MsgBody is left unset.
				if(ResMsg != null)
				{
					// message_body holds a 1-based stage number split into chapter and difficulty,
					// three difficulties per chapter. For example, body 5 gives stage 4, chapter
					// 2, difficulty 2; body 1 gives chapter 1, difficulty 1.
					int stage = MsgJson["message_body"].AsInt;
					stage--;
					
					int chapter = (stage / 3) + 1;
					int difficulty = (stage % 3) + 1;

					// For this category the sender field is read as a number and used as the third
					// format argument.
					int rate = MsgJson["sender"].AsInt;
										
					// ResMsg.Body is a composite format string receiving chapter, difficulty and
					// rate as {0}, {1} and {2}. A placeholder above {2} throws FormatException.
					sb.AppendFormat(
						ResMsg.Body,
						chapter,
						difficulty,
						rate
					);

					msg.MsgBody = sb.ToString();
					sb.Length = 0;
				}
			}
			else
			{
			
				msg.SenderInfo = MsgJson["sender"].Value;
				
				ResMessage ResMsg = ResouceManager.instance.GetResMessage(msg.Category, MsgJson["message_type"].AsInt);

				if(ResMsg != null)
				{
					// Only User-icon templates take message_body as {0}; other templates are used
					// verbatim.
					if(ResMsg.IconName == ResMessage.EIconName.User)
					{
						sb.AppendFormat(
								ResMsg.Body,
								MsgJson["message_body"].Value);
								
						msg.MsgBody = sb.ToString();
						sb.Length = 0;
					}
					else				
					{
						msg.MsgBody = ResMsg.Body;
					}
				}
			}

			System.DateTime date_time;
            // CoolTime is recv_time minus the account's serverTime, so a time before server time
            // gives a negative span. A time that fails to parse gives zero.
            if (DateTime.TryParse(MsgJson["recv_time"].Value, out date_time))
			{
				msg.CoolTime = date_time.Subtract(Singleton<AccountInfo>.instance.serverTime);
			}
			else
			{
				msg.CoolTime = TimeSpan.Zero;
			}
			
			SetMessageType(ref msg);
			
			MsgList.Add(msg);
		}
		
        Succeed(result);	    	
    }

    private void Ack_MessageLoadTutorial(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
        {
            return;
        }

        // Outside the ItemTake step nothing is added, but Succeed still runs and MsgList stays as
        // it was.
        if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemTake)
        {
            var MsgArray = JsonData_Ack["message_list"];

            for (int i = 0; i < MsgArray.Count; ++i)
            {
                var MsgJson = MsgArray[i];

                var categoryMail = MsgJson["category"].AsInt;

                // During the tutorial only category 12 entries are kept; every other category is
                // skipped.
                if (categoryMail != 12)
                {
                    continue;
                }

                MessageInfo msg;
                msg = new MessageInfo();
                msg.UID = MsgJson["id"].Value;
                msg.Category = MsgJson["category"].AsInt;
                msg.SenderInfo = MsgJson["sender"].Value;
                msg.ItemIndex = MsgJson["item_index"].AsInt;

                ResMessage ResMsg = ResouceManager.instance.GetResMessage(msg.Category, MsgJson["message_type"].AsInt);

                if (ResMsg != null)
                {
                    if (ResMsg.IconName == ResMessage.EIconName.User)
                    {
                        sb.AppendFormat(
                                ResMsg.Body,
                                MsgJson["message_body"].Value);

                        msg.MsgBody = sb.ToString();
                        sb.Length = 0;
                    }
                    else
                    {
                        msg.MsgBody = ResMsg.Body;
                    }
                }

                System.DateTime date_time;
                if (DateTime.TryParse(MsgJson["recv_time"].Value, out date_time))
                {
                    msg.CoolTime = date_time.Subtract(Singleton<AccountInfo>.instance.serverTime);
                }
                else
                {
                    msg.CoolTime = TimeSpan.Zero;
                }

                SetMessageType(ref msg);

                MsgList.Add(msg);
            }
        }

        Succeed(result);
    }
    
    /// <summary>
    /// Sets ObjType from the item's type. When no ItemRes exists for ItemIndex, ObjType is left
    /// unchanged.
    /// </summary>
    private void SetMessageType(ref MessageInfo msg)
    {
    	//Gold 관련 메시지일 경우 우편함에 사용하지 않도록 변경
		ItemRes resItem = ResouceManager.instance.GetResItem(msg.ItemIndex);
		if(resItem != null)
		{
			 switch(resItem.ItemType)
			 {
				case ItemRes.EItemType.Crystal:
				case ItemRes.EItemType.Magicpowder:
				case ItemRes.EItemType.MessageboxAncientrelic:
				case ItemRes.EItemType.Gold:
				case ItemRes.EItemType.Guildheart:
				case ItemRes.EItemType.Key:
				case ItemRes.EItemType.Stamina:
					msg.ObjType = MessageInfo.EObjectType.None;
					break;
				case ItemRes.EItemType.Heart:
					msg.ObjType = MessageInfo.EObjectType.Heart;
					break;
                case ItemRes.EItemType.DefStone:
                case ItemRes.EItemType.MeleeStone:
                case ItemRes.EItemType.RangedStone:
                case ItemRes.EItemType.HealStone:
                    msg.ObjType = MessageInfo.EObjectType.None;
                    break;
				// Item types without a case fall back to the message category: 2 gives Item, 3
				// gives Hero, and any other gives UnknownObj.
				default:
					if(msg.Category == 2)
					{
						msg.ObjType = MessageInfo.EObjectType.Item;
					}
					else if(msg.Category == 3)
					{
						msg.ObjType = MessageInfo.EObjectType.Hero;
					}
					else
					{
						msg.ObjType = MessageInfo.EObjectType.UnknownObj;
					}
					break;
			 }
		}
    }
}
