/*
 * Core of a partial MonoBehaviour singleton that loads the game's data tables from the "Gd_A"
 * asset bundle once and holds them in caches shared by all its partial files. The instance
 * property finds an existing component or creates a GameObject for one, and Awake keeps that
 * object across scenes and calls Init. Init runs the loaders in a fixed order, starting with the
 * language pack the others read and ending by dropping it, and a static flag stops it from running
 * twice. Clear empties the caches and resets that flag, and ForceDelete also destroys the object.
 */
using System.Collections.Generic;
using Launch;
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    /// <summary>
    /// Shader name, texture path and material property that Set2ndTranscendShader applies for the
    /// transcend look.
    /// </summary>
    public const string TranscendTexturePropertyName = "_DecalTex";
    public const string TranscendShaderPath = "Unlit/Decal_Custom";
    public const string TranscendTexturePath = "Effect/Textures/Transcend";

    /// <summary>
    /// Prefix for the Resources.Load paths used by Create3DModel in the CHN configuration.
    /// </summary>
    private const string strBundleDataPath = "BundleData/";
    private const string strExtPrefab      = ".prefab";
    private const string strExtMaterial = ".mat";

    /// <summary>
    /// Static, so it belongs to the process rather than to one instance; Init returns at once while
    /// it is true, and Clear and ForceDelete reset it.
    /// </summary>
    private static bool bIsInit = false;
	private GameObject SkillData;
	private GameObject MapData;
	private GameObject EffectData;
	private GameObject ProjData;
    private GameObject ItemData;
    private GameObject QuestData;
    private GameObject MessageData;
    private GameObject GlobalBuffData;
    private GameObject InfiniteData;
    /// <summary>
    /// Largest infinite layer Index seen by InitInfiniteData; GetInfiniteMaxLayer may overwrite it
    /// with a version cap.
    /// </summary>
    private int InfiniteMaxLayer = 0;

    private GameObject PriceData;
    private GameObject WeeklyDungeonData;

    /// <summary>
    /// Highest vipLevel seen by InitVIPInfo.
    /// </summary>
    private int iVIPMaxLevel = 0;
    private GameObject VIPData;
    /// <summary>
    /// Valid only during Init: InitLanguagePack sets it, the loaders read it, and Init sets it to
    /// null at the end.
    /// </summary>
    private ResLangpack LanguagePack;
    public int[] TutorialData;
    /// <summary>
    /// Value of the first level-type newbie reward, filled by InitLotteryData.
    /// </summary>
    public int NewbieStartLevel = 0;

    private Dictionary<int, ResAccountInfo> DicAccountExp = new Dictionary<int, ResAccountInfo>();
    private Dictionary<int, ResCreature> DicCreatures = new Dictionary<int, ResCreature>();
    private Dictionary<int, int> DicExp = new Dictionary<int, int>();
    private Dictionary<int, ResSkill> DicSkills = new Dictionary<int, ResSkill>();
    private Dictionary<int, ResSkillTree> DicSkillTrees = new Dictionary<int, ResSkillTree>();
    private List<ResAntiqueSkill> ListAntiqueSkills = new List<ResAntiqueSkill>();
    private List<ResChapter> ListChaps = new List<ResChapter>();
    private Dictionary<int, List<ResMapTip>> DicMapTip = new Dictionary<int, List<ResMapTip>>();
    public List<ResMapExp> ListMapExps = new List<ResMapExp>();
    private Dictionary<int, ResMap> DicMaps = new Dictionary<int, ResMap>();
    private Dictionary<int, EffectResData> DicEffects = new Dictionary<int, EffectResData>();
    private Dictionary<int, ResProj> DicProjs = new Dictionary<int, ResProj>();
    private Dictionary<int, ItemRes> DicItems = new Dictionary<int, ItemRes>();
    private Dictionary<int, ResItemStataus> DicItemsStat = new Dictionary<int, ResItemStataus>();
    private Dictionary<int, ResQuest> DicQuest = new Dictionary<int, ResQuest>();
    private Dictionary<int, ResMessage> DicMessage = new Dictionary<int, ResMessage>();
    private Dictionary<int, ResShop> DicShop = new Dictionary<int, ResShop>();
    /// <summary>
    /// Fixed at 14 slots, and InitShopData copies at most this many gauge values.
    /// </summary>
    public int[] LotteryGuage = new int[14];
    private Dictionary<int, ResGlobalBuff> DicGlobalBuff = new Dictionary<int, ResGlobalBuff>();
    private Dictionary<int, ResEventBuff> DicEventBuff = new Dictionary<int, ResEventBuff>();
    private Dictionary<int, ResInfinite> DicInfinite = new Dictionary<int, ResInfinite>();
    private Dictionary<int, List<int>> DicLottery = new Dictionary<int, List<int>>();
    public List<ResNewbieReward> ListNewbieReward = new List<ResNewbieReward>();
    private Dictionary<int, int> DicHeroPrice = new Dictionary<int, int>();
    private Dictionary<int, int> DicItemPrice = new Dictionary<int, int>();
    private Dictionary<int, int> DicHeroEnchantPrice = new Dictionary<int, int>();
    private Dictionary<int, int> DicItemEnchantPrice = new Dictionary<int, int>();
    private List<ResSkillPrice> ListSkillEnchantPrice = new List<ResSkillPrice>();
    private Dictionary<int, ResHeroEnchantRule> DicEnchantRule = new Dictionary<int, ResHeroEnchantRule>();
    private Dictionary<int, int> DicHeroPlusOpen = new Dictionary<int, int>();
    private Dictionary<int, ResWeeklyDungeonInfo> DicWeeklyDungeon = new Dictionary<int, ResWeeklyDungeonInfo>();
    private List<ResFriendReward> ListFriendEventGift = new List<ResFriendReward>();
    public List<string> FilterWordList = new List<string>();
    private Dictionary<int, List<string>> DicVIPReward = new Dictionary<int, List<string>>();
    private Dictionary<int, ResVipExp> DicVIPExp = new Dictionary<int, ResVipExp>();

    public ResouceManager() { }
    private static ResouceManager s_Instance = null;
    public static bool IsInit
    {
        get { return bIsInit; }
    }

    /// <summary>
    /// Destroys the current manager's GameObject at once and resets the flag, so the next access to
    /// instance finds or builds a manager that loads everything again.
    /// </summary>
    public static void ForceDelete()
    {
        if (s_Instance != null)
        {
            DestroyImmediate(s_Instance.gameObject);
        }

        s_Instance = null;
        bIsInit    = false;
    }

    public static ResouceManager instance
    {   
        get
        {
            // FindObjectOfType is tried only while no instance is cached, and the result is kept
            // for later calls.
            if (s_Instance == null)
            {
                // 스테이지 안에서 new하지 않는 이상, DontDestroyOnLoad를 통해 붙어있는 Instance로 받게된다.
                s_Instance = FindObjectOfType(typeof (ResouceManager)) as ResouceManager;
            }

            if (s_Instance == null)
            {
                // When no manager exists, a new GameObject is created; AddComponent runs Awake on
                // it, which loads all tables before instance returns.
                GameObject rmObject = new GameObject("ResouceManager");
                s_Instance = rmObject.AddComponent(typeof (ResouceManager)) as ResouceManager;
            }

            return s_Instance;
        }
    }

    // Hidden Shader중 해당 shader값을 받아서 리턴해준다
    private Dictionary<string, string> DicHiddenShaders = new Dictionary<string, string>();
    public string GetHiddenShaderName(string str)
    {
        // The map is filled on the first call only.
        if (DicHiddenShaders.Count <= 0)
        {
            DicHiddenShaders.Add("Unlit/Texture_Color", "Mobile/AlphaBlend_TintColor");
            DicHiddenShaders.Add("Unlit/Texture_Color_Twoside", "Mobile/AlphaBlend_TintColor");
            DicHiddenShaders.Add("Unlit/Decal_Custom", "Unlit/Decal_Custom_AlphaBlend");
            DicHiddenShaders.Add("Unlit/Decal_Custom1", "Unlit/Decal_Custom1_AlphaBlend");
        }

        string strAngry = string.Empty;
        // TryGetValue sets the out value to null when the name is not in the map, so an unknown
        // shader gives null rather than the empty string.
        DicHiddenShaders.TryGetValue(str, out strAngry);

        return strAngry;
    }

    void OnApplicationQuit()
    {
        // Clear also resets bIsInit, so a later manager loads the tables again.
        this.Clear();
        s_Instance = null;
    }

	void Awake () 
    {
        // Keeping the object across scene loads lets instance find this same manager after a scene
        // change.
        DontDestroyOnLoad(this.transform.gameObject);
        Init();
    }

    void Start()
    {
    }

    public void Dummy()
    {

    }

    public void Init()
    {
        // bIsInit is static, so a second manager created while the first is loaded returns here
        // with its own caches left empty.
        if (bIsInit == true)
        {
            return;
        }

        // Must come first, because the loaders below read LanguagePack arrays by row position.
        this.InitLanguagePack();

        // The loaders fill the caches with Dictionary.Add, so running them again on filled caches
        // would throw on the first repeated key; the bIsInit check above prevents that.
        this.InitResCreatures();
        this.InitSkills();
        this.InitMaps();
        this.InitProjs();
        this.InitItem();
        this.InitQuest();
        this.InitResEffect();

        this.InitAccountExp();

        this.InitPriceData();
        this.InitMessageData();

        this.InitShopData();
        this.InitVIPInfo();
        this.InitGlobalBuffData();
        this.InitInfiniteData();
        this.InitLotteryData();
        this.InitFilterWord();

        this.InitWeeklyDungeon();
        // Release
        this.LanguagePack = null;

        // The flag is set only after every loader has returned, so an exception in any loader
        // leaves it false.
        bIsInit = true;
    }

    public void Clear()
    {
        // Each cache is emptied, but InfiniteMaxLayer, iVIPMaxLevel, NewbieStartLevel, the
        // LotteryGuage array and the hidden shader map keep their values.
        this.DicCreatures.Clear();
        this.DicExp.Clear();
        this.DicSkills.Clear();
        this.DicSkillTrees.Clear();
        this.ListAntiqueSkills.Clear();
        this.DicMaps.Clear();
        this.DicMapTip.Clear();
        this.ListMapExps.Clear();
        this.DicProjs.Clear();
        this.DicEffects.Clear();
        this.DicItems.Clear();
        this.DicItemsStat.Clear();
        this.DicQuest.Clear();
        if (TutorialData != null)
        {
            TutorialData = null;
        }
        this.DicAccountExp.Clear();
        this.DicMessage.Clear();
        this.DicShop.Clear();
        this.DicGlobalBuff.Clear();
        this.DicEventBuff.Clear();
        this.DicHeroPrice.Clear();
        this.DicItemPrice.Clear();
        this.DicHeroEnchantPrice.Clear();
        this.DicItemEnchantPrice.Clear();
        this.DicInfinite.Clear();
        this.DicLottery.Clear();
        this.ListNewbieReward.Clear();
        this.ListSkillEnchantPrice.Clear();
        this.DicEnchantRule.Clear();
        this.ListChaps.Clear();
        this.ListFriendEventGift.Clear();
        this.FilterWordList.Clear();
        this.DicWeeklyDungeon.Clear();
        this.DicHeroPlusOpen.Clear();
        this.DicVIPExp.Clear();
        this.DicVIPReward.Clear();

        bIsInit = false;
    }
}
