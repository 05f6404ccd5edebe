// The host's side of the engine stand-in: the frame loop that the example and the tests drive in
// place of the engine's player loop. Awake when a behaviour is added to an active object (else when
// the object is activated), Start before its first Update, FixedUpdate and Update each frame on
// active objects, then coroutines, then the destroys that are due on the frame clock.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    static public class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        static public void Frame()
        {
            Time.frameCount++;
            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    SendMessage(behaviour, "Start");
                }
            }
            SendMessage(behaviours, "FixedUpdate");
            SendMessage(behaviours, "Update");

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done || coroutine.owner.destroyed);

            foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        /// <summary>
        /// Runs frames, a millisecond apart so that downloads can progress, until the condition
        /// holds or maxFrames have run. Returns the condition.
        /// </summary>
        static public bool RunFrames(Func<bool> until, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !until(); i++)
            {
                Frame();
                Thread.Sleep(1);
            }
            return until();
        }

        static public bool IsStarted(MonoBehaviour behaviour)
        {
            return behaviour.started;
        }

        /// <summary>
        /// What the engine does at quit: OnApplicationQuit to every live behaviour.
        /// </summary>
        static public void Quit()
        {
            SendMessage(LiveBehaviours(), "OnApplicationQuit");
        }

        /// <summary>
        /// Unloads the scene: every object, coroutine and pending destroy goes, and the clock restarts.
        /// </summary>
        static public void Clear()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                DestroyNow(gameObject);
            }
            coroutines.Clear();
            pendingDestroys.Clear();
            Time.frameCount = 0;
        }

        internal static void Awake(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !behaviour.awoken)
            {
                behaviour.awoken = true;
                SendMessage(behaviour, "Awake");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.owner = owner;
            coroutine.routine = routine;
            Step(coroutine);
            if (!coroutine.done)
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal static void Destroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            Component component = obj as Component;
            if (gameObject != null)
            {
                objects.Remove(gameObject);
                foreach (Component one in gameObject.components)
                {
                    one.destroyed = true;
                }
            }
            else if (component != null)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
            {
                if (gameObject.activeSelf)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is MonoBehaviour)
                        {
                            behaviours.Add((MonoBehaviour)component);
                        }
                    }
                }
            }
            return behaviours;
        }

        /// <summary>
        /// Every yield waits at least one frame; WWW and async operations until done, WaitForSeconds
        /// on the frame clock.
        /// </summary>
        static bool IsReady(Coroutine coroutine)
        {
            if (coroutine.done || coroutine.owner.destroyed || Time.frameCount <= coroutine.yieldFrame)
            {
                return false;
            }
            if (coroutine.wait is WWW)
            {
                return ((WWW)coroutine.wait).isDone;
            }
            if (coroutine.wait is AsyncOperation)
            {
                return ((AsyncOperation)coroutine.wait).isDone;
            }
            return Time.time >= coroutine.resumeTime;
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Debug.LogError(e.ToString());
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.yieldFrame = Time.frameCount;
            WaitForSeconds waitForSeconds = coroutine.wait as WaitForSeconds;
            coroutine.resumeTime = waitForSeconds == null ? 0f : Time.time + waitForSeconds.seconds;
        }

        static void SendMessage(List<MonoBehaviour> behaviours, string methodName)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.destroyed)
                {
                    SendMessage(behaviour, methodName);
                }
            }
        }

        /// <summary>
        /// Calls the behaviour's own parameterless method of that name, public or not; an exception
        /// is logged and the loop goes on, as in the engine.
        /// </summary>
        static void SendMessage(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = null;
            for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }
    }
}
