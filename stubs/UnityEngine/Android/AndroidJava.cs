// Engine stand-in: the JNI bridge types (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable); calls go to AndroidDevice.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    // A Java object on the stand-in device: its class name, constructor arguments and any state the device keeps on it.
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;
        internal readonly object[] m_Args;
        internal readonly System.Collections.Generic.Dictionary<string, object> m_State = new System.Collections.Generic.Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = AndroidDevice.Normalize(className);
            m_Args = args ?? new object[0];
        }

        public void Call(string methodName, params object[] args) { AndroidDevice.Invoke(this, m_ClassName, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return AndroidDevice.As<T>(AndroidDevice.Invoke(this, m_ClassName, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Invoke(null, m_ClassName, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return AndroidDevice.As<T>(AndroidDevice.Invoke(null, m_ClassName, methodName, args)); }
        public T GetStatic<T>(string fieldName) { return AndroidDevice.As<T>(AndroidDevice.GetStatic(m_ClassName, fieldName)); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
