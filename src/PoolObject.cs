/*
 * Holds a pool name and a pooled flag, one per object, hidden from the component menu.
 */
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("")]
public class PoolObject : MonoBehaviour
{
	#region Variables declaration

	public string poolName;
	public bool isPooled = false;

	#endregion Variables declaration
}
