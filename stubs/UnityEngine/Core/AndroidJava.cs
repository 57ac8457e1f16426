// Stand-in for Unity's Java bridge (AndroidJavaObject/AndroidJavaClass) on a host with no Java: objects are class names,
// object results are new bridge objects, getId answers the zeroed advertising id of a device with ad tracking limited.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string mClassName;

        public AndroidJavaObject(string className, params object[] args) { mClassName = className; }

        internal static T Result<T>(string owner, string member)
        {
            Debug.Log("[AndroidJava] " + owner + "." + member);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(owner + "." + member);
            if (typeof(T) == typeof(string)) return (T)(object)(member == "getId" ? "00000000-0000-0000-0000-000000000000" : "");
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args) { return Result<T>(mClassName, methodName); }
        public void Call(string methodName, params object[] args) { Result<object>(mClassName, methodName); }
        public T Get<T>(string fieldName) { return Result<T>(mClassName, fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) { return Result<T>(mClassName, fieldName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(mClassName, methodName); }
        public void CallStatic(string methodName, params object[] args) { Result<object>(mClassName, methodName); }
    }
}
