using UnityEngine;

/// <summary>
/// The floor a revived character is held on by a plier until the run goes on.
/// </summary>
public class ReviveFloor : MonoBehaviour
{
	[SerializeField] private Animator m_plier;
	[SerializeField] private Vector3 m_headOffset = new Vector3(1.5f, 2f, 0f);

	/// <summary>Where the held character's head goes.</summary>
	public Vector3 GetCharacterPosition()
	{
		return transform.position + m_headOffset;
	}

	public void OpenPlier()
	{
		m_plier.Play("Open");
	}

	public void ClosePlier()
	{
		m_plier.Play("Close");
	}
}
