/*
 * Runs the second transcend confirmation. OpenWindow shows the target hero and the material hero,
 * and the confirm button sends the server request. A successful reply starts an animation that
 * shrinks the material hero and moves effect 7014 from the material slot to the target slot, then
 * returns to the lobby. bIsEffect and UIButton.DisableAll block input from the successful reply
 * until the lobby return.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 2차 승급 확인창
/// </summary>
public class PopupUI_Hero2ndTranscend : Singleton_PrefabUI<PopupUI_Hero2ndTranscend>
{
	private HeroInfo TargetHeroInfo;
	private HeroInfo ConsumeHeroInfo;


	private GameObject GmHeroTrancend;				// 승급창
	private GameObject GmTargetHero;				// 승급 대상창
	private GameObject GmConsumeHero;				// 영혼석창
	private GameObject GmTargetHeroInfo;			// 승급 대상  HeroInfo
	private GameObject GmConsumeHeroInfo;			// 영혼석 HeroInfo

	private Transform EffParent;
	/// <summary>
	/// Start and end points of the moving effect, taken from the material and target slot positions
	/// in Init.
	/// </summary>
	private Vector3 vEffFromPos;
	private Vector3 vEffToPos;

	/// <summary>
	/// True while the success animation plays; both the confirm and the cancel handlers return
	/// early while it is set.
	/// </summary>
	private bool bIsEffect;

	public override void Init()
	{
		GmHeroTrancend	 = gameObject.transform.FindChild("Anchor_Center/Popup_TranscendCofirm").gameObject;
		GmTargetHero 	 = GmHeroTrancend.transform.FindChild("Panel/CharGroup/TranscendHero").gameObject;
		GmConsumeHero 	 = GmHeroTrancend.transform.FindChild("Panel/CharGroup/TranscendMaterial").gameObject;
		GmTargetHeroInfo = GmTargetHero.transform.FindChild("HeroInfo").gameObject;
		GmConsumeHeroInfo= GmConsumeHero.transform.FindChild("HeroInfo").gameObject;
		EffParent		 = GmHeroTrancend.transform.FindChild("Panel/CharGroup");
		vEffFromPos		 = GmConsumeHero.transform.localPosition;
		vEffToPos		 = GmTargetHero.transform.localPosition;

		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClick_Transcend2ndCancel();
	}

	public void OpenWindow(HeroInfo InTargetInfo, HeroInfo InConsumeInfo, ResultDelegate InResultDelegate=null)
	{
		base.OpenWindow(InResultDelegate);


		if (null != InTargetInfo)
		{
			// A target hero is shown and stored only if it has transcended at least once.
			// Otherwise TargetHeroInfo keeps the null that CloseWindow left.
			if (InTargetInfo.Transcend >= 1.0f)
			{
				GmTargetHero.GetComponent<FormationButton>().SetHeroInfo(InTargetInfo);
				TargetHeroInfo = InTargetInfo;

				if (null != InConsumeInfo)
				{
					GmConsumeHero.GetComponent<FormationButton>().SetHeroInfo(InConsumeInfo);
					ConsumeHeroInfo = InConsumeInfo;
				}
			}

			bIsEffect = false;
			if(!GmHeroTrancend.activeSelf)
				GmHeroTrancend.SetActive(true);
		}

		// The animation leaves the material info scaled to zero and rotated, so each open restores
		// it.
		GmConsumeHeroInfo.transform.localScale = Vector3.one;
		GmConsumeHeroInfo.transform.localRotation = Quaternion.identity;
	}
	
	public override void CloseWindow(bool bConfirm = true)
	{
		// Both heroes are cleared before the base close, so a reopened popup never reuses the
		// previous pair.
		TargetHeroInfo = null;
		ConsumeHeroInfo = null;

		base.CloseWindow(bConfirm);
	}

	public void OnClick_Transcend2ndReq()
	{
		if (bIsEffect)
			return;


		// 승급에 필요한 조건이 되는가!!!
		if (TargetHeroInfo.Transcend >= 1.0f)
		{
			// Every button stays disabled while the request is out. A success keeps them disabled
			// through the animation, and WaitReturnLobby enables them again.
			UIButton.DisableAll = true;

			var Transcend2nd = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroTranscend2nd)) as WebProtocol_HeroTranscend2nd;
			if (null != Transcend2nd)
			{
				Transcend2nd.heroUID = TargetHeroInfo.UID;
				Transcend2nd.materialHeroUID = ConsumeHeroInfo.UID;
				Transcend2nd.Request(Ack_HeroTranscend2nd, Ack_HeroTranscend2nd);
			}
		}
	}

	public void OnClick_Transcend2ndCancel()
	{
		if (bIsEffect)
			return;

		UIButton.DisableAll = false;
		CloseWindow(false);
	}
	
	private void Ack_HeroTranscend2nd(int iErrorCode)
	{
		if (0 == iErrorCode)
		{
			bIsEffect= true;
			UIButton.DisableAll = true;
			
			StartCoroutine(EffectEnchant());
		}
		else
		{
			bIsEffect = false;
		}
	}



	// 승급
	private IEnumerator EffectEnchant()
	{
		float		AnimRotateValue = 2.0f;

		float		ScaleTime	= 0.5f;
		Vector3		ScaleFrom	= new Vector3(1.0f, 1.0f, 1.0f);
		Vector3		ScaleTo		= new Vector3(Vector3.zero.x, Vector3.zero.y, Vector3.zero.z);

		float fStartTime = Time.time;

		while (true)
		{
			// Over ScaleTime (0.5 s) the material info shrinks linearly from full size to zero,
			// turning by 0.2 each step. A step at 0.25 s gives half scale.
			float fOverTime = Time.time - fStartTime;
			if( fOverTime > ScaleTime )
			{
				GmConsumeHeroInfo.transform.localScale = ScaleTo;
				// Once the hero has shrunk, the moving effect starts, and its callback
				// EffectResult carries the sequence on.
				Singleton<UIEffectManager>.instance.PlayMoveCallBack(7014, EffParent, vEffFromPos, vEffToPos, 0.07f, 2.0f, EffectResult);

				// Sound
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
				break;
			}

			// 딱 한바퀴만 돌고 캐릭터 휙 없어지고  별한번!
			GmConsumeHeroInfo.transform.RotateAround(transform.forward, AnimRotateValue * 0.1f);
			GmConsumeHeroInfo.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, fOverTime / ScaleTime);
			yield return new WaitForSeconds(0.03f);
		}
	}

	IEnumerator WaitReturnLobby()
	{
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_achievement");

		yield return new WaitForSeconds(0.5f);

		bIsEffect = false;
		UIButton.DisableAll = false;

		// Input is unlocked only after the half-second wait; then the lobby controller is told to
		// return to the lobby.
		GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
	}

	/// <summary>
	/// A false result is ignored, so only a completed effect stops the effect, may hide the panel
	/// and leaves for the lobby.
	/// </summary>
	private void EffectResult(bool bResult)
	{
		// 실패했던 성공했던 연출은 끝까지 가니까.
		if (!bResult)
			return;

		Singleton<UIEffectManager>.instance.DisableEffect(7014);

		if (GmHeroTrancend.activeSelf)
		{
			if (null != TargetHeroInfo)
			{
				// The panel is hidden only when the stored target now reports a second transcend.
				if (TargetHeroInfo.Is2ndTranscend)
					GmHeroTrancend.SetActive(false);
			}
		}

		StartCoroutine(WaitReturnLobby());
	}
}
