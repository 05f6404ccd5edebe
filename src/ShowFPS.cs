/*
 * Unity component exposing two editable float fields with defaults 24 and 14.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
	public float leftYHeight = 24.0f;
	public float leftYOffset = 14.0f;

}
