/*
 * Shows a second splash object for duration seconds, but only when config/Operator's bundleflag in
 * the XML asset is "chinanet". Update hides it when the countdown ends.
 */
using UnityEngine;
using System.Xml;
public class SecondSplash : MonoBehaviour {
    public TextAsset operatorChannelConfig;
    public GameObject objSecondSplash;
    public float duration = 2f;
    float cdTimer = -1f;

    void Awake()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(operatorChannelConfig.text);
        XmlNode operatorNode = doc.SelectSingleNode("config/Operator");
        string bundleflag = operatorNode.Attributes["bundleflag"].Value;
        if (bundleflag != "chinanet")
        {
            // 小包都先不显示了
            objSecondSplash.SetActive(false);
            cdTimer = -1f;
        }
        else
        {
            objSecondSplash.SetActive(true);
            cdTimer = duration;
        }
    }

	// Update is called once per frame
	public void Update () {
        // A timer of -1 means there is no countdown. The frame that pushes the timer below zero
        // hides the object.
        if (cdTimer > 0f)
        {
            cdTimer -= Time.deltaTime;
            if (cdTimer < 0f)
            {
                objSecondSplash.SetActive(false);
            }
        }
	}
}
