/*
 * Tags a pooled object with its pool name and pooled state.
 */
using UnityEngine;

namespace MarchingBytes
{
	public class PoolObject : MonoBehaviour 
	{
		public string	poolName;
		public bool		isPooled;
	}
}
