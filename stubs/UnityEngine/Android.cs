// Stand-in for the Unity engine's Android bridge (AndroidJavaClass/AndroidJavaObject): a device on which
// no other app is installed, unless a test installs one, so a package lookup finds nothing and the calls
// around it get plain objects.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		private readonly string m_ClassName;

		// Not Unity's: the packages installed on the device; a test installs them, and a reset removes them.
		public static readonly System.Collections.Generic.List<string> installedPackages = new System.Collections.Generic.List<string>();

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "getLaunchIntentForPackage")
				return installedPackages.Contains((string)args[0]) ? (T)(object)new AndroidJavaObject("android.content.Intent") : default(T);
			if (typeof(T) != typeof(AndroidJavaObject))
				return default(T);
			return (T)(object)new AndroidJavaObject(m_ClassName + "." + methodName);
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) != typeof(AndroidJavaObject))
				return default(T);
			return (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
