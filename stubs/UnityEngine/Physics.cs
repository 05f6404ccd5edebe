// Stand-in for the engine's Rigidbody, Collision and legacy Animation. The body has unit mass and is
// not simulated: impulse modes change its velocities at once, force modes by one fixed step.
// Animation remembers the clip it was told to play.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float angularDrag = 0.05f;
        public Quaternion rotation = Quaternion.identity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity = velocity + Change(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity = angularVelocity + Change(torque, mode);
        }

        /// <summary>
        /// A force off the centre also turns the body about its centre.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.localPosition, force), mode);
        }

        public void MoveRotation(Quaternion rot)
        {
            rotation = rot;
        }

        static Vector3 Change(Vector3 amount, ForceMode mode)
        {
            return mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? amount : amount * Time.deltaTime;
        }
    }

    public class Collision
    {
    }

    public class Animation : Component
    {
        string playingClip;

        public bool Play(string animation)
        {
            playingClip = animation;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return playingClip == name;
        }
    }
}
