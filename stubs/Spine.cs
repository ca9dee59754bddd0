// Stand-in for Spine's Unity runtime: a skeleton holds the data asset it was reset with and the name of
// the animation it plays; nothing is drawn.
using UnityEngine;

public class SkeletonDataAsset : Object
{
}

public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string state;
	public bool loop;
	public string skeleton;

	// Builds the skeleton again from skeletonDataAsset.
	public void Reset()
	{
		skeleton = skeletonDataAsset == null ? null : skeletonDataAsset.name;
	}
}
