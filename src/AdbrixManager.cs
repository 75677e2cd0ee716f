/*
 * The Adbrix analytics SDK is not part of this build, so every event is written to the log.
 */
using UnityEngine;

/// <summary>
/// Only the first instance becomes the static instance and is kept across scene loads; no event
/// leaves the game, because every method below only writes a Debug.Log line.
/// </summary>
public class AdbrixManager : MonoBehaviour
{
	/// <summary>
	/// Stays null until an AdbrixManager's Awake runs, so GetInstance returns null before the Entry
	/// scene's "_Manager" object has woken.
	/// </summary>
	private static AdbrixManager Instance;

	public static AdbrixManager GetInstance()
	{
		return Instance;
	}

	void Awake()
	{
		// A second instance removes only its own component with Destroy(this), so the earlier
		// instance stays the one GetInstance returns.
		if (Instance != this && Instance != null) {
			Destroy (this);
		}
		else {
			Instance = this;
			DontDestroyOnLoad (this);
		}
	}

	public void LogEventFirstTime(string eventName, string param = null)
	{
		Debug.Log ("Adbrix FirstTime : " + eventName + (param == null ? "" : " " + param));
	}

	public void LogEventRetention(string eventName, string param = null)
	{
		Debug.Log ("Adbrix Retention : " + eventName + (param == null ? "" : " " + param));
	}

	/// <summary>
	/// Of its arguments only productId, price, currency and quantity reach the log line; orderId,
	/// productName and category are not written.
	/// </summary>
	public void LogEventInAppPurchasing(string orderId, string productName, string productId, double price, int quantity, string currency, string category)
	{
		Debug.Log ("Adbrix Purchase : " + productId + " " + price + " " + currency + " x" + quantity);
	}
}
