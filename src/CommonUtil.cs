using System;
using System.Security.Cryptography;

/// <summary>
/// Paths that the loaders share, set at start, and small helpers for names and checksums.
/// </summary>
public class CommonUtil
{
    static public string dataPath = string.Empty;
    static public string persistentDataPath = string.Empty;
    static public string loadDataPath = string.Empty;
    static public bool usePersistentDataPath = false;
    /// <summary>
    /// The APK's assets/bin/Data/Resource/ is unzipped into persistentDataPath + resSubPath.
    /// </summary>
    static public string resSubPath = "Resource";

    static public bool IsStringEqual(string a, string b)
    {
        return string.Equals(a, b);
    }

    static public string ConstructLocalPersistentFileFullPath(string relativePath)
    {
        return persistentDataPath + resSubPath + "/" + relativePath;
    }

    /// <summary>
    /// The md5 of count bytes from offset, as lower-case hex.
    /// </summary>
    static public string CreateMD5(byte[] bytes, int offset, int count)
    {
        byte[] hash = MD5.Create().ComputeHash(bytes, offset, count);
        return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
    }
}
