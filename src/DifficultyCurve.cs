using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Difficulty by room index, from Resources/difficulty.txt; indexes past the last line get the last one.
/// </summary>
public class DifficultyCurve : SingletonBehaviour<DifficultyCurve>
{
	public class Data
	{
		public int Difficulty;
		public float GameSpeed;
		public float BackgroundMusicPitch;
	}

	private List<Data> m_curve;

	public Data Get(int index)
	{
		if (m_curve == null)
		{
			m_curve = new List<Data>();
			foreach (string[] f in Helper.ReadRows("difficulty"))
			{
				Data d = new Data();
				d.Difficulty = int.Parse(f[1]);
				d.GameSpeed = float.Parse(f[2], CultureInfo.InvariantCulture);
				d.BackgroundMusicPitch = float.Parse(f[3], CultureInfo.InvariantCulture);
				m_curve.Add(d);
			}
		}
		return m_curve[Mathf.Clamp(index, 0, m_curve.Count - 1)];
	}
}
