using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

// 요청 결과 통보 (iErrorCode : 0 이면 성공)
public delegate void OnAckDelegate(int iErrorCode);

/// <summary>
/// 웹 서버와 주고받는 프로토콜의 기본.
/// WebClientController 의 게임오브젝트에 프로토콜마다 하나씩 붙는다.
/// </summary>
public class WebProtocol : MonoBehaviour
{
	public class Parameter
	{
		public string name;
		public string value;

		public Parameter(string InName, string InValue)
		{
			name = InName;
			value = InValue;
		}
	}

	// 패킷 타입 (packet_type)
	public enum eWeb_PACKET
	{
		SESSION_CHECK			= 1,
		BUY_SHOP_PRODUCT		= 77,
		CHECK_HACKING			= 82,
		GUILD_REC_GET_LIST		= 84,
		GET_KAKAO_FRIENDS		= 87,
		HERO_CHANGE_SHARE		= 88,
		SNS_REQUEST_REVIEW_GIFT	= 89,
	}

	// 에러 코드 : 서버가 보내는 값
	public const int ERROR_OK					= 0;
	public const int ErrorCode_hack_user		= 762;
	public const int ErrorCode_NotFriend		= 869;
	public const int ErrorCode_No_Stamina		= 871;
	public const int ErrorCode_FriendBusy		= 875;
	public const int ErrorCode_NoFriendInfo		= 876;
	public const int ErrorCode_NotSupport		= 877;
	public const int ErrorCode_No_Friend		= 1033;
	public const int ErrorCode_Key_Is_Empty		= 1034;

	// 에러 코드 : 클라이언트에서 정하는 값
	public const int ErrorCode_CannotConnect		= -1000;	// 서버에 접속할 수 없음
	public const int ErrorCode_HandledException		= -1001;	// 프로토콜이 처리한 에러
	public const int ErrorCode_InvalidException		= -1002;	// 보낼 수 없거나 읽을 수 없는 패킷

	// 서버 주소 (버전 파일과 서버 목록이 정한다)
	public static string url2 = string.Empty;
	public static int ServerIndex = 0;
	public static int DBIndex = 0;
	public static string ServerName = string.Empty;

	public bool bIsRequesting = false;
	protected bool bIsRetry = false;
	protected float fWaitingIndicatorDelayTime = 0.5f;

	protected int ErrorCode = ERROR_OK;
	protected JSONNode JsonData_Ack;

	OnAckDelegate OnSucceed;
	OnAckDelegate OnFailed;
	bool bFailed = false;
	string FailedResult;

	public virtual int errorCode { get { return ErrorCode; } }

	protected virtual void Reset()
	{
		ErrorCode = ERROR_OK;
		JsonData_Ack = null;
		bFailed = false;
		FailedResult = null;
	}

	public virtual bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// 응답을 기다리는 중에는 다시 보내지 않는다.
		if (bIsRequesting)
			return false;

		Reset();

		OnSucceed = InOnSucceed;
		OnFailed = InOnFailed;
		bIsRequesting = true;
		enabled = true;

