/*
 * Plain record holding one download callback with its result and request.
 */
using UnityEngine;

public class CBDownloadItemInfo
{
	public DelegateDownloadCallBack callBack;

	public bool isSuccess;
	public string bundleName;
	public AssetBundle bundle;
	public object parameter;

	public DownloadInfo downloadInfo;
}
