using UnityEngine;

public class TransformSkins : MonoBehaviour
{
	/// <summary>Sets the skeleton's skin to "skin" + index.</summary>
	public void ReplaceSkin(int index)
	{
		SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
		if (anim != null && anim.skeleton != null)
		{
			anim.skeleton.SetSkin("skin" + index);
		}
	}
}
