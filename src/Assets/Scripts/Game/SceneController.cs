/*
 * Builds a battle scene from a mode and map that a caller stores in static fields through
 * SetMapInfo before the scene loads. Awake chooses a UI root, a battle message UI root and a game
 * controller prefab by Mode, then instantiates all three at the origin. Start moves audio
 * listening onto a new child of the main camera, points every UIButtonMessage under the UI root at
 * the controller, and starts battle music when map info is set. The statics stay set across scene
 * loads, so a later battle scene with no new SetMapInfo call reuses the last mode and map.
 */
using System;
using UnityEngine;

public class SceneController : MonoBehaviour
{
	/// <summary>
	/// Chooses the prefab set in Awake; some values share one set, and values without their own
	/// case, such as Normal and Dungeon, get the default controller.
	/// </summary>
	public enum EBattleMode
	{
        Normal,                     //< 일반 배틀
        HeroVS,                     //< 영웅 VS
        TowerDefence,               //< 타워 디펜스
        WeeklyDungeon,              //< 레벨별 개별
        GuildTowerDefence,          //< 길드 디펜스
		Antique,					//< 유적 배틀
        InfiniteTower,              //< 무한의 탑
        Tutorial_BasicBattle,       //< 튜토리얼 배틀(3턴)
        FriendVS,                   //< 친구대전
        Friend7vs7,					//< 7인용 친구 대전
        Arena7,						//< 7인용 아레나
        Dungeon,                    //< 던전
	};

	/// <summary>
	/// Static and public so it can be set before this component exists; if it is never set it is
	/// Normal, the enum's first value, which Awake handles in its default branch.
	/// </summary>
	static public EBattleMode Mode;

	/// <summary>
	/// Both are filled in Awake and read in Start, which runs after it, so Start depends on every
	/// Awake branch assigning battleUI.
	/// </summary>
	private GameObject gameController;
	private GameObject battleUI;

    /// <summary>
    /// When this is null, Start starts no music.
    /// </summary>
    static ResMap MapInfo;

	/// <summary>
	/// Must run before the battle scene's Awake for the mode to take effect; it overwrites both
	/// statics together.
	/// </summary>
	static public void SetMapInfo(ResMap rm, EBattleMode InMode)
	{
		MapInfo = rm;
		Mode = InMode;
	}

	static public ResMap GetMapInfo()
	{
		return MapInfo;
	}

