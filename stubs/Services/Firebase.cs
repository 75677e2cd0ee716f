// Stand-in for Firebase (Firebase, Firebase.Analytics): dependencies are available; analytics go to the log.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	/// <summary>
	/// CheckDependencies always reports Available, where the real SDK checks the device's Google
	/// Play services, and analytics calls only write to the Unity log instead of sending anything.
	/// </summary>
	public enum DependencyStatus { Available, UnavailableOther }

	public static class FirebaseApp
	{
		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
		public static Task FixDependenciesAsync() { return Task.CompletedTask; }
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public const string EventLogin = "login";
		public const string UserPropertySignUpMethod = "sign_up_method";

		public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("Firebase: collection enabled " + enabled); }
		public static void SetUserProperty(string name, string value) { Debug.Log("Firebase: user property " + name + " = " + value); }
		public static void SetUserId(string id) { Debug.Log("Firebase: user id " + id); }
		public static void LogEvent(string name) { Debug.Log("Firebase: event " + name); }

		public static void LogEvent(string name, string parameterName, object parameterValue)
		{
			Debug.Log("Firebase: event " + name + " " + parameterName + " = " + parameterValue);
		}
	}
}
