/*
 * Animates one coin sprite flying to a target. Start rolls it to a random angle and picks a spin
 * rate that Update applies each frame. Move chains two iTween moves by their onComplete method
 * names, a short jitter and then the flight, and ends by handing the coin to the callback.
 */
using UnityEngine;

public class UIGameOverCoinEffect : MonoBehaviour
{

	public int value = 2;
	public int type = 1;

	System.Action<UIGameOverCoinEffect> callback = null;
	Vector3 to;
	float rotateSpeed = 0;

	void Start ()
	{
		gameObject.transform.eulerAngles = new Vector3 (gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, UnityEngine.Random.Range (0.0F, 359));
		rotateSpeed = 200f + UnityEngine.Random.Range (0.0F, 100F);
		// Integer Range(0, 2) returns 0 or 1, so about half the coins spin the other way, at 200
		// to 300 degrees per second.
		rotateSpeed = UnityEngine.Random.Range (0, 2) == 0 ? -rotateSpeed : rotateSpeed;
	}

	public void Move (Vector3 from, Vector3 to, System.Action<UIGameOverCoinEffect> callback)
	{
		transform.position = from;
		this.to = to;
		this.callback = callback;
        
		iTween.MoveTo (gameObject, iTween.Hash ("position", transform.position + new Vector3 (UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f), 0f), "time", 0.05f, "easeType", iTween.EaseType.linear, "onComplete", "MoveToTarget"));

	}

	void MoveToTarget ()
	{
		iTween.MoveTo (gameObject, iTween.Hash ("position", to, "time", 0.5f, "easeType", iTween.EaseType.linear, "onComplete", "OnMoveOver"));
	}

	void OnMoveOver ()
	{
		// A coin moved without a callback just stops at the target.
		if (callback != null) {
			callback (this);
		}
	}

	void Update ()
	{
		gameObject.transform.Rotate (Vector3.forward, rotateSpeed * Time.deltaTime);
	}
}
