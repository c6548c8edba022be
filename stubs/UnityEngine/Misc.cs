// Stand-in for UnityEngine's device services: SystemInfo, LocationService, and the Android bridge (unused off Android).
namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values here, unlike Unity, which reports the real device's model, system and
		/// memory.
		/// </summary>
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return "Windows 7 (6.1.7601) 64bit"; } }
		public static int systemMemorySize { get { return 4096; } }
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude, longitude;
	}

	// The user has not enabled location: the service never runs.
	public class LocationService
	{
		public bool isEnabledByUser { get { return false; } }
		public LocationServiceStatus status { get { return LocationServiceStatus.Stopped; } }
		public LocationInfo lastData { get { return new LocationInfo(); } }
		public void Start() {}
		public void Stop() {}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	public class AndroidJavaObject
	{
		/// <summary>
		/// Does nothing here, unlike Unity, which invokes the Java method.
		/// </summary>
		public void Call(string methodName, params object[] args) {}
		public void CallStatic(string methodName, params object[] args) {}
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) {}
	}
}
