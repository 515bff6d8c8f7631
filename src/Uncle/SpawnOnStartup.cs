/*
 * Instantiates one prefab through ContextService when the scene starts, and logs a warning every
 * time it does.
 */
using UnityEngine;

namespace Uncle
{
	public class SpawnOnStartup : MonoBehaviour
	{
		[SerializeField]
		private GameObject prefab;

		protected void Start()
		{
			Debug.LogWarning("The SpawnOnStartup script needs to be replaced with a more permanent solution ASAP.", this);
			ContextService.Instantiate(prefab);
		}
	}
}
