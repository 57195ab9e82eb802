/*
 * Stores spawn entries whose numeric fields are kept as AES-encrypted strings and decoded on every
 * property read. The key is SpawnManager.key joined with the entry's Index. SpawnDataStorage
 * copies a list of entries into a serialized array on a MonoBehaviour.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnData
{
    public int Index;
    public string encryptedAreaIndex;
    /// <summary>
    /// Each read decrypts and parses anew. If the key, the Index or the plaintext does not match,
    /// int.Parse throws. Changing Index after encryption breaks every property of the entry.
    /// </summary>
    public int AreaIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedAreaIndex, SpawnManager.key + Index.ToString())); } }
    public string encryptedSpawnPointIndex;
    public int SpawnPointIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedSpawnPointIndex, SpawnManager.key + Index.ToString())); } }
    public string encryptedUnitIndex;
    public int UnitIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedUnitIndex, SpawnManager.key + Index.ToString())); } }
    /// <summary>
    /// ShowUnitIndex and ShowUnitLevel are plain fields; nothing here ties them to the encrypted
    /// values.
    /// </summary>
    public int ShowUnitIndex;
    public string encryptedUnitLevel;
    public int UnitLevel { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedUnitLevel, SpawnManager.key + Index.ToString())); } }
    public int ShowUnitLevel;
    public string encryptedWave;
    public int Wave { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedWave, SpawnManager.key + Index.ToString())); } }
    public string encryptedSpawnTime;
    /// <summary>
    /// float.Parse without a culture argument uses the current culture.
    /// </summary>
    public float SpawnTime { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedSpawnTime, SpawnManager.key + Index.ToString())); } }
}


public class SpawnDataStorage : MonoBehaviour
{
    public SpawnData[] data;
    public void SetData(List<SpawnData> inData)
    {
        // The array is replaced, not resized. SpawnData is a class, so the array holds the same
        // objects as the list, not copies.
        data = null;
        data = new SpawnData[inData.Count];
        for (int i = 0; i < inData.Count; ++i)
        {
            data[i] = inData[i];
        }
    }
    public int GetNum()
    {
        return data.Length;
    }
}
