/*
 * Awake turns each row that Helper.ReadRows gives for "deatheffects" into one sDeathEffectParams,
 * reading twelve columns in the order the struct lists its fields, and files it under its death
 * cause. GetDeathEffectParams only reads that table, so it has data only after Awake has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Slow motion, zoom, follow and screenshot values for each death cause, from
/// Resources/deatheffects.txt.
/// </summary>
public class cfgDeathEffects : MonoBehaviour
{
	public struct sDeathEffectParams
	{
		public CharacterBase.eCharacterDeathCause death;
		public bool slowmo;
		public float slowmoDelay;
		public float slowmoLength;
		public float slowmoRatio;
		public bool zoomin;
		public float zoominDelay;
		public float zoominLength;
		public float zoominRatio;
		public float zoominSpeed;
		public float screenshotDelay;
		public bool followCharacter;
	}

	private Dictionary<CharacterBase.eCharacterDeathCause, sDeathEffectParams> m_params
		= new Dictionary<CharacterBase.eCharacterDeathCause, sDeathEffectParams>();

	void Awake()
	{
		foreach (string[] f in Helper.ReadRows("deatheffects"))
		{
			sDeathEffectParams p = new sDeathEffectParams();
			// Enum.Parse is case-sensitive here and throws on a name the enum lacks. A later row
			// with the same cause replaces the earlier one in m_params.
			p.death = (CharacterBase.eCharacterDeathCause)Enum.Parse(typeof(CharacterBase.eCharacterDeathCause), f[0]);
			p.slowmo = bool.Parse(f[1]);
			p.slowmoDelay = ToFloat(f[2]);
			p.slowmoLength = ToFloat(f[3]);
			p.slowmoRatio = ToFloat(f[4]);
			p.zoomin = bool.Parse(f[5]);
			p.zoominDelay = ToFloat(f[6]);
			p.zoominLength = ToFloat(f[7]);
			p.zoominRatio = ToFloat(f[8]);
			p.zoominSpeed = ToFloat(f[9]);
			p.screenshotDelay = ToFloat(f[10]);
			p.followCharacter = bool.Parse(f[11]);
			m_params[p.death] = p;
		}
	}

	private static float ToFloat(string s)
	{
		// The invariant culture makes "0.5" read as one half whatever the device's locale, where a
		// comma locale would misread or reject it.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	public sDeathEffectParams GetDeathEffectParams(CharacterBase.eCharacterDeathCause cause)
	{
		// A cause with no row throws KeyNotFoundException.
		return m_params[cause];
	}
}
