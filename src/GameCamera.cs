using UnityEngine;

/// <summary>The main camera's handle: Mover is the CameraMove on the same object.</summary>
public class GameCamera : MonoBehaviour
{
	public static GameCamera Instance;

	public CameraMove Mover
	{
		get { return GetComponent<CameraMove>(); }
	}

	void Awake()
	{
		Instance = this;
	}
}
