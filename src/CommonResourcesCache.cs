/*
 * Unity component that returns its serialized audio clip and text asset through plain getters.
 */
using UnityEngine;

public class CommonResourcesCache : MonoBehaviour {
	public AudioClip audioClipMuiscBG;
	public TextAsset textCache;

	public AudioClip GetAudioClip(){
		return this.audioClipMuiscBG;
	}

	public TextAsset GetTextAsset(){
		return this.textCache;
	}
}
