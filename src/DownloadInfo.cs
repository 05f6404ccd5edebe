/*
 * Describes one download request: which file or bundle, its type and priority, the callback with
 * its parameter, and a failure counter that limits retries. The three constructors differ in how
 * the bundle name is set: looked up from the file mapping by id, given with no id, or both given.
 * The file mapping also resolves the file name. The local path that is checked depends on the
 * running platform.
 */
using UnityEngine;
using System.IO;

public class DownloadInfo { 


	public int fileId;
	public FileType fileType;
	public int priority;
	public string bundleName;  



	public DelegateDownloadCallBack callback;
	public object callBackParameter;


	public bool bDownloadFromHttp;

	private int failCount;
	private int maxFailCount = 2;

	public DownloadInfo(int fileId, FileType fileType, int priority, DelegateDownloadCallBack callback, object callBackParameter)
	{
		this.fileId = fileId;
		this.fileType = fileType;
		this.priority = priority;
		this.callback = callback; 
		this.callBackParameter = callBackParameter;
		// If the mapping has no entry, bundleName becomes empty and an error is logged instead of
		// thrown, so the object is still built.
		FileMapItem item = FileMapping.Instance.GetFileMapItem(fileId, fileType);
		if (item != null) {
			bundleName = item.bundleName; 
		}else{
			bundleName = string.Empty;
			Debug.LogError("Construct Download info failed, fileId = " + fileId + ", " + fileType.ToString() + " has no mapping Group.");
		} 

	}

	public DownloadInfo(string bundleName, FileType fileType, int priority, DelegateDownloadCallBack callback, object callBackParameter)
	{ 
		this.bundleName = bundleName;
		this.fileType = fileType;
		this.priority = priority;
		this.callback = callback; 
		this.callBackParameter = callBackParameter; 
		// No file id is given here, so it is set to -1.
		fileId = -1; 
	}

	public DownloadInfo(int fileId, string bundleName, FileType fileType, int priority, DelegateDownloadCallBack callback, object callBackParameter)
	{ 
		this.bundleName = bundleName;
		this.fileType = fileType;
		this.priority = priority;
		this.callback = callback; 
		this.callBackParameter = callBackParameter; 
		this.fileId = fileId; 
	}

	public void OnFail()
	{
		failCount++;
	}

	public bool CanTry()
	{
		// With maxFailCount 2, this stays true after zero, one or two OnFail calls and turns false
		// after the third.
		return failCount <= maxFailCount;
	}

	public string GetFileName()
	{
		// Logs an error and returns an empty string when no mapping entry matches this id and
		// type.
		FileMapItem item = FileMapping.Instance.GetFileMapItem(fileId, fileType);
		if(item == null)
		{
			Debug.LogError("Cannot find filemapitem");
			return string.Empty;
		}
		return item.fileName;
	}

	public bool IsLocalFileExist() {
		string filePath = string.Empty;
		// On any platform not listed, filePath stays empty, and File.Exists returns false for it.
		if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
		{	
			filePath = Application.dataPath + "/" + fileType.ToString () + "/" + bundleName;
		} else if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			filePath = Application.dataPath + @"/../" + fileType.ToString () + "/" + bundleName;
		} else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform ==  RuntimePlatform.OSXEditor)
		{
			filePath = CommonUtil.dataPath + CommonUtil.resSubPath + "/" + fileType.ToString () + "/" + bundleName ;
		}else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			filePath = Application.dataPath + @"/" + fileType.ToString () + "/" + bundleName;
		}else if(Application.platform == RuntimePlatform.Android){
			filePath = CommonUtil.loadDataPath + CommonUtil.resSubPath + "/" + fileType.ToString () + "/" + bundleName ;
		}

		if (File.Exists (filePath)) {  
			return true;
		} else {
			return false;
		}
	}
}
