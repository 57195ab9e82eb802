using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 암호화해서 PlayerPrefs 에 저장한다.
/// 키 이름은 해시로 바꾸고, 값은 키마다 다른 AES 키로 암호화한다 (다른 키의 값을 옮겨 붙이면 읽히지 않는다).
/// 읽을 수 없는 (변조된) 값은 없는 것으로 보고 기본값을 준다.
/// </summary>
public class EncryptedPlayerPrefs
{
    private const string PrefsSalt = "EternalHero.Prefs";

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(HashKey(key));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(HashKey(key));
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(HashKey(key), Utility.AES.AESEncrypt128(value, PrefsSalt + key));
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string hashedKey = HashKey(key);
        if (!PlayerPrefs.HasKey(hashedKey))
            return defaultValue;

        try
        {
            return Utility.AES.AESDecrypt128(PlayerPrefs.GetString(hashedKey), PrefsSalt + key);
        }
        catch (FormatException)
        {
            return defaultValue;
        }
        catch (CryptographicException)
        {
            return defaultValue;
        }
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        if (int.TryParse(GetString(key, null), out value))
            return value;

        return defaultValue;
    }

    private static string HashKey(string key)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(PrefsSalt + key));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }
    }
}
