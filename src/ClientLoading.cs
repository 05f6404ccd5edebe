/*
 * Declares the client's language choices and the callback signatures used for single-bundle and
 * batched downloads.
 */
using UnityEngine;

/// <summary>
/// Language type.
/// </summary>
public enum LanguageType
{
    NONE = int.MaxValue,
    E_LanguageType_CN = 0,
    E_LanguageType_EN,
}

public delegate void DelegateDownloadCallBack(bool isSuccess, AssetBundle bundle, object callBackParameter);
public delegate void DelegateBatchCallBack(bool isSuccess, object callBackParameter);
