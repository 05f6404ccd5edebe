/*
 * Runs startup: sets the data paths, hides the login UI, loads the two config text assets, then
 * starts the update progress UI, which calls OnFinishDownloadData back. From there a chain of
 * download callbacks runs in a fixed order: the file mapping XML, then the localization XML chosen
 * by the current language, then the hall DLL. The DLL's bytes are passed one by one through a
 * native routine, loaded as an assembly, and a type from it is attached to a global object. Each
 * step starts only inside the previous callback's success branch, so a failed download stops the
 * chain without any message.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
public class EntryLoaderManager : MonoBehaviour
{
    public GameObject objLoginRoot;

    public UIUpdateProgress uiUpdateProgress;
    public TextAsset loginUpdateConfig;
    public TextAsset operatorChannelConfig;
    [DllImport("ralnolor", CharSet = CharSet.Unicode)]  
    private static extern char Decrypt(char a); 
    /// <summary>
    /// Holds the login update and channel settings loaded in Start, which CanFileTypeUpdateAtLogin
    /// reads later.
    /// </summary>
    GameConfig gameConfig = new GameConfig();

    // Use this for initialization
    void Start()
    {
		GuiTextDebug.Log("EntryLoaderManager-Start",true);

        // Points into the packaged data folder inside the Android APK; this is set on every
        // platform.
        CommonUtil.dataPath = "jar:file://" + Application.dataPath + "!/assets/bin/Data/";
		CommonUtil.persistentDataPath = Application.persistentDataPath + "/";
		GuiTextDebug.Log("persistentDataPath ---->" + CommonUtil.persistentDataPath,true);
		GuiTextDebug.Log("dataPath ---->" + CommonUtil.dataPath,true);

        // The login UI stays hidden until OnFinishDownloadData shows it after the update.
        objLoginRoot.SetActive(false);

        //Load Login Update Config
        gameConfig.LoadLoginUpdateConfig(loginUpdateConfig);

        //Load Operator Channel Config
        gameConfig.LoadOperatorChannelConfig(operatorChannelConfig);
		
		if(Application.platform == RuntimePlatform.Android)
		{
			GuiTextDebug.Log("Begin Download Data And Check Version",true);
			DoDownloadData();
			try
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity") ;
				// Asks the Android activity to check the APK version with the channel ID and
				// flags; any exception is logged and startup continues.
				jo.Call("CheckTommyApkVersion",BundleStaticDefines.operatorChannelID,BundleStaticDefines.operatorChannelFlag,BundleStaticDefines.operatorContentFlag);
			}
			catch(Exception e)
			{
				GuiTextDebug.Log("CheckVersion exception=" + e.ToString(),true);
			}
			GuiTextDebug.Log("End Download Data And Check Version",true);
		}
		else
		{
			DoDownloadData();
		}

        LocalizationManager.SCreate();
        FileMapping.SCreate();

    }

    public void OnApkMsg_ReturnCheckVersionResult(string result)
    {
    }


    void DoDownloadData()
    {
        // Gives the update component a reference back to this manager before it is initialised and
        // shown.
        uiUpdateProgress.updateVersion.entryLoaderManager = this;
        uiUpdateProgress.OnInit();
        uiUpdateProgress.EnabelShow(true);
    }

    public void OnFinishDownloadData()
    {
        GuiTextDebug.Log("EntryLoaderManager.OnFinishDownloadData ",true);
        // 自动更新界面后，显示出登录UI界面
        objLoginRoot.SetActive(true);

        // Requests the file mapping XML at the highest shared priority, passing its file name as
        // the callback parameter.
        DownloadInfo downloadInfo = new DownloadInfo(BundleStaticDefines.fileMappingFileId, BundleStaticDefines.normalXmlBundleName,FileType.Xml,(int)LoadingPriority.LoadingPriority_highestShare,
                                                        new DelegateDownloadCallBack(DownloadCallBack_LoadFileMapping),BundleStaticDefines.fileMappingFileName);
        DownloadRequestManager.Instance.AcceptRequest(downloadInfo);
    }

    void DownloadCallBack_LoadFileMapping(bool isSuccess,AssetBundle bundle,object callBackParameter)
    {
        if(isSuccess)
        {
            Debug.Log("DownloadCallBack_LoadFileMapping");
            string fileName = callBackParameter as string;
            // Cuts the name at its first dot to get the asset name, so "mapping.xml" becomes
            // "mapping" and "a.b.xml" becomes "a".
            fileName = fileName.Substring(0,fileName.IndexOf("."));
            TextAsset ta = bundle.Load(fileName,typeof(TextAsset)) as TextAsset;
            FileMapping.Instance.LoadXml(ta);

            //Then Load Localization Files;
            int resID = FileMappingStatic.Xml_localization_interface_cn_xml;
            if(LocalizationManager.curLanguage == LanguageType.E_LanguageType_EN)
            {
                resID = FileMappingStatic.Xml_localization_interface_en_xml;
            }

            DownloadRequestManager.AcceptRequest(resID,FileType.Xml,new DelegateDownloadCallBack(DownloadCallBack_LoadLocalization));
        }
    }

    void DownloadCallBack_LoadLocalization(bool isSuccess,AssetBundle bundle,object callBackParameter)
    {
        if(isSuccess)
        {
            Debug.Log("DownloadCallBack_LoadLocalization");
            // The localization must be loaded before the hall DLL is requested.
            LocalizationManager.Instance.LoadAllLocalizationInfo(bundle);

            //Then Load Hall Dll;
            DownloadRequestManager.AcceptRequest(FileMappingStatic.Dll_HallDll_bytes,FileType.Dll,new DelegateDownloadCallBack(DownloadCallBack_LoadHallDll));
        }
    }

    void DownloadCallBack_LoadHallDll(bool isSuccess,AssetBundle bundle,object callBackParameter)
    {
		if(isSuccess)
        {
            string resName = (string)callBackParameter;
            Debug.Log("DownloadCallBack_LoadHallDll,resName=" + resName);
			
			//处理解密
			TextAsset ta = bundle.Load(resName) as TextAsset;
			byte[] dllBytes = new byte[ta.bytes.Length];
			Buffer.BlockCopy(ta.bytes,0,dllBytes,0,dllBytes.Length );
			for(int i = 0; i< dllBytes.Length; i ++)
			{
				// Each byte is widened to a char, passed through Decrypt, and cut back to its low
				// 8 bits by the byte cast.
				dllBytes[i] = (byte)Decrypt((char)dllBytes[i]);
			}

			System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(dllBytes);
            // Looks up UICtrlAfterUpgradeLoader by name with no namespace; adding it to
            // GameObject_Global hands control to the hall code.
            System.Type type = assembly.GetType("UICtrlAfterUpgradeLoader");
			GuiTextDebug.Log(type.Name,true);
            GameObject gameObject = GameObject.Find("GameObject_Global");
            gameObject.AddComponent(type);

            //mono will destroy later
            Destroy(this.gameObject,1);
        }
    }

    public bool CanFileTypeUpdateAtLogin(string strFileType)
    {
        // Answers from the config that Start loaded.
        return gameConfig.CanFileTypeUpdateAtLogin(strFileType);
    }

}
