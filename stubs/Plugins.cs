// Stand-ins for the plug-ins the scripts call: the Spine runtime (SkeletonAnimation keeps its colour
// and time scale; nothing is animated or drawn), 2D Toolkit (tk2dSprite remembers its sprite and
// colour) and iTween (MoveTo really moves the object over the given time, then sends its onComplete
// message).
using System.Collections;
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public float TimeScale = 1f;
		public void SetAnimation(int trackIndex, string animationName, bool loop) { }
	}

	public class Skeleton
	{
		public float r = 1f, g = 1f, b = 1f;
		public void SetSkin(string skinName) { }
	}
}

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		readonly Skeleton m_skeleton = new Skeleton();
		public Skeleton skeleton { get { return m_skeleton; } }
	}
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	readonly Spine.AnimationState m_state = new Spine.AnimationState();
	public Spine.AnimationState state { get { return m_state; } }
}

public class tk2dSprite : MonoBehaviour
{
	[SerializeField] Color m_color = Color.white;
	[SerializeField] string m_spriteName = "";
	public Color color { get { return m_color; } set { m_color = value; } }
	public string spriteName { get { return m_spriteName; } }
	public void SetSprite(string spriteName) { m_spriteName = spriteName; }
}

/// <summary>MoveTo adds a tween to the object: it moves linearly over "time" (scaled), then the
/// object gets the "onComplete" message.</summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	Vector3 m_from, m_to;
	float m_time, m_elapsed;
	string m_onComplete;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_from = target.transform.position;
		tween.m_to = (Vector3)args["position"];
		tween.m_time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.m_onComplete = args["oncomplete"] as string;
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		float t = m_time <= 0f ? 1f : Mathf.Clamp01(m_elapsed / m_time);
		transform.position = Vector3.Lerp(m_from, m_to, t);
		if (t < 1f) return;
		enabled = false;
		Destroy(this);
		if (m_onComplete != null) gameObject.SendMessage(m_onComplete);
	}
}
