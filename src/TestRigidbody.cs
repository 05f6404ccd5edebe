/*
 * Physics test harness driven by inspector toggles: Update polls each bool flag, clears it so its
 * action runs once, and applies impulses, resets or spin settings to the attached rigidbody.
 * FixedUpdate applies continuous rotation or torque while their flags stay on, and a collision
 * restores a moderate angular drag.
 */
using UnityEngine;

public class TestRigidbody : MonoBehaviour
{

    /// <summary>
    /// Aim point for the combined launch; only its localPosition is read.
    /// </summary>
    public Transform targetTrans;
    public Transform resetTrans;
    public bool doAddForce = false;
    public Vector3 force = new Vector3(8, 50, 8);
    public ForceMode forceMode = ForceMode.Impulse;
    public bool doRotate = false;
    public Vector3 eulerAngleVelocity = new Vector3(0, 500, 0);
    public bool doTorque = false;
    public Vector3 torque = new Vector3(0, 200, 0);
    public ForceMode torqueForceMode;
    public bool doAddForceAtPos = false;
    public bool doAddBothForce = false;
    public Vector3 forceAtPos = new Vector3(0, 50, 0);
    public Vector3 posOfForce = new Vector3(80, 0, 0);
    public float upDist = 4;
    public ForceMode forceAtPosForceMode = ForceMode.Impulse;
    public bool doResetPos = false;
    public float distRate = 2f;

    /// <summary>
    /// The flags are checked in a fixed order, so if doResetPos is set in the same frame as
    /// doAddBothForce, the reset runs afterwards and puts the body back.
    /// </summary>
    void Update()
    {
        if (doAddBothForce)
        {
            doAddBothForce = false;

            // Teleporting and zeroing both velocities first makes every launch start from rest at
            // the same spot.
            transform.localPosition = this.resetTrans.localPosition;
            rigidbody.useGravity = false;
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            Vector3 distTowards = this.targetTrans.localPosition - transform.localPosition;
            // Forcing y non-negative keeps the launch level or upward even when the target is
            // lower, e.g. a target offset (4,-2,0) becomes (4,2,0).
            distTowards.y = Mathf.Abs(distTowards.y);


            rigidbody.useGravity = true;
            // The impulse is the offset times distRate: (4,2,0) with distRate 2 gives (8,4,0).
            rigidbody.AddForce(distTowards * distRate, ForceMode.Impulse);

            rigidbody.useGravity = true;
            this.rigidbody.angularDrag = 0f;

            // This always uses Impulse, not forceAtPosForceMode; posOfForce is treated as a world
            // position, so its offset from the centre of mass adds spin.
            rigidbody.AddForceAtPosition(this.forceAtPos, this.posOfForce, ForceMode.Impulse);
        }

        if (this.doResetPos)
        {
            this.doResetPos = false;

            transform.localPosition = this.resetTrans.localPosition;
            rigidbody.useGravity = false;
            // A huge angular drag makes any spin die out at once while the body waits at the reset
            // point.
            this.rigidbody.angularDrag = float.MaxValue;
        }

        if (this.doAddForce)
        {
            this.doAddForce = false;

            this.rigidbody.useGravity = true;
            this.rigidbody.AddForce(this.force, this.forceMode);
        }

        if (this.doAddForceAtPos)
        {
            this.doAddForceAtPos = false;

            this.rigidbody.useGravity = true;
            this.rigidbody.angularDrag = 0f;


            this.rigidbody.AddForceAtPosition(this.forceAtPos, this.posOfForce, this.forceAtPosForceMode);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Replaces the zero or huge drag set by the launches and reset, so spin decays after
        // landing.
        this.rigidbody.angularDrag = 1f;
    }

    private void FixedUpdate()
    {
        if (this.doRotate)
        {
            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so with 500 degrees per
            // second and a 0.02 s step the body turns 10 degrees per step.
            Quaternion deltaRotation = Quaternion.Euler(this.eulerAngleVelocity * Time.deltaTime);
            rigidbody.MoveRotation(rigidbody.rotation * deltaRotation);
        }

        if (this.doTorque)
        {
            // Unlike the Update flags, doTorque is not cleared, so torque is added every physics
            // step while it stays on.
            rigidbody.AddTorque(this.torque, this.torqueForceMode);
        }
    }
}
