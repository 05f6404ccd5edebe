/*
 * Tracks batch progress as finished and total counts plus the current file's fraction.
 */
using UnityEngine;


public class DownloadProgressInfo
{
	public FileType curDownloadFileType;
	public int totalNum;
	public int finishedNum;
	public float currentDownloadingProgress;

	public override string ToString ()
	{
		return string.Format ("[{0:d}-{1:F}% / {2:d}]", finishedNum,  currentDownloadingProgress * 100,  totalNum);
	}

	public bool IsFullDownload()
	{
		return finishedNum == totalNum;
	}

	public float GetTotalRatio()
	{
		// With 2 of 4 finished and current 0.5, this gives 0.625, and a zero total reports 1.
		if (totalNum == 0) {
			return 1;
		} else {
			return (finishedNum + currentDownloadingProgress)/totalNum;
		}
	}
}
