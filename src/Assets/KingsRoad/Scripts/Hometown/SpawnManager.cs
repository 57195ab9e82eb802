/*
 * Reads spawn entries from the "SpawnData" asset in the "Gd_A" bundle and builds two lookups. Init
 * fills DicSpawnUnit once, giving each spawn index its distinct units with any boss moved first.
 * SetSpawnData fills DicSpawnData with one spawn index's entries split by area, and keeps that
 * index in iCurrentIndex so repeated calls do nothing. The manager survives scene loads until
 * ForceDelete destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnManager : Singleton<SpawnManager>
{
    public static string key = "SD@ND@T";
    public int iCurrentIndex;

    GameObject GameData;
    Dictionary<int, List<SpawnData>> DicSpawnData = new Dictionary<int, List<SpawnData>>();
    Dictionary<int, List<int>> DicSpawnUnit = new Dictionary<int, List<int>>();

    public static void ForceDelete()
    {
        if( s_Instance != null )
        {
            GameObject.DestroyImmediate( s_Instance.gameObject );
            s_Instance = null;
        }
    }

    /// <summary>
    /// The first instance becomes the singleton and outlives scene changes; any later duplicate
    /// removes its own component.
    /// </summary>
    protected override void Awake()
    {
        if( s_Instance == null )
        {
            s_Instance = this.gameObject.GetComponent<SpawnManager>();
            DontDestroyOnLoad( this.gameObject );
        }
        else if( s_Instance != this )
        {
            Destroy( this );
        }
    }
    public override void Init()
    {
        AssetBundleContainer assetBundleContainer = AssetBundleManager.instance.GetAssetBundle( "Gd_A" );

        Object LoadAsset = null;
        LoadAsset = assetBundleContainer.GetAssetObject( "SpawnData" );

        GameData = (GameObject)LoadAsset;

        // A value of -1 means no spawn index is loaded yet, so the first SetSpawnData call always
        // loads.
        iCurrentIndex = -1;

        InitSpawnChar();
    }

    /// <summary>
    /// Groups entries by Index, so entries sharing an Index must be contiguous; Dictionary.Add
    /// throws if an Index comes back later. Each unit is stored as ShowUnitIndex*1000 +
    /// ShowUnitLevel, so unit 205 at level 12 becomes 205012. Duplicates are found by unit index
    /// alone, so the first level seen wins. Empty data adds nothing.
    /// </summary>
    void InitSpawnChar()
    {
        SpawnDataStorage sdStorage = GameData.GetComponent<SpawnDataStorage>();
        int iLastSpawnIndex = -1;
        int iSpawnIndex = -1;

        if( sdStorage.data.Length > 0 )
        {
            iLastSpawnIndex = sdStorage.data[ 0 ].Index;
        }

        List<int> chList = new List<int>();
        for( int i = 0; i < sdStorage.data.Length; i++ )
        {
            iSpawnIndex = sdStorage.data[ i ].Index;
            if( iSpawnIndex != iLastSpawnIndex )
            {
                MoveBossToFirst( chList );
                DicSpawnUnit.Add( iLastSpawnIndex, chList );
                chList = new List<int>();
                iLastSpawnIndex = iSpawnIndex;
            }

            bool isNew = true;
            for( int j = 0; j < chList.Count; j++ )
            {
                if( ( chList[ j ] / 1000 ) == sdStorage.data[ i ].ShowUnitIndex )
                {
                    isNew = false;
                }
            }

            if( isNew == true )
            {
                chList.Add( sdStorage.data[ i ].ShowUnitIndex * 1000 + sdStorage.data[ i ].ShowUnitLevel );
            }
        }

        if( chList.Count > 0 )
        {
            MoveBossToFirst( chList );
            DicSpawnUnit.Add( iLastSpawnIndex, chList );
        }
    }

    public ResCreature GetBossAtStage( int Stage )
    {
        var resmap = ResouceManager.instance.GetResMap( Stage );
        if( resmap == null )
            return null;

        if( DicSpawnUnit.ContainsKey( resmap.SpawnIndex ) == false )
            return null;


        // Takes the unit id of the first entry, which holds the boss when one exists, or 0 when
        // the list is empty.
        return ResouceManager.instance.GetRes( ( DicSpawnUnit[ resmap.SpawnIndex ].Count > 0 ? DicSpawnUnit[ resmap.SpawnIndex ][ 0 ] : 0 ) / 1000 );
    }


    /// <summary>
    /// Moves the first Boss or StageBoss entry to index 0 and leaves the others in order; a list
    /// with no boss is unchanged.
    /// </summary>
    void MoveBossToFirst( List<int> list )
    {
        int ii = 0;
        for( int i = 0; i < list.Count; i++ )
        {
            var res = ResouceManager.instance.GetRes( list[ i ] / 1000 );
            if( res != null )
            {
                if( res.CharType == ResCreature.eCharacterType.Boss || res.CharType == ResCreature.eCharacterType.StageBoss )
                {
                    ii = list[ i ];
                    list.RemoveAt( i );
                    break;
                }
            }
        }

        if( ii != 0 )
        {
            list.Insert( 0, ii );
        }
    }


    public List<int> GetSpawnUnitList( int iSpawnIndex )
    {
        if( DicSpawnUnit.ContainsKey( iSpawnIndex ) == false )
        {
            return null;
        }
        return DicSpawnUnit[ iSpawnIndex ];
    }

    public List<SpawnData> GetAreaSpawnData( int iAreaIndex )
    {
        if( DicSpawnData.ContainsKey( iAreaIndex ) == false )
        {
            return null;
        }

        return DicSpawnData[ iAreaIndex ];
    }

    public void Clear()
    {
        List<int> keys = new List<int>(DicSpawnData.Keys);

        for( int i=0; i<keys.Count; i++ )
        {
            DicSpawnData[keys[i]].Clear();
        }
        DicSpawnData.Clear();
    }

    /// <summary>
    /// Each time AreaIndex changes, the list gathered so far is stored under a counter that starts
    /// at 0 and goes up by one. Areas 0,0,1,1,2 therefore give keys 0, 1 and 2. If no entries
    /// match, key 0 gets an empty list.
    /// </summary>
    public void SetSpawnData( int iIndex )
    {
        if( iCurrentIndex != iIndex )
        {
            Clear();
        }
        else
        {
            return;
        }

        List<SpawnData> ltList = new List<SpawnData>();

        SpawnDataStorage sdStorage = GameData.GetComponent<SpawnDataStorage>();

        int iLastAreaIndex = 0;

        for( int i = 0; i < sdStorage.data.Length; i++ )
        {
            if( sdStorage.data[ i ].Index != iIndex )
                continue;

            if( iLastAreaIndex != sdStorage.data[ i ].AreaIndex )
            {
                DicSpawnData.Add( iLastAreaIndex, ltList );
                ++iLastAreaIndex;

                ltList = new List<SpawnData>();
            }

            ltList.Add( sdStorage.data[ i ] );
        }
        DicSpawnData.Add( iLastAreaIndex, ltList );


        iCurrentIndex = iIndex;
    }

    public int GetMaxArea()
    {
        // Falls back to spawn index 0 when nothing has been loaded yet.
        int iMaxIndex = iCurrentIndex < 0 ? 0 : iCurrentIndex;

        SpawnDataStorage sdStorage = GameData.GetComponent<SpawnDataStorage>();

        int iAreaIndex = 0;

        for( int i = 0; i < sdStorage.data.Length; i++ )
        {
            if( sdStorage.data[ i ].Index != iMaxIndex )
                continue;

            if( sdStorage.data[ i ].AreaIndex > iAreaIndex )
                iAreaIndex = sdStorage.data[ i ].AreaIndex;
        }

        return iAreaIndex;
    }
}
