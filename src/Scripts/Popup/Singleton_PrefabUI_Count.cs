using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 지금 열려 있는 프리팹 팝업들. 열린 순서대로 번호를 매겨 두고,
/// 뒤로가기 키는 마지막에 열린 팝업에 보낸다.
/// </summary>
public static class Singleton_PrefabUI_Count
{
    public static Dictionary<int, GameObject> activeGameObjects = new Dictionary<int, GameObject>();

    private static int OpenCount = 0;

    public static bool IsExistPopupObject
    {
        get { return activeGameObjects.Count > 0; }
    }

    public static void Add(GameObject go)
    {
        Remove(go);
        activeGameObjects.Add(++OpenCount, go);
    }

    public static void Remove(GameObject go)
    {
        foreach (KeyValuePair<int, GameObject> pair in activeGameObjects)
        {
            if (ReferenceEquals(pair.Value, go))
            {
                activeGameObjects.Remove(pair.Key);
                return;
            }
        }
    }

    public static void PressBackKeyLastPrefabUI()
    {
        int lastKey = -1;
        foreach (KeyValuePair<int, GameObject> pair in activeGameObjects)
        {
            if (pair.Value != null && pair.Key > lastKey)
                lastKey = pair.Key;
        }

        if (lastKey < 0)
            return;

        activeGameObjects[lastKey].SendMessage("PressBackKey");
    }
}
