/*
 * Reports tutorial progress with packet type 43. Once the server accepts, it advances the local
 * tutorial step and grants any hero or equipment rewards. Request and Ack_ReqTutorial apply the
 * same step rules, so the stored step matches the one sent. A nonzero SubStep sends a sub-step
 * update and reads no rewards. Completed sets SubStep back to 0 after each request, so the next
 * call takes the main path unless set again.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Nettention.Proud;

public class WebProtocol_TutorialUpdate : WebProtocol
{
	public int SubStep = 0;
	public bool bStartDivide = false;
	/// <summary>
	/// UIDs of the heroes and items granted by replies; Reset empties the list.
	/// </summary>
	public List<string> GetRewardUID = new List<string>();

    public 	WebProtocol_TutorialUpdate()
    {

    }

    protected override void Reset()
    {
        base.Reset();

		GetRewardUID.Clear();
	}

	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );

		SubStep = 0;
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
    {
        if( !base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<Parameter> Parameters = new List<Parameter>();
		int currentStep = (int)AccountInfo.instance.Account.tutorialStep;

		if( SubStep > 0 )
		{
			// Sub-step 1 at step 17, or sub-step 2 at step 20, also moves the main step on. For
			// example, sub-step 2 at step 20 sends step 21 with step2 set to 2.
			if ( ( SubStep == 1 && currentStep == 17 ) || ( SubStep == 2 && currentStep == 20 ) )
			{
				//1- animation done 2l- 전투 2번 종료
				currentStep++;
			}

			Parameters.Add( new Parameter( "step2", SubStep.ToString() ) );
			Parameters.Add( new Parameter( "step", currentStep.ToString() ) );

			Parameters.Add( new Parameter( "packet_type", "43" ) );
			StartCoroutine( httpPost( Parameters, new OnResultDelegate( Ack_ReqTutorial ) ) );
		}
		else
		{
			// The main step advances by one except at MAX, where the same step is sent again.
			if( AccountInfo.instance.Account.tutorialStep != PopupUI_Tutorial.eTutorialStep.MAX )
            {
                currentStep++;
            }
            // Step 9 is the value after advancing, which means the request was sent from step 8.
            if(currentStep == 9)
            {
                PartyTrackHandler.SetEvent_PartyTrack(40185);
                AdFrescaHandler.bSavedCompleteTutorial = true;
            }

            Parameters.Add( new Parameter( "step2", AccountInfo.instance.Account.TutorialStep2.ToString() ) );
            Parameters.Add( new Parameter( "step", currentStep.ToString() ) );

			Parameters.Add( new Parameter( "packet_type", "43" ) );
			StartCoroutine( httpPost( Parameters, new OnResultDelegate( Ack_ReqTutorial ) ) );
		}

        return true;
    }

    void Ack_ReqTutorial( bool bError, string result )
	{
		Ack( bError, result );

		// On a non-OK code, neither the step nor the rewards change, and Succeed is not called.
		if( ErrorCode != ERROR_OK )
			return;

		int currentStep = (int)AccountInfo.instance.Account.tutorialStep;

		if( SubStep > 0 )
		{
			if ( ( SubStep == 1 && currentStep == 17 ) || ( SubStep == 2 && currentStep == 20 ) )
			{
				//1- animation done 2l- 전투 2번 종료
				currentStep++;
				// Mirrors the increment in Request so the stored step matches what was sent.
				AccountInfo.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)currentStep;
			}

			// The sub-step is stored even when the main step does not move.
			AccountInfo.instance.Account.TutorialStep2 = SubStep;

			Succeed( result );
			return;
		}

		if( AccountInfo.instance.Account.tutorialStep != PopupUI_Tutorial.eTutorialStep.MAX )
		{
			currentStep++;
		}
		AccountInfo.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)currentStep;

        JSONNode packetRewardInfo = JsonData_Ack["reward_info"];
        for ( int i = 0; i < packetRewardInfo.Count; ++i )
        {
            JSONNode info = packetRewardInfo[i];

            // Only hero, weapon, armor and accessory types are taken; any other type is skipped.
            ItemRes.EItemType ItemType = (ItemRes.EItemType)info["type"].AsInt;
            switch ( ItemType )
            {
                case ItemRes.EItemType.Hero:
                TakeHero( info );
                break;
                case ItemRes.EItemType.Weapon:
                case ItemRes.EItemType.Armor:
                case ItemRes.EItemType.Acces:
                TakeItem( info );
                break;
            }
        }
        Succeed(result);
	}

	void TakeHero( JSONNode temp )
	{
		HeroInfo hero = new HeroInfo();
		hero.UID = temp["hero_seq"].Value;
		// These fields use int.Parse and float.Parse, so a missing or non-numeric value throws.
		hero.ResID = int.Parse( temp["hero_index"].Value );
		hero.Type = temp["hero_type"].Value;
		hero.Transcend = temp["transcend"].AsFloat;
		hero.Level = float.Parse( temp["level"].Value );
		hero.Grade = float.Parse( temp["grade"].Value );
		hero.Enchant = float.Parse( temp["enchant"].Value );
		hero.MakeTime = temp["make_time"].Value;

		hero.bIsNew = true;

		GetRewardUID.Add( hero.UID );

		AccountInfo.instance.AddHero( hero );
		AccountInfo.instance.AddHeroBookItem( hero.ResID, false );
	}

	void TakeItem( JSONNode temp )
	{
		EquipmentInfo equipment = new EquipmentInfo();
		equipment.UID = temp["item_seq"].Value;
		equipment.ResID = int.Parse( temp["item_index"].Value );
		equipment.Grade = float.Parse( temp["grade"].Value );
		equipment.Enchant = float.Parse( temp["enchant"].Value );
		// New equipment starts with no enchant points, unequipped and flagged as new.
		equipment.Enchant_Point = 0.0f;
		equipment.EquipSlot = temp["slot"].Value;
		equipment.Stat1_Type = temp["stat1_type"].Value;
		equipment.Stat1_Value = float.Parse( temp["stat1_value"].Value );
		equipment.Stat2_Type = temp["stat2_type"].Value;
		equipment.Stat2_Value = float.Parse( temp["stat2_value"].Value );
        
		equipment.isEquip = 0;
		equipment.bIsNew = true;

		GetRewardUID.Add( equipment.UID );

		AccountInfo.instance.AddEquipment( equipment );
    }
}
