using UnityEngine;

using SimpleJSON;
using LitJson;

public class WebProtocol_InfiniteTowerEnter : WebProtocol
{
	private string MapIndex;
	/// <summary>
	/// Plain wrapper over MapIndex, which Request sends as map_index.
	/// </summary>
	public string mapIndex
    { 
        set { MapIndex = value; }
		get { return MapIndex; }
    }


	protected override void Reset()
    {
        // 상위 클래스 Reset은 무조건 부른다
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        // 상위 클래스의 Complete 함수는 무조건 부른다.
        base.Completed(bError, result);
    }

    // 무한의 탑 입장
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if(!base.Request(InOnSucceed, InOnFailed)) return false;

        // HTTP 요청 파라미터 구성
        System.Collections.Generic.List<Parameter> postData = new System.Collections.Generic.List<Parameter>();
        postData.Add(new Parameter("map_index", MapIndex));
        postData.Add(new Parameter("packet_type", "80"));

        StartCoroutine(httpPost(postData, new OnResultDelegate(AckInfiniteTowerEnter)));

        return true;
    }

    private void AckInfiniteTowerEnter(bool bError, string result)
    {
        // 상위 클래스 Ack 함수는 무조건 부른다
        Ack(bError, result);

        // 성공했을 경우만 처리
        if (ErrorCode != ERROR_OK) return;

        // battleFriends is cleared only after a successful response and keeps its contents on
        // error.
        AccountInfo.instance.battleFriends.Clear();

        string serverTime = JsonData_Ack["time"].Value;
        AccountInfo.instance.SetServerTime(serverTime);

        // The speed check starts from the same server time just passed to SetServerTime.
        HackChecker.HackChecker_Start_Speed(serverTime);

        // Account.Key is replaced by game_key from this response.
        AccountInfo.instance.Account.Key = (string)JsonData_Ack["game_key"];

        // Ack후처리를 상위 클래스에서 처리해주므로, Succeed 함수 호출
        Succeed(result);
    }
   
}
