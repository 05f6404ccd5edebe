// Stand-in for the engine's platform services (Application, Debug, Time, PlayerPrefs, Resources) and
// its Java bridge (AndroidJavaClass, AndroidJavaObject). There is no Java here: a call is logged with
// its arguments. Application's values are set by the host; the clock advances one fixed step a frame.
using System;

namespace UnityEngine
{
    static public class Application
    {
        static public RuntimePlatform platform { get; set; }
        static public string dataPath { get; set; }
        static public string persistentDataPath { get; set; }
    }

    static public class Debug
    {
        static public void Log(object message)
        {
            Console.WriteLine(message);
        }

        static public void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    static public class Time
    {
        static public int frameCount { get; internal set; }

        static public float deltaTime
        {
            get { return 0.02f; }
        }

        static public float time
        {
            get { return frameCount * deltaTime; }
        }
    }

    static public class PlayerPrefs
    {
        static System.Collections.Generic.Dictionary<string, int> values = new System.Collections.Generic.Dictionary<string, int>();

        static public bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        static public int GetInt(string key)
        {
            int value;
            values.TryGetValue(key, out value);
            return value;
        }

        static public void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    static public class Resources
    {
        /// <summary>
        /// Assets here are freed with their bundles, so there is nothing left to unload.
        /// </summary>
        static public AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public class AndroidJavaObject
    {
        protected string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        /// <summary>
        /// A static field of the class, as an object whose calls are logged.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
        }
    }
}
