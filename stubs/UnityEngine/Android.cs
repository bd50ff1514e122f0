// Stand-in for UnityEngine (Unity engine core): the Android JNI bridge of a device with no Java side. It never throws;
// GetStatic of an object gives a fresh object, GetLanguageCode gives Host.DeviceLanguageCode, every other field read or
// call gives the type's default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args)
        {
            return methodName == "GetLanguageCode" ? (T)(object)Host.DeviceLanguageCode : default(T);
        }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(_className + "." + fieldName);
            }
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
