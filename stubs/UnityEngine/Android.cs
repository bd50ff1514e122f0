// Stand-in for UnityEngine (Unity engine core): the Android JNI bridge of a device with no Java side. It never throws;
// each call prints one notice line (class, method, arguments); GetStatic of an object gives a fresh object,
// GetLanguageCode gives Host.DeviceLanguageCode, every other field read or call gives the type's default.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public void Call(string methodName, params object[] args) { Trace(methodName, args); }
        public T Call<T>(string methodName, params object[] args)
        {
            Trace(methodName, args);
            return methodName == "GetLanguageCode" ? (T)(object)Host.DeviceLanguageCode : default(T);
        }
        public void CallStatic(string methodName, params object[] args) { Trace(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Trace(methodName, args);
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(_className + "." + fieldName);
            }
            return default(T);
        }

        public void Dispose() { }

        private void Trace(string methodName, object[] args)
        {
            Host.Notice("Android: " + _className + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(Describe)) + ")");
        }

        private static string Describe(object arg)
        {
            if (arg == null || arg is bool)
            {
                return arg == null ? "null" : arg.ToString().ToLowerInvariant();
            }
            if (arg is string)
            {
                return "\"" + arg + "\"";
            }
            if (arg is Array)
            {
                return "[" + string.Join(", ", ((Array)arg).Cast<object>().Select(Describe)) + "]";
            }
            AndroidJavaObject javaObject = arg as AndroidJavaObject;
            return javaObject != null ? javaObject._className : Convert.ToString(arg, CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
