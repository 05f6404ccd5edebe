// Stand-in for the hall's own code (HallDll.bytes): the component that the loader adds to
// GameObject_Global once the hall DLL is loaded. It only says that it has started.
using UnityEngine;

public class UICtrlAfterUpgradeLoader : MonoBehaviour
{
    void Start()
    {
        Debug.Log("UICtrlAfterUpgradeLoader started: the hall takes over");
    }
}
