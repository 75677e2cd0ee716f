/*
 * Keeps one persistent object that prepares Firebase and forwards game events to Firebase
 * Analytics. Awake keeps the first instance across scene loads and destroys later copies. Start
 * checks Firebase dependencies and tries an async fix when needed. Initialization then enables
 * collection, sets the user property and ID, and logs a login. Every LogEvent overload writes a
 * debug line but forwards only while dependencyStatus is Available, so events sent before that are
 * dropped.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;

public class FireBaseAnalyticsManager : MonoBehaviour 
{
    private static FireBaseAnalyticsManager Instance;
    /// <summary>
    /// Starts as unavailable, so LogEvent calls made before the dependency check succeeds are not
    /// forwarded.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    public static FireBaseAnalyticsManager GetInstance()
    {
        return Instance;
    }

    private void Awake()
    {
        // Destroy(this) removes only this component from a duplicate, not its GameObject.
        if(Instance != this && Instance != null)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad (this);
        }
    }

    private void Start()
    {
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            // The continuation rechecks the status after the fix attempt and stores it. LogEvent
            // starts forwarding only if that recheck reports Available.
            FirebaseApp.FixDependenciesAsync().ContinueWith(task => 
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase();
                    }
                    else
                    {
                        Debug.LogError("FireBaseAnalyticsManager Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                });
        }
        else
        {
            InitializeFirebase();
        }
    }
    private void Update(){}
    private void InitializeFirebase()
    {
        Debug.Log("FireBaseAnalyticsManager Enabling data collection.");
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        Debug.Log("FireBaseAnalyticsManager Set user properties.");

        FirebaseAnalytics.SetUserProperty(
             FirebaseAnalytics.UserPropertySignUpMethod,
             "Google");
     
         FirebaseAnalytics.SetUserId("uber_user_510");   
         
         // Logs the login once per successful initialization.
         AnalyticsLogin();
    }

    private void OnDestroy()
    {
        
    }

    public void AnalyticsLogin()
    {
        Debug.Log("Logging a login event.");
        // Sends without checking dependencyStatus. It is reached from InitializeFirebase, which
        // runs only after the status is Available.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }
    
    public void LogEvent(string name)
    {
        Debug.Log("FireBaseAnalyticsManager LogEvent " + name);
        
        // Events are skipped, not queued, while Firebase is unavailable.
        if (dependencyStatus == DependencyStatus.Available)
            FirebaseAnalytics.LogEvent(name);
    }

    /// <summary>
    /// The typed overloads differ only in the type of the parameter value passed to Firebase.
    /// </summary>
    public void LogEvent(string name, string parameterName, double parameterValue)
    {
        Debug.Log("FireBaseAnalyticsManager LogEvent " + name + string.Empty + parameterName + " " + parameterValue);
        
        if (dependencyStatus == DependencyStatus.Available)
            FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }

    public void LogEvent(string name, string parameterName, int parameterValue)
    {
        Debug.Log("FireBaseAnalyticsManager LogEvent " + name + string.Empty + parameterName + " " + parameterValue);
        
        if (dependencyStatus == DependencyStatus.Available)
            FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }

    public void LogEvent(string name, string parameterName, long parameterValue)
    {
        Debug.Log("FireBaseAnalyticsManager LogEvent " + name + string.Empty + parameterName + " " + parameterValue);
        
        if (dependencyStatus == DependencyStatus.Available)
            FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }

    public void LogEvent(string name, string parameterName, string parameterValue)
    {
        Debug.Log("FireBaseAnalyticsManager LogEvent " + name + string.Empty + parameterName + " " + parameterValue);

        if (dependencyStatus == DependencyStatus.Available)
             FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }


}
