/*
 * Loads the account's mentees or mentee applicants in two phases. Request sends packet 150 with
 * mentee_type 0 for applicants or 1 for mentees. The list ack clears that group in AccountInfo,
 * collects each entry's user_seq into UserUIdList and stamps the matching refresh time.
 * RecursiveRequest then sends packet 151 with the next block of at most RequestBlockSize IDs, and
 * each detail ack adds MenteeInfo objects and calls RecursiveRequest again until no IDs remain,
 * then calls Succeed. The ID list and the block cursors are shared across these callbacks and
 * cleared by Reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WebProtocol_LoadMenteeFriends : WebProtocol
{
	/// <summary>
	/// Maximum number of user IDs sent in one detail request, named mentee1 through mentee15.
	/// </summary>
	private const int RequestBlockSize = 15;

	/// <summary>
	/// UIDs collected from the list ack; RecursiveRequest reads them by index from iStart up to
	/// iEnd.
	/// </summary>
	private List<string> UserUIdList = new List<string>();
	/// <summary>
	/// iStart is inclusive and iEnd exclusive for the block most recently sent; iMenteeCnt is the
	/// total number of IDs to fetch.
	/// </summary>
	private int iStart = 0;
	private int iEnd = 0;
	private int iMenteeCnt = 0;

    /// <summary>
    /// Selects which group Request fetches, so it must be set before calling Request.
    /// </summary>
    public MenteeInfo.MenteeType MenteeType;

	public WebProtocol_LoadMenteeFriends() : base() {}
	
    protected override void Reset()
    {
        base.Reset();

        iStart = 0;
        iEnd = 0;
        iMenteeCnt = 0;
		UserUIdList.Clear();
    }
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
			List<Parameter> ListParams = new List<Parameter>();
			
			ListParams.Add(new Parameter("packet_type", "150"));

            // Applicant maps to mentee_type 0 and every other value maps to 1. The ack handler
            // chosen here also fixes which detail callback RecursiveRequest uses afterwards.
            if (MenteeType == MenteeInfo.MenteeType.Applicant)
			{
				ListParams.Add(new Parameter("mentee_type", "0"));
				
				StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckApplicantes)));
			}
			else
			{
				ListParams.Add(new Parameter("mentee_type", "1"));
				
				StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckMentees)));
			}

            return true;
		}
		
		return false;
	}

    protected override void Completed(bool bError, string result)
    {
        bIsRequesting = false;
        base.Completed(bError, result);
    }

	private void AckMentees(bool bError, string result)
    {
		Ack(bError, result);
		
		if (ErrorCode != 0)
        {
            return;
        }

        // The group is cleared before the response is checked. An ack that does not echo
        // mentee_type 1 therefore leaves the mentee group empty and collects no IDs.
        Singleton<AccountInfo>.instance.ClearMentees(MenteeInfo.MenteeType.Mentee);

		UserUIdList.Clear();
		
		var menteeType = JsonData_Ack["mentee_type"];
		
		// Only a response echoing mentee_type 1 fills UserUIdList. int.Parse throws if the node's
		// text is not numeric.
		if(menteeType != null && int.Parse(menteeType) == 1)
		{
			var menteeList = JsonData_Ack["mentee_list"];
			
			iMenteeCnt = menteeList.Count;
			
			for(int i=0; i<menteeList.Count; ++i)
			{
				var menteeJson = menteeList[i];
				
				UserUIdList.Add(menteeJson["user_seq"].Value);
			}
		}

		// The refresh time is stamped even when no IDs were collected. In that case
		// RecursiveRequest returns false and Succeed runs at once.
		Singleton<AccountInfo>.instance.RefreshMenteeTime = DateTime.Now;
		if(RecursiveRequest(MenteeInfo.MenteeType.Mentee) == false)
			Succeed(result);
	}

	private void AckApplicantes(bool bError, string result)
    {
		Ack(bError, result);
		
		if (ErrorCode != 0)
        {
            return;
        }

		var menteeType = JsonData_Ack["mentee_type"];
			
		Singleton<AccountInfo>.instance.ClearMentees(MenteeInfo.MenteeType.Applicant);
		
		UserUIdList.Clear();
		
		// Only a response echoing mentee_type 0 fills the list, which is read from applicant_list
		// rather than mentee_list.
		if(menteeType != null && int.Parse(menteeType) == 0)
		{
			var menteeList = JsonData_Ack["applicant_list"];
			
			iMenteeCnt = menteeList.Count;
			
			for(int i=0; i<menteeList.Count; ++i)
			{
				var menteeJson = menteeList[i];
				
				UserUIdList.Add(menteeJson["user_seq"].Value);
			}
		}

		Singleton<AccountInfo>.instance.RefreshApplicantTime = DateTime.Now;
        if (RecursiveRequest(MenteeInfo.MenteeType.Applicant) == false)
            Succeed(result);
	}
	
	/// <summary>
	/// Advances the block window, sends the next detail request and returns false once every ID has
	/// been sent. Example with 32 IDs: the windows are [0,15), [15,30), then [30,32) after clamping
	/// iEnd. A fourth call sees iStart 32 &gt;= 32 and returns false. It depends on iEnd being 0 at
	/// the start of a run, which Reset provides.
	/// </summary>
	private bool RecursiveRequest(MenteeInfo.MenteeType type)
	{
		iStart = iEnd;
		iEnd = iStart + RequestBlockSize;

		if(iStart >= iMenteeCnt)
			return false;
		
		if(iEnd > iMenteeCnt)
			iEnd = iMenteeCnt;
		
		List<Parameter> ListParams = new List<Parameter>();
		
		ListParams.Add(new Parameter("packet_type", "151"));

		// Parameter names restart at mentee1 for every block, whatever iStart is.
		int cnt = 1;
		for(int i=iStart; i<iEnd; ++i)
		{
			string strUser = "mentee" + cnt;
			++cnt;
			
			ListParams.Add(new Parameter(strUser, UserUIdList[i]));
		}
		
		if(type == MenteeInfo.MenteeType.Applicant)
		{
			ListParams.Add(new Parameter("mentee_type", "0"));
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckApplicantInfo)));
		}
		else
		{
			ListParams.Add(new Parameter("mentee_type", "1"));
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckMenteeInfo)));
		}
		
		return true;
	}
	
	private void AckMenteeInfo(bool bError, string result)
    {
		Ack(bError, result);
		
		if (ErrorCode != 0)
        {
            return;
        }

		var menteeType = JsonData_Ack["mentee_type"];
		
		// Entries are built only when the response echoes mentee_type 1. int.Parse on level or
		// hero_index throws for non-numeric text.
		if(menteeType != null && int.Parse(menteeType) == 1)
		{
			var menteeArr = JsonData_Ack["mentee_info"];
			
			for(int i=0; i<menteeArr.Count; ++i)
			{
				var menteeJson = menteeArr[i];
				
				MenteeInfo menteeInfo = new MenteeInfo();
				if(menteeInfo != null)
				{
					menteeInfo.UID = menteeJson["user_seq"].Value;
					menteeInfo.NickName = menteeJson["nickname"].Value;
					menteeInfo.Level = int.Parse(menteeJson["level"].Value);
					menteeInfo.LastLoginTime = menteeJson["last_login_date"].Value.ToString();
					menteeInfo.HeroResIdx = int.Parse(menteeJson["hero_index"].Value);
					menteeInfo.Type = MenteeInfo.MenteeType.Mentee;

                    // recv_cool_time is stored only for mentees; applicant entries leave
                    // LastHeartGiveTime unset.
                    menteeInfo.LastHeartGiveTime = menteeJson["recv_cool_time"].Value;

					Singleton<AccountInfo>.instance.AddMentee(menteeInfo);
				}
			}
		}
		
		// Each detail ack chains the next block, so blocks go out one after another and Succeed
		// runs once, after the last block.
		if(RecursiveRequest(MenteeInfo.MenteeType.Mentee) == false)
			Succeed(result);
	}

	private void AckApplicantInfo(bool bError, string result)
    {
		Ack(bError, result);
		
		if (ErrorCode != 0)
        {
            return;
        }

		var menteeType = JsonData_Ack["mentee_type"];
		
		if(menteeType != null && int.Parse(menteeType) == 0)
		{
			var menteeArr = JsonData_Ack["mentee_info"];
			
			for(int i=0; i<menteeArr.Count; ++i)
			{
				var menteeJson = menteeArr[i];
				
				MenteeInfo menteeInfo = new MenteeInfo();
				if(menteeInfo != null)
				{
					menteeInfo.UID = menteeJson["user_seq"].Value;
					menteeInfo.NickName = menteeJson["nickname"].Value;
					menteeInfo.Level = int.Parse(menteeJson["level"].Value);
					menteeInfo.LastLoginTime = menteeJson["last_login_date"].Value.ToString();
					menteeInfo.HeroResIdx = int.Parse(menteeJson["hero_index"].Value);
					menteeInfo.Type = MenteeInfo.MenteeType.Applicant;
					
					Singleton<AccountInfo>.instance.AddMentee(menteeInfo);
				}
			}
		}
		
		if(RecursiveRequest(MenteeInfo.MenteeType.Applicant) == false)
			Succeed(result);
	}
}
