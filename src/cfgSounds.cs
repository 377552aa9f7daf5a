using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Background music clips, loaded from Resources/Sounds/&lt;SoundID&gt; once each.
/// </summary>
public static class cfgSounds
{
	/// <summary>
	/// The three playing tracks must stay consecutive: GameController picks one at random from
	/// BGM_1_Playing.
	/// </summary>
	public enum SoundID
	{
		BGM_MAIN,
		BGM_1_Playing,
		BGM_2_Playing,
		BGM_3_Playing,
	}

	private static Dictionary<SoundID, AudioClip> m_clips = new Dictionary<SoundID, AudioClip>();

	public static AudioClip GetAudioClip(SoundID id)
	{
		AudioClip clip;
		if (!m_clips.TryGetValue(id, out clip))
		{
			clip = Resources.Load<AudioClip>("Sounds/" + id);
			m_clips[id] = clip;
		}
		return clip;
	}
}
