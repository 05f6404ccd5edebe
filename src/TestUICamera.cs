using UnityEngine;

/// <summary>
/// Mirrors the UI camera's selected object so it shows in the inspector.
/// </summary>
public class TestUICamera : MonoBehaviour
{
    public GameObject globalObj = null;

    // Use this for initialization
    void Start()
    {
        this.globalObj = UICamera.selectedObject;
    }

    // Update is called once per frame
    void Update()
    {
        this.globalObj = UICamera.selectedObject;
    }
}
