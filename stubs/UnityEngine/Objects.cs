// Stand-in for the engine's object model (Object, GameObject, Component, Transform, MonoBehaviour,
// coroutines and their yield instructions): the members the game's scripts call. Engine.cs drives it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name = string.Empty;

        /// <summary>
        /// Takes effect at the end of the first frame at least t seconds of the frame clock later.
        /// </summary>
        static public void Destroy(Object obj, float t)
        {
            Engine.Destroy(obj, t);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>
        /// Behaviours added while the object was inactive get their Awake when it is activated.
        /// </summary>
        public void SetActive(bool value)
        {
            // Only Awake is sent here, unlike Unity, which also sends OnEnable on activation and
            // OnDisable on deactivation.
            active = value;
            if (value)
            {
                foreach (Component component in components.ToArray())
                {
                    Engine.Awake(component);
                }
            }
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (active)
            {
                Engine.Awake(component);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component component in components)
            {
                if (component.GetType().Name == type)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a live, active object by name.
        /// </summary>
        static public GameObject Find(string name)
        {
            foreach (GameObject gameObject in Engine.objects)
            {
                // The whole name is compared, so a name with '/' is not walked as a hierarchy path
                // as Unity does.
                if (gameObject.active && gameObject.name == name)
                {
                    return gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        /// <summary>
        /// A destroyed component is marked only by this flag and does not compare equal to null,
        /// unlike Unity's overloaded == on destroyed objects.
        /// </summary>
        internal bool destroyed;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return gameObject.GetComponent<Rigidbody>(); }
        }

        public Animation animation
        {
            get { return gameObject.GetComponent<Animation>(); }
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield at once; the frame loop resumes it from there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
            {
                if (coroutine.owner == this)
                {
                    coroutine.done = true;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Every operation counts as finished at once, unlike Unity, where isDone and progress
        /// change as the work goes on.
        /// </summary>
        public bool isDone = true;
        public float progress = 1f;
    }
}