	/// <summary>
	/// Each branch instantiates its prefabs in the same order: UI root, message UI root, then
	/// controller.
	/// </summary>
	void Awake()
	{
		switch( Mode )
		{
		case EBattleMode.GuildTowerDefence:
            battleUI = GameObject.Instantiate( Resources.Load( "Prefabs/UI/Battle UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			GameObject meMessage = GameObject.Instantiate( Resources.Load( "Prefabs/UI/BattleMessage UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			gameController = GameObject.Instantiate( Resources.Load( "Prefabs/GameController_GuildTowerDefence" ), Vector3.zero, Quaternion.identity ) as GameObject;
			break;

		case EBattleMode.TowerDefence:
			battleUI = GameObject.Instantiate( Resources.Load( "Prefabs/UI/Battle UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			GameObject towerMessage = GameObject.Instantiate( Resources.Load( "Prefabs/UI/BattleMessage UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			gameController = GameObject.Instantiate( Resources.Load( "Prefabs/GameController_TowerDefence" ), Vector3.zero, Quaternion.identity ) as GameObject;
			break;

		case EBattleMode.WeeklyDungeon:
            battleUI = GameObject.Instantiate(Resources.Load("Prefabs/UI/Battle UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
			GameObject WeeklyMessage = GameObject.Instantiate( Resources.Load( "Prefabs/UI/BattleMessage UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			gameController = GameObject.Instantiate( Resources.Load( "Prefabs/GameController_WeeklyDungeon" ), Vector3.zero, Quaternion.identity ) as GameObject;
			break;

            // hero
		case EBattleMode.HeroVS:
        case EBattleMode.FriendVS:
            // HeroVS and FriendVS both reach this branch and share the BattleHero controller.
            battleUI = GameObject.Instantiate(Resources.Load("Prefabs/UI/Battle UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
			GameObject heroMessage = GameObject.Instantiate( Resources.Load( "Prefabs/UI/BattleMessage UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			gameController = GameObject.Instantiate( Resources.Load( "Prefabs/GameController_BattleHero" ), Vector3.zero, Quaternion.identity ) as GameObject;
            break;

		case EBattleMode.Antique :
			battleUI = GameObject.Instantiate( Resources.Load( "Prefabs/UI/Battle UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			GameObject AntiqueMessage = GameObject.Instantiate( Resources.Load( "Prefabs/UI/BattleMessage UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			gameController = GameObject.Instantiate( Resources.Load( "Prefabs/GameController_Antique" ), Vector3.zero, Quaternion.identity ) as GameObject;
			break;

        case EBattleMode.InfiniteTower:
            battleUI = GameObject.Instantiate(Resources.Load("Prefabs/UI/Battle UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
            GameObject infoniteMessage = GameObject.Instantiate(Resources.Load("Prefabs/UI/BattleMessage UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
            gameController = GameObject.Instantiate(Resources.Load("Prefabs/GameController_InfiniteTower"), Vector3.zero, Quaternion.identity) as GameObject;
            break;

        case EBattleMode.Tutorial_BasicBattle:
            battleUI = GameObject.Instantiate(Resources.Load("Prefabs/UI/Battle UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
            GameObject tutorialMessage = GameObject.Instantiate(Resources.Load("Prefabs/UI/BattleMessage UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
            gameController = GameObject.Instantiate(Resources.Load("Prefabs/GameController_Tutorial_BasicBattle"), Vector3.zero, Quaternion.identity) as GameObject;
            break;

        case EBattleMode.Friend7vs7:
        case EBattleMode.Arena7:
                // Friend7vs7 and Arena7 are the only modes that use the BattleArena UI root in
                // place of the Battle UI root.
                battleUI = GameObject.Instantiate(Resources.Load("Prefabs/UI/BattleArena UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
                GameObject Arena7Message = GameObject.Instantiate(Resources.Load("Prefabs/UI/BattleMessage UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
                gameController = GameObject.Instantiate(Resources.Load("Prefabs/GameController_Arena7"), Vector3.zero, Quaternion.identity) as GameObject;
			break;

		default:
            // Normal, Dungeon and any other value without a case land here with the plain
            // GameController prefab.
            battleUI = GameObject.Instantiate(Resources.Load("Prefabs/UI/Battle UI Root"), Vector3.zero, Quaternion.identity) as GameObject;
			GameObject normalMessage = GameObject.Instantiate( Resources.Load( "Prefabs/UI/BattleMessage UI Root" ), Vector3.zero, Quaternion.identity ) as GameObject;
			gameController = GameObject.Instantiate( Resources.Load( "Prefabs/GameController" ), Vector3.zero, Quaternion.identity ) as GameObject;
			break;

		}
	}

	void Start()
	{
		// Runs first so the new listener exists before music starts below.
		SetAudioListener();

		// GetComponentsInChildren without an includeInactive argument skips inactive objects, so
		// buttons under objects that are inactive at this point keep their old target.
		UIButtonMessage[] buttons = battleUI.GetComponentsInChildren<UIButtonMessage>();
		for( int i = 0; i < buttons.Length; ++i )
		{
			buttons[i].target = gameController;
		}

		if( MapInfo != null )
		{
			// Unity's integer Random.Range excludes the maximum, so seq is 1, 2 or 3, giving
			// Music_Battle1 to Music_Battle3.
			int seq = UnityEngine.Random.Range( 1, 4 );
			string filename = string.Empty;
			// A map's own MusicName takes priority over the random track.
			if( string.IsNullOrEmpty(MapInfo.MusicName) )
			{
				filename = "Music_Battle" + seq;
			}
			else
			{
				filename = MapInfo.MusicName;
			}
			Singleton<MusicManager>.instance.PlayMusic( filename, 1, 0.5f );
		}
	}

	void SetAudioListener()
	{
		// Assumes Camera.main exists and carries an AudioListener, or this throws; the camera's
		// listener is turned off so that only the new one is active.
		AudioListener al = Camera.main.gameObject.GetComponent<AudioListener>();
		al.enabled = false;
		GameObject goListener = new GameObject( "Listener" );
		goListener.transform.parent = Camera.main.gameObject.transform;
		Vector3 v3 = Vector3.zero;
		// The listener sits 50 units along the camera's local forward axis, so sound is heard from
		// a point in front of the camera rather than at it.
		v3.z = 50.0f;
		goListener.transform.localPosition = v3;
		goListener.transform.localRotation = Quaternion.identity;
		goListener.transform.localScale = Vector3.zero;
		goListener.AddComponent<AudioListener>();
	}
}
