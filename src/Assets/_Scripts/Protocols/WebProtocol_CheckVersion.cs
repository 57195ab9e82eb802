/*
 * Runs a version check in two steps: Request asks the VersionChecker singleton to refresh, and its
 * callback ResultValid posts packet type 113 with the package name, version and the checker's
 * secret key. The reply goes to Ack_Check, which reports success only when the shared error code
 * is zero.
 */
using System.Collections.Generic;

public class WebProtocol_CheckVersion : WebProtocol
{
	public WebProtocol_CheckVersion()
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

	private void ResultValid(bool bResult)
	{
		// The post is sent whatever bResult holds, because the flag is never read.
		List<WebProtocol.Parameter> mParam = new List<WebProtocol.Parameter>();
		mParam.Add(new WebProtocol.Parameter("packet_type", "113"));
		mParam.Add(new WebProtocol.Parameter("package_name", "com.jaldavex.eternalhero_aos"));
		mParam.Add(new WebProtocol.Parameter("version", "1.0.0"));
		mParam.Add(new WebProtocol.Parameter("secret_key", Singleton<VersionChecker>.instance.secretKey));

		StartCoroutine(httpPost(mParam, new OnResultDelegate(Ack_Check)));
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
		{ return false; }

		Singleton<VersionChecker>.instance.RefreshValid(ResultValid);

		return true;
	}

	private void Ack_Check(bool bError, string result)
	{
		base.Ack(bError, result);
		// A nonzero code returns here without calling Succeed, unlike the other handlers in this
		// folder.
		if (ErrorCode != 0)
		{
			return;
		}
		Succeed(result);
	}
}
