using UnityEngine;

/// <summary>
/// The tutorial's steps, each finished flag saved in PlayerPrefs ("TutorialManager.STEP").
/// Only the comic, the first minion and the first rooms are taught in the project; the other
/// steps' lessons are not, so those steps count as finished. The static flags read their step on
/// the live instance; the tutorial is over once the comic is seen and the first rooms are passed.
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
		bool taught = step == eEventSequence.COMIC_STRIP || step == eEventSequence.MAKE_A_MINION || step == eEventSequence.INIT_ROOMS_PAUSED;
		return !taught || PlayerPrefs.GetInt(Key(step), 0) == 1;
	}

	public void SetTutorialFinished(eEventSequence step, bool finished)
	{
		PlayerPrefs.SetInt(Key(step), finished ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>True until the comic has been seen and the first (init) rooms are passed.</summary>
	public bool IsActive()
	{
		return !IsTutorialFinished(eEventSequence.COMIC_STRIP) || !Singleton<RoomManager>.Instance().IsPausedInitRooms();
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
