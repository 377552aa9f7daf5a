using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects on pooled AudioSources (children of this object); a source is reused once
/// it has stopped.
/// </summary>
public class AudioManager : SingletonBehaviour<AudioManager>
{
	private List<AudioSource> m_sources = new List<AudioSource>();

	public AudioSource Play(AudioClip clip, Transform place, bool loop = false)
	{
		AudioSource source = m_sources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = new GameObject("Sound").AddComponent<AudioSource>();
			source.transform.SetParent(transform);
			m_sources.Add(source);
		}
		source.transform.position = place.position;
		source.clip = clip;
		source.loop = loop;
		source.pitch = 1;
		source.Play();
		return source;
	}
}
