// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject). There is no Java
// side: each Call is logged and recorded in AndroidJavaObject.calls, and nothing answers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // Stand-in only: every Call made, in order.
        public static readonly List<(string className, string methodName, object[] args)> calls = new List<(string className, string methodName, object[] args)>();

        readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("Android " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            calls.Add((className, methodName, args));
        }

        // An object field answers with a recording object named className.fieldName; other fields
        // have no value here.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
            }
            return default(FieldType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
