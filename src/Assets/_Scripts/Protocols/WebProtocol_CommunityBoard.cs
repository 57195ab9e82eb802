/*
 * Sends one community board request (view, register, delete or recommend) as packet type 2002 and
 * parses the reply. Callers set ReqeustType, BoardType and the request fields, then call Request.
 * Request builds the shared parameters, adds per-type fields through a Request* helper and picks
 * the reply handler: AckView for View, AckLikePost for Recommend and AckDefault otherwise. Each
 * handler runs Ack, which turns known server codes into a FailedReason, and then calls Succeed.
 * Completed later shows a popup for some of those reasons.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebProtocol_CommunityBoard : WebProtocol
{
	public enum ERequestType
	{
		None,
		View,
		Register,
		Delete,
		Recommend
	}

	/// <summary>
	/// These are the reasons the server can reject a board request. Ack sets the value from known
	/// codes, and Completed reads it to pick a popup.
	/// </summary>
	private enum FailedReason
	{
		None,
		WrongPage,
		WrongDeletePost,
		NotExistRecommend,
		WasRecommend,
		WarongGuild
	}

	public WebProtocol_CommunityBoard.ERequestType ReqeustType;
	public byte BoardType;

	/// <summary>
	/// This is the page to view for View. For Delete and Recommend the same field is sent as
	/// post_id.
	/// </summary>
	public int RequestPageNum;
	public string RequestGroupIndex;
	public string PostBody;

	private WebProtocol_CommunityBoard.FailedReason Reason;

	/// <summary>
	/// A successful View reply fills this from max_page_count.
	/// </summary>
	public int MaxPageNum;
	/// <summary>
	/// A successful Recommend reply fills this from updated_recommend_count.
	/// </summary>
	public int LikeCount;
	public WebProtocol_CommunityBoard()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// Only WrongDeletePost, WasRecommend and NotExistRecommend show a popup. WrongPage,
		// WarongGuild and None pass without one.
		switch (this.Reason)
		{
			case WebProtocol_CommunityBoard.FailedReason.WrongDeletePost:
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommHeroNotExistDelete"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
					break;
				}
			case WebProtocol_CommunityBoard.FailedReason.WrongPage:
				{
					break;
				}
			case WebProtocol_CommunityBoard.FailedReason.WasRecommend:
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommHeroWasLike"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
					break;
				}
			case WebProtocol_CommunityBoard.FailedReason.NotExistRecommend:
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommHeroNotExistLike"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
					break;
				}
		}
	}

	/// <summary>
	/// A transport error becomes ErrorCode_CannotConnect and goes through Failed. Server codes 2009
	/// to 2012, 909 and 1054 are expected rejections. Reason records which one arrived, and the
	/// code is replaced by ErrorCode_HandledException so the handlers skip parsing. Any other
	/// nonzero code goes to Failed and is returned raw. For example, 2012 sets Reason to
	/// WasRecommend and returns ErrorCode_HandledException.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		int errorCode;
		if (bError)
		{
			base.ErrorCode = ErrorCode_CannotConnect;
			base.Failed(result);
			errorCode = ErrorCode_CannotConnect;
		}
		else
		{
			base.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
			switch (base.ErrorCode)
			{
				case 0:
				{
					this.Reason = WebProtocol_CommunityBoard.FailedReason.None;
					break;
				}
				case 2009:
				{
					this.Reason = WebProtocol_CommunityBoard.FailedReason.WrongDeletePost;
					break;
				}
				case 2010:
				{
					this.Reason = WebProtocol_CommunityBoard.FailedReason.WrongPage;
					break;
				}
				case 2011:
				{
					this.Reason = WebProtocol_CommunityBoard.FailedReason.NotExistRecommend;
					break;
				}
				case 2012:
				{
					this.Reason = WebProtocol_CommunityBoard.FailedReason.WasRecommend;
					break;
				}
				case 909:
				case 1054:
				{
					this.Reason = WebProtocol_CommunityBoard.FailedReason.WarongGuild;
					break;
				}
				default:
				{
					base.Failed(base.ErrorCode.ToString());
					errorCode = base.ErrorCode;
					return errorCode;
				}
			}
			if (base.ErrorCode != 0)
			{
				base.ErrorCode = ErrorCode_HandledException;
			}
			errorCode = base.ErrorCode;
		}
		return errorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		// board_type and request_type go with every request. request_type is the enum's integer,
		// so Recommend sends 4.
		List<WebProtocol.Parameter> mParams = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("board_type", this.BoardType.ToString()),
			new WebProtocol.Parameter("request_type", ((int)this.ReqeustType).ToString())
		};
		switch (this.ReqeustType)
		{
			case WebProtocol_CommunityBoard.ERequestType.View:
			{
				this.RequestView(mParams);
				break;
			}
			case WebProtocol_CommunityBoard.ERequestType.Register:
			{
				this.RequestRegister(mParams);
				break;
			}
			case WebProtocol_CommunityBoard.ERequestType.Delete:
			{
				this.RequestDelete(mParams);
				break;
			}
			case WebProtocol_CommunityBoard.ERequestType.Recommend:
			{
				this.RequestRecommend(mParams);
				break;
			}
		}
		// packet_type is appended after the per-type fields. A None request adds no fields but
		// still posts, and its reply goes to AckDefault.
		mParams.Add(new WebProtocol.Parameter("packet_type", "2002"));
		switch (this.ReqeustType)
		{
			case WebProtocol_CommunityBoard.ERequestType.View:
			{
				base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckView)));
				break;
			}
			case WebProtocol_CommunityBoard.ERequestType.Recommend:
			{
				base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckLikePost)));
				break;
			}
			default:
			{
				base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckDefault)));
				break;
			}
		}
		return true;
	}

	private void RequestView(List<WebProtocol.Parameter> mParam)
	{
		mParam.Add(new WebProtocol.Parameter("request_page_num", this.RequestPageNum.ToString()));
		mParam.Add(new WebProtocol.Parameter("request_group_index", this.RequestGroupIndex));
	}

	private void RequestRegister(List<WebProtocol.Parameter> mParam)
	{
		mParam.Add(new WebProtocol.Parameter("group_index", this.RequestGroupIndex));
		mParam.Add(new WebProtocol.Parameter("post_body", this.PostBody));
		// PostBody is cleared once it has been copied into the parameters, so each Register needs
		// a fresh body.
		this.PostBody = null;
	}

	private void RequestDelete(List<WebProtocol.Parameter> mParam)
	{
		mParam.Add(new WebProtocol.Parameter("post_id", this.RequestPageNum.ToString()));
	}

	private void RequestRecommend(List<WebProtocol.Parameter> mParam)
	{
		mParam.Add(new WebProtocol.Parameter("post_id", this.RequestPageNum.ToString()));
	}

	private void AckView(bool bError, string result)
	{
		this.Ack(bError, result);
		// Succeed is called on both paths, so callbacks must check ErrorCode before they use
		// parsed data.
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		// Each post_list entry is converted and pushed to the community popup. Apart from
		// MaxPageNum, nothing is stored on this object.
		this.MaxPageNum = this.JsonData_Ack["max_page_count"].AsInt;
		JSONNode item = this.JsonData_Ack["post_list"];
		int i = 0;
		while (i < item.Count)
		{
			JSONNode jSONNode = item[i];
			SPostInfo sPostInfo = new SPostInfo()
			{
				PostID = jSONNode["post_id"].AsInt,
				GroupIndex = jSONNode["group_guild_index"].AsInt,
				UserSeq = jSONNode["user_seq"].Value,
				UserLevel = jSONNode["user_level"].Value,
				UserName = jSONNode["user_nickname"].Value,
				UserGrade = jSONNode["member_grade"].AsInt,
				HeroIndex = jSONNode["hero_index"].AsInt,
				PostMessage = jSONNode["post_message"].Value
			};
			// A missing or unparsable post_date becomes DateTime.MinValue, and the rest of the
			// list still loads.
			if (!DateTime.TryParse(jSONNode["post_date"].Value, out sPostInfo.PostDate))
			{
				sPostInfo.PostDate = DateTime.MinValue;
			}
			// Like count and the best flag are read only for board type 1. On other boards they
			// keep their defaults.
			if (this.BoardType == 1)
			{
				sPostInfo.LikeCount = jSONNode["recommended_count"].AsInt;
				sPostInfo.IsBest = jSONNode["is_best"].AsInt > 0;
			}
			Singleton_PrefabUI<PopupUI_CommunitUI>.instance.AddPostInfo(sPostInfo);
			i++;
		}
		base.Succeed(result);
	}

	private void AckDefault(bool bError, string result)
	{
		this.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		base.Succeed(result);
	}

	private void AckLikePost(bool bError, string result)
	{
		this.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		this.LikeCount = this.JsonData_Ack["updated_recommend_count"].AsInt;
		base.Succeed(result);
	}
}
