/*
 * Collects download results as records in a public list, each pairing a callback with its outcome,
 * bundle, parameter and originating request.
 */
using System.Collections.Generic;
using UnityEngine;

public class CBDownloadCache
{
	public List<CBDownloadItemInfo> cacheItemInfoList = new List<CBDownloadItemInfo>();
	
	/// <summary>
	/// Records are appended in call order, and duplicates are not checked.
	/// </summary>
	public void AddCBDownloadItemInfo(DelegateDownloadCallBack callBack, bool isSuccess, string bundleName, AssetBundle bundle, object parameter, DownloadInfo downloadInfo)
	{
		CBDownloadItemInfo cbItemInfo = new CBDownloadItemInfo();
		cbItemInfo.callBack = callBack;
		cbItemInfo.isSuccess = isSuccess;
		cbItemInfo.bundleName = bundleName;
		cbItemInfo.bundle = bundle; 
		cbItemInfo.parameter = parameter;
		cbItemInfo.downloadInfo = downloadInfo;
		cacheItemInfoList.Add(cbItemInfo);
	}
}
