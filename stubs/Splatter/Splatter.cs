// Stand-in for the Splatter System package (SplatterSystem: SplatterSettings, SplatterArea,
// SplatterUtils.SpawnBranch): branches are plain instances of the branch prefab, no painting.
using System;
using UnityEngine;

namespace SplatterSystem
{
	// The package's look settings; the stand-in paints nothing, so it holds none.
	[Serializable]
	public class SplatterSettings
	{
	}

	public class SplatterArea : MonoBehaviour
	{
		bool initialized;

		public void Init()
		{
			initialized = true;
		}

		internal bool IsInitialized { get { return initialized; } }
	}

	public static class SplatterUtils
	{
		// Instantiates the branch under the parent at the position, turned (z) to the direction.
		public static GameObject SpawnBranch(GameObject branchPrefab, Transform parent, SplatterArea area, SplatterSettings settings, Vector3 position, Vector3 direction)
		{
			if (area == null || !area.IsInitialized)
			{
				Debug.LogWarning("SplatterUtils: SpawnBranch needs an initialised SplatterArea");
				return null;
			}
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			return UnityEngine.Object.Instantiate(branchPrefab, position, Quaternion.Euler(0f, 0f, angle), parent);
		}
	}
}
