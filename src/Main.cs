using UnityEngine;

/// <summary>
/// The component of the Main scene: builds the scene's objects, loads the saved game and starts
/// GameController. Measures the frame rate for Global.
/// </summary>
public class Main : MonoBehaviour
{
	private int m_frameCount = 0;

	/// <summary>
	/// The saved battery-saving option (PlayerPrefs "Main.BatterySaving", 1 = on).
	/// </summary>
	public static bool IsBatterySaving
	{
		get { return PlayerPrefs.GetInt("Main.BatterySaving", 0) == 1; }
		set { PlayerPrefs.SetInt("Main.BatterySaving", value ? 1 : 0); }
	}

	public static void SetApplicationTargetFrameRate(int fps)
	{
		Application.targetFrameRate = fps;
	}

	void Awake()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographicSize = 5;
		cam.AddComponent<AudioListener>();
		cam.AddComponent<AudioSource>();
		cam.AddComponent<CameraFollow>();
		cam.AddComponent<CameraZoom>();
		cam.AddComponent<CameraMove>();
		cam.AddComponent<GameCamera>();

		GameObject global = new GameObject("Global");
		global.AddComponent<AudioSource>();
		global.AddComponent<MissionManager>();
		global.AddComponent<JumpControl>();

		new GameObject("ConfigsCenter").AddComponent<cfgDeathEffects>();

		// The options that UIOptionScreen saves.
		Global.IsMuteMusic = PlayerPrefs.GetInt("Global.IsMuteMusic", 0) == 1;
		Global.IsMuteSound = PlayerPrefs.GetInt("Global.IsMuteSound", 0) == 1;

		// The saved game loads when each store is first touched.
		Singleton<UserData>.Instance();
		Singleton<CharacterManager>.Instance();
		Singleton<RoomManager>.Instance();

		SingletonBehaviour<GameController>.Instance().Init();
		SingletonBehaviour<GameController>.Instance().Begin();
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		if (dt <= 0)
		{
			return;
		}
		Global.FPS = 1f / dt;
		m_frameCount++;
		Global.AVE_FPS += (Global.FPS - Global.AVE_FPS) / m_frameCount;
	}
}
