/*
 * Runs the same flight as the coin effect, but for a score sprite. Move also tints the sprite by
 * type before starting the iTween jitter. The jitter's onComplete calls MoveToTarget, whose own
 * onComplete calls OnMoveOver to fire the callback. The spin setup in Start and the per-frame
 * rotation in Update match the coin's.
 */
using UnityEngine;

public class UIGameOverScoreEffect : MonoBehaviour
{
	public SpriteRenderer sprite;
	public int value = 2;
	public int type = 1;

	System.Action<UIGameOverScoreEffect> callback = null;
	Vector3 to;
	float rotateSpeed = 0;

	void Start ()
	{
		gameObject.transform.eulerAngles = new Vector3 (gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, UnityEngine.Random.Range (0.0F, 359));
		rotateSpeed = 200f + UnityEngine.Random.Range (0.0F, 100F);
		rotateSpeed = UnityEngine.Random.Range (0, 2) == 0 ? -rotateSpeed : rotateSpeed;
	}

	public void Move (Vector3 from, Vector3 to, System.Action<UIGameOverScoreEffect> callback)
	{
		transform.position = from;
		this.to = to;
		this.callback = callback;
		if (sprite != null) {
			// Only types 1 and 2 are tinted; any other type keeps the sprite's existing color.
			switch (type) {
			                case 1:
					sprite.color = new Color (167F / 255F, 247F / 255F, 1F, 1F);
					break;
			                case 2:
					sprite.color = new Color (1F, 103F / 255F, 187F / 255F, 1F);
					break;
			}
            
		}
		// The jitter moves up to half a unit in x and y within 0.05 s, before the 0.5 s linear
		// flight to the stored target.
		iTween.MoveTo (gameObject, iTween.Hash ("position", transform.position + new Vector3 (UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f), 0f), "time", 0.05f, "easeType", iTween.EaseType.linear, "onComplete", "MoveToTarget"));

	}

	void MoveToTarget ()
	{
		iTween.MoveTo (gameObject, iTween.Hash ("position", to, "time", 0.5f, "easeType", iTween.EaseType.linear, "onComplete", "OnMoveOver"));
	}

	void OnMoveOver ()
	{
		if (callback != null) {
			callback (this);
		}
	}

	void Update ()
	{
		gameObject.transform.Rotate (Vector3.forward, rotateSpeed * Time.deltaTime);
	}
}