		Singleton_PrefabUI<WaitingIndicator>.instance.Open(fWaitingIndicatorDelayTime);
		return true;
	}

	protected virtual void Completed(bool bError, string result)
	{
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();
		enabled = false;
		bIsRequesting = false;

		if (bError)
		{
			if (OnFailed != null)
				OnFailed(ErrorCode);
		}
		else
		{
			if (OnSucceed != null)
				OnSucceed(ErrorCode);
		}
	}

	protected void Succeed(string result)
	{
		// 이미 실패로 끝났거나 재시도를 묻는 중이다.
		if (!bIsRequesting || bFailed)
			return;

		Completed(false, result);
	}

	protected void Failed(string result)
	{
		if (!bIsRequesting || bFailed)
			return;

		bFailed = true;
		FailedResult = result;
		if (ErrorCode == ERROR_OK)
			ErrorCode = ErrorCode_InvalidException;

		if (ErrorCode == ErrorCode_CannotConnect)
		{
			// 접속 실패 : 다시 보낼지 묻는다.
			Singleton_PrefabUI<WaitingIndicator>.instance.Close();
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("Patch_CantConnectServer"), MessageBoxCallback_Retry);
			return;
		}

		if (ErrorCode != ErrorCode_HandledException)
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("SystemError"), ErrorCode), null);

		Completed(true, result);
	}

	void MessageBoxCallback_Retry(bool bResult)
	{
		if (!bResult)
		{
			Completed(true, FailedResult);
			return;
		}

		bIsRequesting = false;
		bIsRetry = true;
		Request(OnSucceed, OnFailed);
		bIsRetry = false;
	}

	protected virtual int Ack(bool bError, string result)
	{
		if (bError)
		{
			if (ErrorCode != ErrorCode_InvalidException)
				ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		if (ErrorCode != ERROR_OK)
			Failed(ErrorCode.ToString());

		return ErrorCode;
	}

	/// <summary>
	/// 서버의 응답 {"result":코드, ...} 을 읽는다.
	/// bKeepOnError : 에러 코드가 와도 응답의 내용을 JsonData 에 남긴다 (에러와 함께 오는 목록을 읽는 프로토콜).
	/// </summary>
	public static int GetResultToJsonData(string result, out JSONNode JsonData, bool bKeepOnError = false)
	{
		JSONNode node = null;
		try
		{
			if (!string.IsNullOrEmpty(result))
				node = JSON.Parse(result);
		}
		catch (System.Exception)
		{
			node = null;
		}

		if (node == null || string.IsNullOrEmpty(node["result"].Value))
		{
			JsonData = JSON.Parse("{}");
			return ErrorCode_InvalidException;
		}

		int code = node["result"].AsInt;
		if (code != ERROR_OK && !bKeepOnError)
			JsonData = JSON.Parse("{}");
		else
			JsonData = node;

		return code;
	}

	/// <summary>
	/// 서버에 닿지 못한 요청의 에러 코드 : HTTP 상태가 왔으면 그 값, 아니면 접속 실패.
	/// </summary>
	protected int GetLocalErrorCode(string result)
	{
		if (ErrorCode == ErrorCode_InvalidException)
			return ErrorCode_InvalidException;

		int status = 0;
		if (!string.IsNullOrEmpty(result) && result.Length >= 3 && int.TryParse(result.Substring(0, 3), out status) && status >= 100)
			return status;

		return ErrorCode_CannotConnect;
	}

	/// <summary>
	/// 파라미터를 서버에 보내고 (bError, 응답) 을 돌려준다.
	/// </summary>
	protected IEnumerator httpPost(List<Parameter> Params, OnResultDelegate InOnResult)
	{
		if (string.IsNullOrEmpty(url2))
		{
			ErrorCode = ErrorCode_InvalidException;
			InOnResult(true, "no server url");
			yield break;
		}

		WWWForm form = new WWWForm();
		for (int i = 0; i < Params.Count; ++i)
			form.AddField(Params[i].name, Params[i].value == null ? string.Empty : Params[i].value);

		form.AddField("server_index", ServerIndex.ToString());
		form.AddField("db_index", DBIndex.ToString());

		WWW www = new WWW(url2, form);
		yield return www;

		bool bError = !string.IsNullOrEmpty(www.error);
		string text = bError ? www.error : www.text;
		www.Dispose();

		InOnResult(bError, text);
	}

	/// <summary>
	/// 예외 덤프를 서버에 보낸다. 응답은 읽지 않는다.
	/// </summary>
	protected IEnumerator httpPostDump(string DumpText)
	{
		List<Parameter> Params = new List<Parameter>();
		Params.Add(new Parameter("dump", DumpText));

		return httpPost(Params, delegate(bool bError, string result)
		{
			// 주소가 없으면 httpPost 가 ErrorCode_InvalidException 을 남긴다.
			if (bError && ErrorCode != ErrorCode_InvalidException)
				ErrorCode = ErrorCode_CannotConnect;
			Completed(bError, DumpText);
		});
	}
}
