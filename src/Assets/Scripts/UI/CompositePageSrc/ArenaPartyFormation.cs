/*
 * Shows the arena party's hero slots next to a list of formations, placing each slot on a grid set
 * by the chosen formation. InitUI must run first: it finds the slot root and formation table and
 * initialises each slot button. OnEnable then loads the party-4 heroes into the slots, initialises
 * the formation items once, and reselects the formation saved on the account. Starting the arena
 * sends a request and, on success, loads the Loading scene for the battle map.
 */
using UnityEngine;


public class ArenaPartyFormation : MonoBehaviour
{
	/// <summary>
	/// Grid step in local units; y is negative, so higher row indices sit lower.
	/// </summary>
	const float xPer = 60f;
	const float yPer = -60f;
	
	public bool bInitUI;
	public bool bInitFormation;
	
	private GameObject					ParentUI;
	
	private ArenaFormationTable.EFormationType	SelFormType;
	
	private GameObject					PartyFormRoot;
	private GameObject					FormationTables;
	
	private Vector2						BasePos = new Vector2(-60f, 121f);
	
	public void InitUI(GameObject InParentUI)
	{
		ParentUI = InParentUI;
		FormationTables = transform.FindChild("PnList/Table").gameObject;
		PartyFormRoot = transform.FindChild("PartyView/PartyForm").gameObject;
		for (int i=0; i<PartyFormRoot.transform.childCount; ++i)
		{
			PartyFormRoot.transform.GetChild(i).GetComponent<UIArenaPartyButton>().InitUI(gameObject, i);
		}

		bInitUI = true;
	}
	
	public void OnEnable()
	{
		if (!bInitUI)
			return;
		
		for (int i=0; i<PartyFormRoot.transform.childCount; ++i)
		{
			// Slot i shows the party-4 hero at position i.
			HeroInfo info =	Singleton<AccountInfo>.instance.GetHero(4, i);
			PartyFormRoot.transform.GetChild(i).SendMessage("SetHeroData", info);
		}

		
		
		if (!bInitFormation)
			InitFormationItems();

		SelectFormation((int)Singleton<AccountInfo>.instance.Account.ArenaPartyFormation);
	}
	
	public void InitFormationItems()
	{
		for (int i=0; i<FormationTables.transform.childCount; ++i)
		{
			FormationTables.transform.GetChild(i).SendMessage("InitUI", gameObject);
			FormationTables.transform.GetChild(i).SendMessage("SetData", i);
		}
		
		bInitFormation = true;
	}
	
	public void SelectFormation(int Index)
	{
		// The saved value is what OnEnable reselects next time.
		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = Mathf.Min(Index, 5);
		SelFormType = (ArenaFormationTable.EFormationType)Index;
		
		for (int i=0; i<FormationTables.transform.childCount; ++i)
		{
			FormationTables.transform.GetChild(i).SendMessage("SetSelect", (Index == i));
		}
		
		UpdateFormation();
	}
	
	private void UpdateFormation()
	{
		for (int i=0; i<PartyFormRoot.transform.childCount; ++i)
		{
			Vector2 Mat = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(i, SelFormType);
			// Slot position is BasePos plus the grid cell times the step; for example, cell (1,2)
			// gives (-60+60, 121-120) = (0,1).
			PartyFormRoot.transform.GetChild(i).transform.localPosition = new Vector3(BasePos.x + (xPer*Mat.x), BasePos.y + (yPer*Mat.y), 0);
		}
	}
	
	/// <summary>
	/// Hides this panel and asks the parent to open the hero deck list.
	/// </summary>
	public void ChangeHero()
	{
		gameObject.SetActive(false);
		ParentUI.SendMessage("OpenHeroDeckPanel");
	}
	
	public void EnterArenaMap()
	{
		WebProtocol_ArenaStart 	protocol = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
		if( protocol != null )
		{
			protocol.bIsFriendBattle 	= false;
			protocol.mapIndex			= "1002";
			protocol.Request(AckHeroArenaStart, AckHeroArenaStart);
		}
	}
	
	private void AckHeroArenaStart( int iErrorCode )
	{	
		// Proceeds only on error code 0. Map info is set on both controllers before the Loading
		// scene starts, and a missing map resource stops without a message.
		if( iErrorCode == 0 )
		{		
		   	ResMap 	res = ResouceManager.instance.GetResMap(1002);
			if( res == null)
				return;
			
			SceneController.SetMapInfo(res, SceneController.EBattleMode.Arena7);		
			LoadingController.SetLoadSceneInfo( res );
		   Application.LoadLevel("Loading");
		}
	}
	
	public void	OnClose()
	{
		gameObject.SetActive(false);
	}
	
}
