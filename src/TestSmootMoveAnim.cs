/*
 * Plays a named clip on demand either through the legacy Animation component or through a
 * SmoothMoves bone animation, triggered by inspector flags that reset after one use.
 */
using UnityEngine;

public class TestSmootMoveAnim : MonoBehaviour
{
    public SmoothMoves.BoneAnimation boneAnim = null;
    public bool doSMPlay = false;
    public bool doAnimPlay = false;
    public string animName = "Smile";

    // Use this for initialization
    void Start()
    {
        // This replaces any inspector-assigned value, so the bone animation must be on the same
        // GameObject.
        this.boneAnim = this.gameObject.GetComponent<SmoothMoves.BoneAnimation>();
    }

    // Update is called once per frame
    void Update()
    {
        if (this.doAnimPlay)
        {
            this.doAnimPlay = false;
            // This goes through the legacy animation component, not boneAnim.
            this.animation.Play(this.animName);
        }

        if (this.doSMPlay)
        {
            this.doSMPlay = false;
            this.boneAnim.Play(this.animName);
        }
    }
}
