/*
 * Shows the download progress of an UpdateGameVersion on optional labels and sliders, and
 * null-checks each one so any can be left unassigned. EnabelShow resets the widgets and either
 * puts the panel at its parent's origin or moves it 10000 units away. While the panel is shown,
 * Update polls updateVersion every frame. OnInit forwards to updateVersion.OnInit, which starts
 * the whole version check, so updateVersion must be assigned before it is called.
 */
using UnityEngine;

public class UIUpdateProgress : MonoBehaviour {
    public UpdateGameVersion updateVersion;
    public UILabel labelCurFileProgress;
    public UILabel labelTotalProgress;
    public UILabel labelTotalDownloadBytes;

    public UISlider sliderCurFileProgress;
    public UISlider sliderTotalFileProgress;
    
    private bool enableShow;

    void Start()
    {
        // Only the byte label is cleared here; the percent labels and sliders are reset in
        // EnabelShow.
        if (labelTotalDownloadBytes != null)
        {
            labelTotalDownloadBytes.text = string.Empty;
        }
    }

    public void EnabelShow(bool isEnable)
    {
        enableShow = isEnable;
        if (isEnable)
        {
            if (labelCurFileProgress != null)
            {
                labelCurFileProgress.text =string.Empty;
            }

            if (labelTotalProgress != null)
            {
                labelTotalProgress.text = string.Empty;
            }

            if (sliderCurFileProgress != null)
            {
                sliderCurFileProgress.value = 0;
            }

            if (sliderTotalFileProgress != null)
            {
                sliderTotalFileProgress.value = 0;
            }
            transform.localPosition = Vector3.zero;
        }
        else
        {
            // The panel is moved 10000 units along x to hide it. Update still runs, but it returns
            // early because enableShow is false.
            transform.localPosition = new Vector3(10000, 0, 0);
        }
    }
    public void OnInit()
    {
        updateVersion.OnInit();
    }

    void Update()
    {
        if (!enableShow)
        {
            return;
        }

        if (sliderCurFileProgress != null)
        {
            sliderCurFileProgress.value =updateVersion. GetCurDownloadProgress();
        }

        if (labelCurFileProgress != null)
        {
            // The cast truncates rather than rounds, so 0.999 shows 99% and 100% appears only when
            // progress reaches 1.
            labelCurFileProgress.text =string.Format("{0:D}%",  (int)(updateVersion.GetCurDownloadProgress()*100));
        }

        if (sliderTotalFileProgress != null)
        {
            sliderTotalFileProgress.value = updateVersion.GetTotalDownloadProgress();
        }

        if (labelTotalProgress != null)
        {
            labelTotalProgress.text =string.Format("{0:D}%",  (int)(updateVersion.GetTotalDownloadProgress()*100));
        }
        if (labelTotalDownloadBytes != null)
        {
            // Stays empty until a download has begun, so nothing shows when there is nothing to
            // fetch.
            labelTotalDownloadBytes.text =   updateVersion.GetTotalDownloadBytesInfo();
        }



     }	
}
