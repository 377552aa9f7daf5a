using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts from Resources/strings.txt, one "KEY=text" a line (lines starting with # are comments).
/// A missing key gives the key itself.
/// </summary>
public static class TextHelper
{
	private static Dictionary<string, string> m_texts;

	public static string CurrentLanguage()
	{
		return "English";
	}

	public static string Text(string key)
	{
		if (m_texts == null)
		{
			m_texts = new Dictionary<string, string>();
			foreach (string raw in Resources.Load<TextAsset>("strings").text.Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.StartsWith("#"))
				{
					m_texts[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			}
		}
		string text;
		return m_texts.TryGetValue(key, out text) ? text : key;
	}
}
