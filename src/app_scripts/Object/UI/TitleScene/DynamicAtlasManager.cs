using System.Collections.Generic;

/// <summary>
/// 내려받은 그림으로 만드는 동적 아틀라스가 담고 있는 에셋 이름들. 타이틀로 돌아오면 비운다.
/// </summary>
public class DynamicAtlasManager
{
    static DynamicAtlasManager s_Instance = null;

    List<string> AssetNames = new List<string>();

    public static DynamicAtlasManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new DynamicAtlasManager();
            return s_Instance;
        }
    }

    public void ClearAssetNames()
    {
        AssetNames.Clear();
    }
}
