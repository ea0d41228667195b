// Stand-in for the Unity engine (UnityEngine): the Android Java bridge, answering the calls the game makes
// (the activity's files dirs) with folders on this machine under DeviceRoot.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string javaClass;
        private readonly string path;

        // Non-Unity: the folder standing in for the device; by default "android" beside persistentDataPath.
        public static string DeviceRoot { get; set; }

        internal AndroidJavaObject(string javaClass, string path)
        {
            this.javaClass = javaClass;
            this.path = path;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (javaClass == "com.unity3d.player.UnityPlayer" && path == null && fieldName == "currentActivity")
            {
                return (FieldType)(object)new AndroidJavaObject("android.app.Activity", null);
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + javaClass + "." + fieldName);
        }

        /// <summary>
        /// Only getFilesDir, getExternalFilesDir with no or a null argument, and File.getPath are
        /// answered, and any other call throws, whereas Unity forwards every call through JNI to
        /// the real Java object.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            int count = args == null ? 0 : args.Length;
            if (javaClass == "android.app.Activity" && methodName == "getFilesDir" && count == 0)
            {
                return (ReturnType)(object)Folder("files");
            }
            if (javaClass == "android.app.Activity" && methodName == "getExternalFilesDir" && (count == 0 || args[0] == null))
            {
                return (ReturnType)(object)Folder("external");
            }
            if (javaClass == "java.io.File" && methodName == "getPath" && count == 0)
            {
                return (ReturnType)(object)path;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaClass + "." + methodName);
        }

        private static AndroidJavaObject Folder(string name)
        {
            string root = DeviceRoot;
            if (string.IsNullOrEmpty(root))
            {
                string data = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Application.persistentDataPath));
                root = Path.Combine(Path.GetDirectoryName(data) ?? data, "android");
            }
            string folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            return new AndroidJavaObject("java.io.File", folder);
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose releases the underlying Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null)
        {
        }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }
}
