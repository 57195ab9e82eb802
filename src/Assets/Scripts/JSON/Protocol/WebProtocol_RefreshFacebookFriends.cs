using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

#if TargetPlatform_Kakao
public class WebProtocol_RefreshFacebookFriends : WebProtocol
{
    //--------------------------------------------------//
    public WebProtocol_RefreshFacebookFriends()
    {

    }

    protected override void Reset()
    {
        base.Reset();

    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public void KakaoResult_FriendsInfo(bool bResult)
    {
        if (bResult == true)
        {
            //패킷을 만든다.
            List<Parameter> parameterList = new List<Parameter>();
            parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.GET_KAKAO_FRIENDS).ToString()));

            List<string> strList = new List<string>();

            foreach (KeyValuePair<string, FBFriend> friend in Singleton<FacebookHandler>.instance.FBAppFriends)
            {
                strList.Add(friend.Key);
            }

            for (int i = 0; i < strList.Count; ++i)
            {
                string StrKey = "friend" + (i + 1);
                parameterList.Add(new Parameter(StrKey, strList[i]));
            }

            strList.Clear();

            StartCoroutine(httpPost(parameterList, AckFriendGetInfo));
        }
        else
        {
            Singleton_PrefabUI<WaitingIndicator>.instance.Close();
        }
    }

    //--------------------------------------------------//
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        Singleton<KakaoHandler>.instance.target = gameObject;
        Singleton<KakaoHandler>.instance.Request_Friends();

        return true;
    }


    void AckFriendGetInfo(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Succeed(result);
    }
}
#endif
