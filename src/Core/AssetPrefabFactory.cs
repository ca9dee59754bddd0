using UnityEngine;

namespace Core.Asset
{
	public class AssetPrefabFactory
	{
		/// <summary>
		/// A new copy of the prefab at path, loaded through Resources.
		/// </summary>
		public GameObject GetAsset(string path)
		{
			return Object.Instantiate(Resources.Load<GameObject>(path));
		}
	}
}
