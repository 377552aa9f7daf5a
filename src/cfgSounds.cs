using UnityEngine;

/// <summary>
/// Background music clips, loaded from Resources/Sounds/&lt;SoundID&gt;.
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

	public static AudioClip GetAudioClip(SoundID id)
	{
		return Resources.Load<AudioClip>("Sounds/" + id);
	}
}
