// Stand-ins for two engine plug-ins the scripts use: NGUI's UILabel, UISlider and UICamera (a label's
// text, a slider's value, the UI camera's selected object) and SmoothMoves' BoneAnimation, which
// remembers the clip it was told to play.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UICamera : MonoBehaviour
{
    static public GameObject selectedObject;
}

namespace SmoothMoves
{
    public class BoneAnimation : MonoBehaviour
    {
        string playingClip;

        public void Play(string clipName)
        {
            playingClip = clipName;
        }

        public bool IsPlaying(string clipName)
        {
            return playingClip == clipName;
        }
    }
}
