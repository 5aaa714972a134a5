// Stand-in for Unity's Android JNI bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy):
// calls reach the stand-in "Java" classes of JavaClasses, found by their Java name; an unknown class, method or field throws.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject
    {
        internal readonly object JavaObject;
        internal readonly Type JavaClass;

        public AndroidJavaObject(string className, params object[] args)
        {
            JavaClass = JavaClasses.Find(className);
            var unwrapped = Unwrap(args);
            // Constructors are matched on argument count alone, taking the first match, unlike
            // Unity, which looks them up by a JNI signature built from the argument types.
            var ctor = JavaClass.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == unwrapped.Length)
                ?? throw new AndroidJavaException($"java.lang.NoSuchMethodError: no constructor of {className} takes {unwrapped.Length} arguments");
            JavaObject = Run(() => ctor.Invoke(unwrapped));
        }

        protected AndroidJavaObject(Type javaClass) { JavaClass = javaClass; }

        internal AndroidJavaObject(object javaObject) { JavaObject = javaObject; JavaClass = javaObject.GetType(); }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public T Call<T>(string methodName, params object[] args) => Convert<T>(Invoke(methodName, args));

        public T GetStatic<T>(string fieldName)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            var field = JavaClass.GetField(fieldName, flags);
            if (field != null) return Convert<T>(field.GetValue(null));
            var property = JavaClass.GetProperty(fieldName, flags)
                ?? throw new AndroidJavaException($"java.lang.NoSuchFieldError: {JavaClasses.NameOf(JavaClass)}.{fieldName}");
            return Convert<T>(property.GetValue(null));
        }

        object Invoke(string methodName, object[] args)
        {
            var unwrapped = Unwrap(args);
            // Methods are chosen by name and argument count only, taking the first match. Unity
            // instead builds a JNI signature from the argument types, so same-count overloads are
            // told apart there but not here.
            var method = JavaClass.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == unwrapped.Length)
                ?? throw new AndroidJavaException($"java.lang.NoSuchMethodError: {JavaClasses.NameOf(JavaClass)}.{methodName} with {unwrapped.Length} arguments");
            if (JavaObject == null) throw new AndroidJavaException($"java.lang.NullPointerException: {methodName} called on a class");
            return Run(() => method.Invoke(JavaObject, unwrapped));
        }

        static object[] Unwrap(object[] args) =>
            (args ?? new object[] { null }).Select(a => a is AndroidJavaObject o ? o.JavaObject : a).ToArray();

        static T Convert<T>(object value)
        {
            if (value == null) return default;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value);
            return value is T t ? t : (T)System.Convert.ChangeType(value, typeof(T));
        }

        internal static object Run(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Throw(e.InnerException); throw; }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaClasses.Find(className)) { }
    }

    public abstract class AndroidJavaProxy
    {
        internal readonly string JavaInterface;

        protected AndroidJavaProxy(string javaInterface) { JavaInterface = javaInterface; }

        /// <summary>Called by the Java side: runs this proxy's method of the same name (any access level).</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args ??= new object[0];
            var method = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new AndroidJavaException($"java.lang.AbstractMethodError: {GetType().Name} has no method {methodName} for {JavaInterface}");
            return AndroidJavaObject.Run(() => method.Invoke(this, args)) as AndroidJavaObject;
        }
    }
}
