/*
 * Represents one skill row: InitUI stores the parent UI and label, and SetData stores the skill
 * and target hero before writing the text. OpenSkill hands the parent a confirmation callback; on
 * a true result it sends the enchant request. The acknowledgement then reports success or failure
 * back to the parent. InitUI and SetData must run before OpenSkill, which dereferences the skill.
 */
using UnityEngine;

public class UIAntiqueSkillItem : MonoBehaviour
{
	ResSkill skill = null;
	UILabel LbSkillDesc = null;
	string	TargetHeroSeq;

	AntiqueModeUI ParentUI = null;

	public void InitUI( AntiqueModeUI InParentUI )
	{
		ParentUI = InParentUI;

		LbSkillDesc = transform.FindChild("LbSkillDesc").GetComponent<UILabel>();
	}

	public void SetData( ResSkill InSkill, string InTargetHeroSeq )
	{
		skill = InSkill;
		TargetHeroSeq = InTargetHeroSeq;

		// NGUI color tags put the name in yellow and the description in a pale tone on the next
		// line.
		LbSkillDesc.text = string.Format("[FFFF00]{0}\n[FFF8CA]{1}",
			                             skill.Name, skill.Desc );
	}

	public void OpenSkill()
	{
		ParentUI.OnOpenSkillPopup(new ResultDelegate(OnClickOpenSkill), skill.Name);
	}

	void OnClickOpenSkill(bool bResult)
	{
		// A false result from the confirmation popup sends no request.
		if (bResult)
		{
			WebProtocol_AntiqueSkillEnchant ptc =
				(WebProtocol_AntiqueSkillEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueSkillEnchant));
			if (ptc != null)
			{
				ptc.HeroSeq		= TargetHeroSeq;
				ptc.SkillIndex	= skill.Index.ToString();

				// The same handler is passed for both callbacks, so AckEnchantSkill tells the
				// outcomes apart only by the error code.
				ptc.Request(new OnAckDelegate(AckEnchantSkill),
					new OnAckDelegate(AckEnchantSkill));
			}
		}
	}

	void AckEnchantSkill(int iErrorCode)
	{
		// A nonzero error code reports nothing to the parent.
		if (iErrorCode == 0)
		{
			// Looks up the protocol by type again to read bIsSuccess from the completed request.
			WebProtocol_AntiqueSkillEnchant ptc =
				(WebProtocol_AntiqueSkillEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueSkillEnchant));

			if (ptc.bIsSuccess)
				ParentUI.OnSuccessSkillOpen( skill );
			else
				ParentUI.OnFailedSkillOpen( );
		}
	}
}
