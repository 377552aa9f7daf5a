using UnityEngine;

/// <summary>
/// The tutorial's steps, each finished flag saved in PlayerPrefs ("TutorialManager.STEP").
/// The static flags read their step on the live instance; the tutorial is over when every
/// step is finished.
/// </summary>
public class TutorialManager : SingletonBehaviour<TutorialManager>
{
	public enum eEventSequence
	{
		COMIC_STRIP,
		TAP_TO_START,
		INTRODUCE_SCIENTIST,
		MAKE_A_MINION,
		SELECT_CHARACTER,
		GET_FREE_GIFT,
		TEACH_SKILL,
		TEACH_RANDOM_CHARACTER,
		USE_RANDOM_CHARACTER,
		TEACH_WAKE_UP_CHARACTER,
		TEACH_ROOM_GALLERY,
		SELECT_NEW_ROOM,
		INIT_ROOMS_PAUSED,
	}

	public static bool IsRegularStepEnd { get { return !Instance().IsActive(); } }
	public static bool IsIntroduceScientist { get { return Finished(eEventSequence.INTRODUCE_SCIENTIST); } }
	public static bool IsMakeMinion { get { return Finished(eEventSequence.MAKE_A_MINION); } }
	public static bool IsSelectCharacter { get { return Finished(eEventSequence.SELECT_CHARACTER); } }
	public static bool IsGetFreeGift { get { return Finished(eEventSequence.GET_FREE_GIFT); } }
	public static bool IsTeachSkill { get { return Finished(eEventSequence.TEACH_SKILL); } }
	public static bool IsTeachRandomCharacter { get { return Finished(eEventSequence.TEACH_RANDOM_CHARACTER); } }
	public static bool IsUseRandomCharacter { get { return Finished(eEventSequence.USE_RANDOM_CHARACTER); } }
	public static bool IsTeachWakeUpCharacter { get { return Finished(eEventSequence.TEACH_WAKE_UP_CHARACTER); } }
	public static bool IsTeachRoomGallery { get { return Finished(eEventSequence.TEACH_ROOM_GALLERY); } }
	public static bool IsSelectNewRoom { get { return Finished(eEventSequence.SELECT_NEW_ROOM); } }

	public bool IsTutorialFinished(eEventSequence step)
	{
		return PlayerPrefs.GetInt(Key(step), 0) == 1;
	}

	public void SetTutorialFinished(eEventSequence step, bool finished)
	{
		PlayerPrefs.SetInt(Key(step), finished ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>True while any step is unfinished.</summary>
	public bool IsActive()
	{
		foreach (eEventSequence step in System.Enum.GetValues(typeof(eEventSequence)))
		{
			if (!IsTutorialFinished(step))
			{
				return true;
			}
		}
		return false;
	}

	private static bool Finished(eEventSequence step)
	{
		return Instance().IsTutorialFinished(step);
	}

	private static string Key(eEventSequence step)
	{
		return "TutorialManager." + step;
	}
}
