// Stand-in for UnityEngine's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable): the phone
// is not here, so runOnUiThread runs the runnable and every other call is logged and returns the default value.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable)
            {
                ((AndroidJavaRunnable)args[0])();
                return;
            }
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            return default(T);
        }

        /// <summary>A Java object field reads as a stand-in object named after it; other fields as the default.</summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
