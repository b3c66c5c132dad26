// Stand-in for Unity's Java bridge on Android: each call is written to the log, and a new
// AndroidJavaObject is handed back where one is asked for.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string _name;

        public AndroidJavaObject(string className)
        {
            _name = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Called(methodName, args);
        }

        protected T Called<T>(string member, object[] args)
        {
            Debug.Log(string.Format("java: {0}.{1}({2})", _name, member, string.Join(", ", args.Select(a => a.ToString()))));
            // Results of other types come back as their default (0, null, false) here, where Unity
            // returns the Java member's value.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_name + "." + member) : default(T);
        }

        protected void Called(string member, object[] args)
        {
            Called<object>(member, args);
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return Called<T>(fieldName, new object[0]);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Called(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Called<T>(methodName, args);
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            Debug.Log("java: AttachCurrentThread()");
            return 0;
        }
    }
}
