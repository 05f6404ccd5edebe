/*
 * Queues asset bundle download requests, runs a capped number of them at once as coroutines, keeps
 * the loaded bundles by name and delivers results to callbacks from the per-frame update.
 * AcceptRequest passes each request through CheckCanStartNewDownload, which answers at once for a
 * bundle already loaded and parks duplicates of a queued or running bundle in
 * pendingCallBackQueue; new requests are inserted by priority into pendingDownloadInfoQueue.
 * OnUpdate starts queued entries while the running count is below the cap, and each Downloading
 * coroutine loads from a local file URL or the resource HTTP server, stores the bundle and posts a
 * result into callBackDownloadInfoCache. On a later OnUpdate that result fires the request's own
 * callback and every parked callback for the same bundle name, or requeues a failed request that
 * may still retry. Bundles fetched over HTTP are also saved under the persistent data path, with
 * their MD5 and size recorded in a version XML file.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

/// <summary>
/// 文件下载请求管理器
/// </summary>
public class DownloadRequestManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static Instance and AcceptRequest(int, FileType, ...) read it, so they
	/// need Awake to have run first.
	/// </summary>
	private static DownloadRequestManager instance = null;

	/// <summary>
	/// Raised at the start of each Downloading coroutine and lowered when it finishes; OnUpdate
	/// compares it with maxDownloadThread.
	/// </summary>
	private int curDownloadThread = 0;//当前下载线程数量
	/// <summary>
	/// Awake lowers this to 2, so the initial 10 holds only until the first instance wakes.
	/// </summary>
	private static int maxDownloadThread = 10;//最大下载线程数量
	//本次下载统计信息，用于下载进度的展示
	public int totalDownloadCounter = 0;//下载总数量
	/// <summary>
	/// Both counters feed GetCurrentDownloadProgress and GetDownloadProgress; they only grow until
	/// ResetDownloadCounter, and a retried request is counted again by AcceptRequest.
	/// </summary>
	public int totalFinishedCounter = 0;//已经下载数量

	/// <summary>
	/// Platform folder name used in the editor URL, taken from the PlayerPrefs key DefaultPlatform,
	/// else WebPlayer.
	/// </summary>
	private string editorPlatform = String.Empty;
	//待下载信息队列
	private List<DownloadInfo> pendingDownloadInfoQueue = new List<DownloadInfo>();
	//正在下载中的文件
	internal class AsyncDownloadObject
	{
		public FileStream fs;
		public AsyncDownloadDataState state;
		public Byte[] buffer;
		public AsyncDownloadObject(FileStream fs, AsyncDownloadDataState state, int count)
		{
			this.fs = fs;
			this.state = state;
			this.buffer = new Byte[count];
		}
	}
	internal enum AsyncDownloadDataState
	{
		DownloadDataState_None,
		DownloadDataState_Start,
		DownloadDataState_Failed,
		DownloadDataState_Completed
	}

	/// <summary>
	/// Entry for a bundle whose coroutine is running; GetCurrentDownloadProgress reads the WWW
	/// progress from it.
	/// </summary>
	public class DownloadingBundleInfo
	{
		public DownloadInfo downloadInfo;
		public WWW www;
		public AssetBundleCreateRequest assetBundleCreateRequest;
	}
	/// <summary>
	/// Keyed by bundle name from the start to the end of Downloading; CheckCanStartNewDownload uses
	/// it to merge requests and IsDownloading to report activity.
	/// </summary>
	private Dictionary<string, DownloadingBundleInfo> downloadingBundleDict = new Dictionary<string, DownloadingBundleInfo>();
	//待回应回调队列
	private List<DownloadInfo> pendingCallBackQueue = new List<DownloadInfo>();
	//下载成功的assetbundle
	private Dictionary<String, AssetBundle> downloadedDataDict = new Dictionary<string, AssetBundle>();
	//callback缓存，处理因为递归申请下载过程中，遇到已经下载的资源，需要异步进行资源回应
	private CBDownloadCache callBackDownloadInfoCache = new CBDownloadCache();
	//切换大厅与切换具体游戏的Assetbundle处理
	private HashSet<String> changeSceneRemoveBundleSet = new HashSet<string>();

	private string resHttpServerUrl = String.Empty;
	/// <summary>
	/// Working copy of the persistent version XML, reloaded by LocalMd5File before each update and
	/// written back by WriteLatestDownloadFilePrint.
	/// </summary>
	private VersionFileInfo localVersionFileInfo = new VersionFileInfo();

	public static DownloadRequestManager Instance
	{
		get
		{
			return instance;
		}
	}

	public void Awake()
	{
		instance = this;
		//测试使用
		PlatformType platformType = PlatformType.WebPlayer;
		// The stored integer is cast to PlatformType, and its ToString becomes the editor folder
		// name.
		if (PlayerPrefs.HasKey("DefaultPlatform"))
		{
			platformType = (PlatformType)PlayerPrefs.GetInt("DefaultPlatform");
		}
		this.editorPlatform = platformType.ToString();
		// {1:D} formats the port as a plain decimal integer, and the trailing slash leaves the URL
		// ready for path segments.
		this.resHttpServerUrl = String.Format("http://{0}:{1:D}/", BundleStaticDefines.resServerIP, BundleStaticDefines.resServerPort);
		maxDownloadThread = 2;
	}
	void Update()
	{
		OnUpdate();
	}

	/// <summary>
	/// 开始循环下载
	/// </summary>
	public void OnUpdate()
	{//删除上一次需要回收异步下载请求
		// Results posted by Downloading are handled here, on a frame after the coroutine posted
		// them, so callbacks run from Update rather than inside a coroutine.
		int bicount = callBackDownloadInfoCache.cacheItemInfoList.Count;
		if (bicount > 0)
		{
			for (int i = 0; i < bicount; i++)
			{
				try
				{
					CBDownloadItemInfo oneItemInfo = callBackDownloadInfoCache.cacheItemInfoList[i];
					//有可能下载失败需要重新发起下载请求
					if (!oneItemInfo.isSuccess)
					{
						if (oneItemInfo.downloadInfo != null)
						{
							// A failed result counts an attempt; if CanTry still allows one, the
							// same request is queued again and this item's callbacks are skipped,
							// so parked callbacks for the bundle wait for the retry's outcome.
							oneItemInfo.downloadInfo.OnFail();
							if (oneItemInfo.downloadInfo.CanTry())
							{
								AcceptRequest(oneItemInfo.downloadInfo);
								continue;
							}
						}
					}
					//第一级回调
					if (oneItemInfo.callBack != null)
					{
						// Runs for a success and for a failure that may not be retried; in the
						// latter case the bundle passed is null.
						oneItemInfo.callBack(oneItemInfo.isSuccess, oneItemInfo.bundle, oneItemInfo.parameter);
					}
					//第二级、第三级、。。。等级回调，扫描等待回调队列
					//重要的是pendingCallBackQueue已经包含了所有加载过程中的callback（相关的有用的用来先关闭UI，如果依存加载不做此功能）
					int pccount = pendingCallBackQueue.Count;
					// Walks backwards so RemoveAt does not shift entries still to visit; each
					// parked request for the same bundle name gets this result with its own
					// parameter and is removed, and entries without a callback are dropped along
					// the way.
					for (int pccounter = pccount - 1; pccounter >= 0; pccounter--)
					{
						DownloadInfo oneDownloadInfo = pendingCallBackQueue[pccounter];
						if (oneDownloadInfo != null && oneDownloadInfo.callback != null)
						{
							if (CommonUtil.IsStringEqual(oneDownloadInfo.bundleName, oneItemInfo.bundleName))
							{
								//触发callback、同时从pendingCallBackQueue中删除，这里要确保下载失败依然进行了回调
								oneDownloadInfo.callback(oneItemInfo.isSuccess, oneItemInfo.bundle, oneDownloadInfo.callBackParameter);
								//只删除正在进行的CallBack.
								pendingCallBackQueue.RemoveAt(pccounter);
							}
						}
						else
						{
							//持续清除过程中无效的元素,或者已经被回调事件删除的无用元素
							pendingCallBackQueue.RemoveAt(pccounter);
						}
					}
				}
				catch (Exception e)
				{
					// An exception from a callback is logged and the remaining results are still
					// handled, though the rest of that item's callbacks are skipped.
					GuiTextDebug.LogError("==>[Callback Exception] " + e.ToString(), true);
				}
			}
			// Every handled result is discarded here, including requeued failures, which post a
			// fresh result when their retry ends.
			callBackDownloadInfoCache.cacheItemInfoList.Clear();
		}
		//增加一条下载队列
		int pdcount = pendingDownloadInfoQueue.Count;
		if (pdcount > 0)
		{
			// Walks from the tail so RemoveAt leaves unvisited indices intact. StartCoroutine runs
			// Downloading up to its first yield, which already raises curDownloadThread, so with a
			// cap of 2, nothing running and five queued, two start this frame and three stay
			// queued.
			for (int counter = pdcount - 1; counter >= 0; --counter)
			{
				if (curDownloadThread < maxDownloadThread)
				{
					DownloadInfo downloadInfo = pendingDownloadInfoQueue[counter];
					if (downloadInfo != null)
					{
						StartCoroutine(Downloading(downloadInfo));
						pendingDownloadInfoQueue.RemoveAt(counter);
					}
				}
			}
		}
	}
	//切换场景时触发
	public void ClearScene()
	{
		//changeSceneRemoveBundleSet在AcceptRequest是增加的
		foreach (String removeBundleName in changeSceneRemoveBundleSet)
		{
			//从downloadedDataDict删除并unload
			RemoveAssetBundleByName(removeBundleName);//从downloadedDataDict中删除
			//删除取消了的回调callBackDownloadInfoCache
			int biCount = callBackDownloadInfoCache.cacheItemInfoList.Count;
			// Removes the first cached result with this bundle name and stops scanning; that
			// result's callbacks are then never invoked.
			for (int i = biCount - 1; i >= 0; i--)
			{
				CBDownloadItemInfo oneItemInfo = callBackDownloadInfoCache.cacheItemInfoList[i];
				if (oneItemInfo != null && CommonUtil.IsStringEqual(oneItemInfo.bundleName, removeBundleName))
				{
					callBackDownloadInfoCache.cacheItemInfoList.RemoveAt(i);
					break;
				}
			}
		}
		// The set is filled again by later AcceptRequest calls; after clearing, Unity unloads
		// assets nothing references and a full GC runs.
		changeSceneRemoveBundleSet.Clear();//清掉待删除的中转集合
		Resources.UnloadUnusedAssets();//卸载不再使用的资源
		System.GC.Collect();//GC
	}
	/// <summary>
	/// Entry point for a prepared request; only a request that CheckCanStartNewDownload lets
	/// through is counted and queued.
	/// </summary>
	public void AcceptRequest(DownloadInfo downloadInfo)
	{
		if (downloadInfo == null)
		{
			return;
		}
		if (!CheckCanStartNewDownload(downloadInfo))
		{
			return;
		}
		//内存占用优化，如果只是为加载大厅资源，在场景切换后清掉这些资源
		if (FileMapping.UseTinyFileMapping)
		{
			// With the tiny file mapping, a Hall bundle is marked for unloading at the next
			// ClearScene unless its id is one of the three kept by IsInIgnoreMemoryFreeList.
			if (downloadInfo.fileType == FileType.Hall)
			{
				//过滤情形一，如果是
				if (!IsInIgnoreMemoryFreeList(downloadInfo.fileId))
				{
					changeSceneRemoveBundleSet.Add(downloadInfo.bundleName);
				}
			}
		}
		//统计下载总量
		totalDownloadCounter++;
		InsertSort(pendingDownloadInfoQueue, downloadInfo);
	}

	/// <summary>
	/// Lists the Hall file ids whose bundles stay loaded across scene changes.
	/// </summary>
	static bool IsInIgnoreMemoryFreeList(int fileId)
	{
		return fileId == FileMappingStatic.Hall_SceneRoot_Hall_prefab ||
					fileId == FileMappingStatic.Hall_UIRoot_Hall_prefab ||
					fileId == FileMappingStatic.Dll_HallDll_bytes;
	}

	//该请求需要目录文件检测版本，如果请求带检测无法直接使用而尽量使用缓存机制.资源文件回调只有成功失败两种状态
	public static bool AcceptRequest(int fileId, FileType fileType, DelegateDownloadCallBack callback)
	{
		// Id 0 and ids with no mapped file name are rejected with false and never reach the queue
		// or the callback.
		if (fileId == 0)
		{
			return false;
		}
		String mapFileName = FileMapping.Instance.GetMapFileName(fileId, fileType);
		if (string.IsNullOrEmpty(mapFileName))
		{
			return false;
		}
		// Requests built here always get normal priority; true only means the request was handed
		// on, since it may be answered at once, merged or queued.
		DownloadInfo downloadInfo = new DownloadInfo(fileId, fileType, (int)LoadingPriority.LoadingPriority_normal, callback, mapFileName);
		Instance.AcceptRequest(downloadInfo);
		return true;
	}

	/// <summary>
	/// Keeps the list in descending priority: the new entry goes before the first one whose
	/// priority is not higher. For priorities [5, 3, 1] a new 3 lands at index 1, ahead of the
	/// older 3, giving [5, 3new, 3, 1]; a new 0 is appended.
	/// </summary>
	private void InsertSort(List<DownloadInfo> downloadInfoList, DownloadInfo newOne)
	{
		if (newOne == null)
		{
			return;
		}
		int count = downloadInfoList.Count;
		for (int downloadCount = 0; downloadCount < count; downloadCount++)
		{
			DownloadInfo info = downloadInfoList[downloadCount];
			if (newOne.priority >= info.priority)
			{
				//执行插入
				downloadInfoList.Insert(downloadCount, newOne);
				return;
			}
		}
		downloadInfoList.Add(newOne);
	}
	/// <summary>
	/// Returns true only for a bundle that is neither loaded, queued nor downloading.
	/// </summary>
	private bool CheckCanStartNewDownload(DownloadInfo downloadInfo)
	{
		if (downloadInfo == null)
		{
			return false;
		}
		//检查已经下载
		AssetBundle assetBundle = GetAssetBundleByName(downloadInfo.bundleName);
		// A loaded bundle is answered synchronously with success, inside the caller's
		// AcceptRequest, and nothing is counted or queued.
		if (assetBundle != null)
		{
			try
			{
				if (downloadInfo.callback != null)
				{
					downloadInfo.callback(true, assetBundle, downloadInfo.callBackParameter);
				}
			}
			catch (Exception e)
			{
				GuiTextDebug.LogError("==>[Callback Exception] " + e.ToString(), true);
			}
			return false;
		}

		//合并在同一个下载中的相同资源以及等待下载中的资源
		//pendingDownloadInfoQueue扫描【
		int pendingCounter = pendingDownloadInfoQueue.Count;
		// A request for a bundle already queued or running is parked in pendingCallBackQueue;
		// OnUpdate fires it with the result of the first request for that name.
		for (int counter = 0; counter < pendingCounter; counter++)
		{
			DownloadInfo oneDownloadInfo = pendingDownloadInfoQueue[counter];
			if (oneDownloadInfo != null && CommonUtil.IsStringEqual(oneDownloadInfo.bundleName, downloadInfo.bundleName))
			{
				pendingCallBackQueue.Add(downloadInfo);
				return false;
			}
		}
		//downloadingBundleDict扫描】
		if (downloadingBundleDict.ContainsKey(downloadInfo.bundleName))
		{
			pendingCallBackQueue.Add(downloadInfo);
			return false;
		}
		return true;
	}
	/// <summary>
	/// Builds the local URL from the platform, the file type folder and the bundle name; platforms
	/// not listed get an empty string.
	/// </summary>
	private string GetDownloadUrl(DownloadInfo downloadInfo)
	{
		String downloadUrl = String.Empty;
		if (downloadInfo == null)
		{
			return downloadUrl;
		}
		String fileName = downloadInfo.bundleName;
		bool bUseFilePathSchemeIn6 = false;
		//web平台
		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
			Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			// Web players read from next to the data path, without a file scheme.
			downloadUrl = Application.dataPath + "/" + (downloadInfo.fileType).ToString() + "/" + fileName;
		}
		//editor 为调试模式
		else if (Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.OSXEditor)
		{
			if (bUseFilePathSchemeIn6)
			{
				downloadUrl = Application.dataPath + "/../../BuildVersion/" + editorPlatform + "/NoneVersion/" + (downloadInfo.fileType).ToString() + "/" + fileName;
			}
			else
			{
				// In the editor the bundle comes from a BuildVersion tree two levels above the
				// data folder, under the platform chosen in Awake and a NoneVersion folder.
				downloadUrl = "file://" + Application.dataPath + "/../../BuildVersion/" + editorPlatform + "/NoneVersion/" + (downloadInfo.fileType).ToString() + "/" + fileName;
			}
		}
		//单机内测调试程序
		else if (Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			if (bUseFilePathSchemeIn6)
			{
				downloadUrl = Application.dataPath + "/../" + (downloadInfo.fileType).ToString() + "/" + fileName;
			}
			else
			{
				// Standalone players read the type folder one level above the data folder.
				downloadUrl = "file://" + Application.dataPath + "/../" + (downloadInfo.fileType).ToString() + "/" + fileName;
			}
		}
		//iPhone Player
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			downloadUrl = "file://" + Application.dataPath + "/" + (downloadInfo.fileType).ToString() + "/" + fileName;
		}
		//andriod Player
		else if (Application.platform == RuntimePlatform.Android)
		{
			// On Android the file scheme is added only when CommonUtil.usePersistentDataPath is
			// set, and the path includes CommonUtil.resSubPath.
			downloadUrl = (CommonUtil.usePersistentDataPath ? "file://" : string.Empty) + CommonUtil.loadDataPath + CommonUtil.resSubPath + "/" + (downloadInfo.fileType).ToString() + "/" + fileName;
		}
		return downloadUrl;
	}
	private void AsyncDataReadCallback(IAsyncResult ar)
	{
		AsyncDownloadObject stateObject = (AsyncDownloadObject)ar.AsyncState;
		FileStream fs = stateObject.fs;
		try
		{
			stateObject.state = AsyncDownloadDataState.DownloadDataState_Completed;
		}
		catch (Exception e)
		{
			stateObject.state = AsyncDownloadDataState.DownloadDataState_Failed;
			GuiTextDebug.LogError(e.ToString(), true);
		}
		fs.Close();
		fs.Dispose();
	}
	// 开始下载的逻辑
	IEnumerator Downloading(DownloadInfo downloadInfo)
	{
		WWW www = null;
		int fileSize = 0;
		AssetBundle assetBundle = null;
		string errorStr = string.Empty;
		String bundleName = downloadInfo.bundleName;
		AsyncDownloadObject asyncStateObject = null;
		AssetBundleCreateRequest assetBundleCreateRequest = null;
		bool isApplicationDataUnderChinesePath = false;
		//如果存在本地文件使用本地文件，否则从资源服务器
		string url = string.Empty;
		// A local copy, if IsLocalFileExist reports one, wins over the server; bDownloadFromHttp
		// records which source was used so that only server downloads are cached later.
		if (downloadInfo.IsLocalFileExist())
		{
			url = GetDownloadUrl(downloadInfo);
			downloadInfo.bDownloadFromHttp = false;
		}
		else
		{
			url = this.resHttpServerUrl + CommonUtil.resSubPath + "/" + downloadInfo.fileType.ToString() + "/" + bundleName;
			url = url.Replace('\\', '/');
			// Backslashes become slashes and spaces become %20 so the path fits in a URL; no other
			// characters are changed.
			url = url.Replace(" ", "%20");
			downloadInfo.bDownloadFromHttp = true;
		}

		GuiTextDebug.Log("==>[Download Begin] " + bundleName + ", at url: " + url, true);
		//在下载列表中，便于计算下载进度
		DownloadingBundleInfo downloadingBundleInfo = new DownloadingBundleInfo();
		downloadingBundleInfo.downloadInfo = downloadInfo;
		// Registered before the request starts so later requests for this name are merged and
		// progress counts it; the indexer overwrites any entry already under the name.
		downloadingBundleDict[bundleName] = downloadingBundleInfo;

		try
		{
			// Counted before the coroutine's first yield, which lets OnUpdate keep to the cap
			// within a single frame.
			curDownloadThread++;
			//web平台
			if (Application.platform == RuntimePlatform.OSXWebPlayer ||
				Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				www = new WWW(url);
				downloadingBundleInfo.www = www;
			}//Editor平台
			else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				//数据安全考虑下载本地机器运行时强制必须是文件
				if (isApplicationDataUnderChinesePath)
				{
					//改用异步方式读取bundle文件
					if (File.Exists(url))
					{
						FileStream fs = File.OpenRead(url);
						try
						{
							if (fs.CanRead)
							{
								fileSize = (int)fs.Length;
								asyncStateObject = new AsyncDownloadObject(fs, AsyncDownloadDataState.DownloadDataState_Start, fileSize);
								fs.BeginRead(asyncStateObject.buffer, 0, fileSize, new AsyncCallback(AsyncDataReadCallback), asyncStateObject);
							}
							else
							{
								errorStr = "Can't read file ";
							}
						}
						catch (Exception ex)
						{
							fs.Close();
							fs.Dispose();
							errorStr = "Can't read file ";
							GuiTextDebug.LogError(ex.ToString(), true);
						}
					}
					else
					{
						errorStr = "Can't find file ";
					}
				}
				else
				{
					www = new WWW(url);
					downloadingBundleInfo.www = www;
				}
			}//实际安装包版本
			else
			{
				www = new WWW(url);
				downloadingBundleInfo.www = www;
			}
		}
		catch (Exception e)
		{
			if (isApplicationDataUnderChinesePath)
			{
				errorStr = "Can't find file ";
			}
			GuiTextDebug.LogError("==>[Download Exception] " + e.ToString() + ",filename=" + downloadInfo.GetFileName(), true);
		}

		//因为加载unity资源文件并不是进度可视化，连续执行内存需求极大，IOS设备极易崩溃，改为马赛克风格按照进度渐渐渲染
		if (isApplicationDataUnderChinesePath)
		{
			if (string.IsNullOrEmpty(errorStr) && asyncStateObject != null)
			{
				while (asyncStateObject.state == AsyncDownloadDataState.DownloadDataState_Start)
				{
					yield return new WaitForSeconds(0.0033f);
				}

				if (asyncStateObject.state == AsyncDownloadDataState.DownloadDataState_Completed)
				{
					assetBundleCreateRequest = AssetBundle.CreateFromMemory(asyncStateObject.buffer);
					downloadingBundleInfo.assetBundleCreateRequest = assetBundleCreateRequest;
				}
			}

			if (asyncStateObject != null && asyncStateObject.state == AsyncDownloadDataState.DownloadDataState_Completed)
			{
				if (String.IsNullOrEmpty(errorStr))
				{
					yield return assetBundleCreateRequest;
					assetBundle = assetBundleCreateRequest.assetBundle;
				}
			}
			else
			{
				if (String.IsNullOrEmpty(errorStr))
				{
					errorStr = "Can't read file ";
				}
			}
		}
		else
		{
			// Waits for the WWW to finish; error, size and assetBundle are read afterwards, and a
			// null bundle without an error still counts as a failure below.
			yield return www;
			errorStr = www.error;
			fileSize = www.size;
			assetBundle = www.assetBundle;
		}
		// Clamped so the counter cannot go negative and let more downloads start than the cap
		// allows.
		curDownloadThread--;
		if (curDownloadThread < 0)
		{
			curDownloadThread = 0;
		}
		// Counted whether the download failed or succeeded, so progress reaches the total either
		// way.
		totalFinishedCounter++;//下载完成数量
		downloadingBundleDict.Remove(bundleName);
		// Failure covers both an error string and a missing bundle, and its cached result carries
		// the DownloadInfo so OnUpdate can call OnFail and retry. On success the bundle is stored
		// under its name before its result is posted, so CheckCanStartNewDownload answers later
		// requests straight from memory.
		if (!string.IsNullOrEmpty(errorStr) || assetBundle == null)
		{
			GuiTextDebug.LogError("==>[Download Error] " + errorStr + ",filename=" + downloadInfo.GetFileName(), true);
			//过滤掉下载失败依然进行的回调
			callBackDownloadInfoCache.AddCBDownloadItemInfo(downloadInfo.callback, false, bundleName, null, downloadInfo.callBackParameter, downloadInfo);
		}
		else
		{
			//增加下载完成的资源，会在场景切换时移除
			//某种资源会被保持下载成功的内存中，在切换场景时清理
			downloadedDataDict.Add(bundleName, assetBundle);
			GuiTextDebug.Log("==>[Download     OK] " + bundleName + ",size:" + fileSize, true);
			//过滤掉下载失败依然进行的回调
			callBackDownloadInfoCache.AddCBDownloadItemInfo(downloadInfo.callback, true, bundleName, assetBundle, downloadInfo.callBackParameter, downloadInfo);
			//下载文件如果来自http则写入Persistent缓存供重新连接时，快加载
			if (downloadInfo.bDownloadFromHttp)
			{
				try
				{
					//拼装本地Persistent中的文件名
					string fileName = downloadInfo.fileType.ToString() + "\\" + bundleName;
					// fileName keeps its backslash, as in type\bundle, and that form is the key
					// looked up and written to the version XML; only the path on disk uses forward
					// slashes.
					string localFileFullPath = CommonUtil.ConstructLocalPersistentFileFullPath(fileName.Replace('\\', '/'));
					GuiTextDebug.Log("保存文件，" + localFileFullPath, true);
					string closestDir = Path.GetDirectoryName(localFileFullPath);
					GuiTextDebug.Log("==>localFileFullPath:" + localFileFullPath, true);
					GuiTextDebug.Log("==>closestDir:" + closestDir, true);
					//如果不存在，连续创建Dictionary
					if (!Directory.Exists(closestDir))
					{
						// CreateDirectory makes every missing level of the path.
						Directory.CreateDirectory(closestDir);
					}
					// FileMode.Create replaces an existing copy; closing the BinaryWriter in
					// finally also closes the stream.
					FileStream fs = new FileStream(localFileFullPath, FileMode.Create, FileAccess.Write);
					BinaryWriter bw = new BinaryWriter(fs);
					try
					{
						bw.Write(www.bytes);
					}
					finally
					{
						bw.Close();
					}
					bw = null;
					fs = null;
					//写入本地的version.xml文件里
					LocalMd5File();
					// LocalMd5File reloads the XML from disk first, so this file's entry is
					// replaced or added against the current contents; the MD5 and size cover the
					// full downloaded bytes.
					if (localVersionFileInfo.fileMd5Dict.ContainsKey(fileName))
					{
						DetailFileInfo dInfo = localVersionFileInfo.fileMd5Dict[fileName];
						dInfo.md5String = CommonUtil.CreateMD5(www.bytes, 0, www.bytes.Length);
						dInfo.fileSize = www.bytes.Length;
						localVersionFileInfo.fileMd5Dict[fileName] = dInfo;
					}
					else
					{
						localVersionFileInfo.fileMd5Dict.Add(fileName, new DetailFileInfo(CommonUtil.CreateMD5(www.bytes, 0, www.bytes.Length), www.bytes.Length));
					}
					// Any failure while saving or recording is logged and leaves the success
					// already posted unchanged.
					WriteLatestDownloadFilePrint();
				}
				catch (Exception e)
				{
					GuiTextDebug.Log("写入文件失败，" + e.ToString(), true);
				}
			}
		}
		if (www != null)
		{
			www.Dispose();
		}
		yield return 0;
	}
	/// <summary>
	/// 获取总体下载进度，与释放展示
	/// </summary>
	public bool IsDownloading()
	{
		// True while anything is queued or running; results still waiting in the callback cache do
		// not count.
		return pendingDownloadInfoQueue.Count > 0 || downloadingBundleDict.Count > 0;
	}
	public void GetDownloadProgress(ref DownloadProgressInfo progressInfo)
	{
		// A total of zero is treated as one so totalNum is never zero; with nothing requested this
		// reports 0 of 1.
		int calCurTotalCounter = totalDownloadCounter < 1 ? 1 : totalDownloadCounter;
		progressInfo.currentDownloadingProgress = GetCurrentDownloadProgress();
		progressInfo.curDownloadFileType = GetDownloadFileType();
		// Clamped to the total, since finished can exceed it when ResetDownloadCounter runs while
		// downloads are still in flight.
		progressInfo.finishedNum = Mathf.Min(totalFinishedCounter, calCurTotalCounter);
		progressInfo.totalNum = calCurTotalCounter;
	}
	public float GetCurrentDownloadProgress()
	{
		// With nothing requested the progress is complete.
		if (totalDownloadCounter <= 0)
		{
			return 1f;
		}

		float ret = 0;
		Dictionary<String, DownloadingBundleInfo>.Enumerator itEnumerator = downloadingBundleDict.GetEnumerator();
		while (itEnumerator.MoveNext())
		{
			DownloadingBundleInfo downloadInfo = itEnumerator.Current.Value;
			if (downloadInfo != null)
			{
				//改用异步读取之后不依赖于WWW,【这里会定时进行回调】
				if (downloadInfo.www != null)
				{
					ret += downloadInfo.www.progress;
				}
				else if(downloadInfo.assetBundleCreateRequest!=null)
				{
					ret += downloadInfo.assetBundleCreateRequest.progress;
				}
			}
		}
		// Finished downloads count 1 each and running ones their fractional progress: with 4
		// requested, 2 finished and two running at 0.5 and 0.25, the result is (2 + 0.75) / 4 =
		// 0.6875, then clamped to 0..1.
		ret += totalFinishedCounter;
		ret = ret / totalDownloadCounter;
		ret = Mathf.Clamp01(ret);
		return ret;
	}
	public void ResetDownloadCounter()
	{
		totalDownloadCounter = 0;
		totalFinishedCounter = 0;
	}
	public FileType GetDownloadFileType()
	{
		// Reports the type of the first running download in dictionary enumeration order, or Hall
		// when none is running.
		Dictionary<String, DownloadingBundleInfo>.Enumerator itEnumerator = downloadingBundleDict.GetEnumerator();
		while (itEnumerator.MoveNext())
		{
			DownloadingBundleInfo downloadInfo = itEnumerator.Current.Value;
			if (downloadInfo != null && downloadInfo.downloadInfo != null)
			{
				return downloadInfo.downloadInfo.fileType;
			}
		}
		return FileType.Hall;
	}
	public bool NeedShowDownloadBox()
	{
		//已经下载完成了所有的
		if (downloadingBundleDict.Count == 0)
		{
			return false;
		}
		//还有资源正在下载						
		return false;
	}
	/// <summary>
	/// 获取已经下载资源，供内部游戏展示相关资源使用。
	/// </summary>
	/// <param name="fileId">资源编号</param>
	/// <param name="fileType">资源类型</param>
	/// <returns></returns>
	public AssetBundle GetAssetBundleByIdType(int fileId, FileType fileType)
	{
		String bundleName = string.Empty;
		// Resolves the bundle name through FileMapping; an unmapped id or a bundle not yet loaded
		// gives null.
		FileMapItem fileMapItem = FileMapping.Instance.GetFileMapItem(fileId, fileType);
		if (fileMapItem != null)
		{
			bundleName = fileMapItem.bundleName;
		}
		if (string.IsNullOrEmpty(bundleName))
		{
			return null;
		}
		AssetBundle assetBundle = null;
		if (downloadedDataDict.TryGetValue(bundleName, out assetBundle))
		{
			return assetBundle;
		}
		return null;
	}
	public void RemoveAssetBundleByIdType(int fileId, FileType fileType)
	{
		String bundleName = string.Empty;
		FileMapItem fileMapItem = FileMapping.Instance.GetFileMapItem(fileId, fileType);
		if (fileMapItem != null)
		{
			bundleName = fileMapItem.bundleName;
		}
		if (string.IsNullOrEmpty(bundleName))
		{
			return;
		}
		// Unload(false) frees the bundle's own data but leaves objects already loaded from it in
		// memory.
		AssetBundle assetBundle = GetAssetBundleByIdType(fileId, fileType);
		if (assetBundle != null)
		{
			downloadedDataDict.Remove(bundleName);
			assetBundle.Unload(false);
		}
	}
	public AssetBundle GetAssetBundleByName(String name)
	{
		AssetBundle assetBundle = null;
		if (downloadedDataDict.TryGetValue(name, out assetBundle))
		{
			return assetBundle;
		}
		return null;
	}
	public void RemoveAssetBundleByName(String name)
	{
		// Used by ClearScene; a name that is not loaded is ignored.
		AssetBundle assetBundle = GetAssetBundleByName(name);
		if (assetBundle != null)
		{
			downloadedDataDict.Remove(name);
			assetBundle.Unload(false);
		}
	}
	/// <summary>
	/// Stops every running Downloading coroutine and unloads each stored bundle with Unload(false).
	/// </summary>
	public void OnExit()
	{
		//停止线程的同时，删除线程资源
		StopAllCoroutines();
		Dictionary<String, AssetBundle>.Enumerator enumerator = downloadedDataDict.GetEnumerator();
		while (enumerator.MoveNext())
		{
			var item = enumerator.Current;
			if (item.Value != null)
			{
				item.Value.Unload(false);
			}
		}
	}
	private void LocalMd5File()
	{
		// Cleared first so the dictionary holds only what the file on disk contains; with no file
		// it stays empty and the next write starts from just the current entry.
		localVersionFileInfo.fileMd5Dict.Clear();
		string filePath = CommonUtil.ConstructLocalPersistentFileFullPath(BundleStaticDefines.fileVersionPrintXmlName);
		if (File.Exists(filePath))
		{
			XmlDocument newXmlDoc = new XmlDocument();
			// A null XmlResolver keeps external resources named by the document from being
			// fetched.
			newXmlDoc.XmlResolver = null;
			StreamReader sr = new StreamReader(filePath);
			try
			{
				newXmlDoc.LoadXml(sr.ReadToEnd());
				ReadVersionMd5FileToDict(newXmlDoc, localVersionFileInfo);
			}
			finally
			{
				sr.Close();
			}
			sr = null;
			newXmlDoc = null;
		}
	}
	private void ReadVersionMd5FileToDict(XmlDocument xd, VersionFileInfo versionFileInfo)
	{//xml文档的根节点下一级节点是List，再往下每一个是一个[FileVersion]
		// Expects a FileVersionPrint root with a version attribute and File children carrying path
		// and md5, with a missing size stored as an empty string. A repeated path makes
		// Dictionary.Add throw, which ends the load.
		XmlNode versionPrintNode = xd.SelectSingleNode("FileVersionPrint");
		versionFileInfo.versionNum = versionPrintNode.Attributes["version"].Value;
		XmlNodeList fileNodes = versionPrintNode.SelectNodes("File");
		int fileCounter = fileNodes.Count;
		for (int counter = 0; counter < fileCounter; counter++)
		{
			versionFileInfo.fileMd5Dict.Add(fileNodes[counter].Attributes["path"].Value,
				new DetailFileInfo(fileNodes[counter].Attributes["md5"].Value,
					fileNodes[counter].Attributes["size"] == null ? string.Empty : fileNodes[counter].Attributes["size"].Value));
		}
	}
	private void WriteLatestDownloadFilePrint()
	{
		// An empty dictionary writes nothing, leaving any existing file untouched.
		if (localVersionFileInfo.fileMd5Dict.Count == 0)
		{
			return;
		}
		//次文件在加载该文件时更改
		try
		{
			string localFilePath = CommonUtil.ConstructLocalPersistentFileFullPath(BundleStaticDefines.fileVersionPrintXmlName);
			// UTF-8 without a byte order mark; the layout written here is the one
			// ReadVersionMd5FileToDict reads back.
			UTF8Encoding utf8 = new UTF8Encoding(false);
			XmlTextWriter xmlWriter = new XmlTextWriter(localFilePath, utf8); // 用UTF8格式编码
			try
			{
				xmlWriter.Formatting = Formatting.Indented;
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("FileVersionPrint");
				xmlWriter.WriteAttributeString("version", localVersionFileInfo.versionNum);
				xmlWriter.WriteComment("此文件是自动生成，擅自修改可能无法进入游戏！！！");
				Dictionary<string, DetailFileInfo>.Enumerator enumerator = localVersionFileInfo.fileMd5Dict.GetEnumerator();
				while (enumerator.MoveNext())
				{
					xmlWriter.WriteStartElement("File");
					xmlWriter.WriteAttributeString("path", enumerator.Current.Key);
					xmlWriter.WriteAttributeString("md5", enumerator.Current.Value.md5String);
					xmlWriter.WriteAttributeString("size", enumerator.Current.Value.fileSize.ToString());
					xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteEndElement();
				xmlWriter.Flush();
			}
			finally
			{
				// Closing in finally releases the file even when a write fails; the exception is
				// still caught and logged below.
				xmlWriter.Close();
			}
			xmlWriter = null;
		}
		catch (Exception e)
		{
			GuiTextDebug.LogError("回写本地Local文件失败," + e.ToString(), true);
		}
	}
}
