/*
 * Holds each file's md5 and size, and a version string with a dictionary keyed by relative path.
 * UpdateGameVersion fills these from XML, compares them and writes them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetailFileInfo
{
 
	public string md5String;
	public int fileSize;
	private DetailFileInfo(){}
	/// <summary>
	/// An empty or non-numeric size string leaves fileSize at 0, because TryParse sets its output
	/// to 0 on failure.
	/// </summary>
	public DetailFileInfo(string md5,string sizeStr)
	{
		md5String = md5;
		fileSize = 0;
		int.TryParse (sizeStr,out fileSize);
	}
	public DetailFileInfo(string md5, int size)
	{
		md5String = md5;
		fileSize = size;
	}
}
public class VersionFileInfo
{
	public string versionNum;
	public Dictionary<string,DetailFileInfo> fileMd5Dict = new Dictionary<string,DetailFileInfo>(100);
}
