/*
 * Slides a text row in sideways with iTween, then lets its owner shift it vertically or slide it
 * up to remove it. The state field records progress through these tweens so the owner can poll it:
 * the oncomplete callbacks set Idle after an entry or vertical move and DestroyWait after removal.
 * Release stops tweens and resets state to AppearWait.
 */
using UnityEngine;
using System.Collections;

public class UI_EventLog : CachedObject {

	public enum State {
		AppearWait,
		Appear,
		Idle,
		Move,
		Remove,
		DestroyWait,
		Hide
	}

	public const float	hight = 32f;

	public UISprite bg;
	public UILabel label;
	private Vector3 basePos;
	public State state;

	public void Appear(string text, float delay, bool isLeft) {
		label.text = text;

		// The background is matched to the label's width and shifted half that width to one side.
		// For a label 100 wide with isLeft, it sits at x = -50, the row starts 100 to the right of
		// its base position, and after the delay it tweens back over 0.5 s.
		bg.width = label.width;
		if(isLeft)
			bg.transform.localPosition = new Vector3(-bg.width * 0.5f, 0f, 0f);
		else
			bg.transform.localPosition = new Vector3(bg.width * 0.5f, 0f, 0f);

		basePos = transform.localPosition;

		if(isLeft) {
			transform.localPosition = basePos + new Vector3(label.width, 0f, 0f);
		} else {
			transform.localPosition = basePos + new Vector3(-label.width, 0f, 0f);
		}

		Hashtable hash = iTween.Hash(
			"position", basePos,
			"islocal", true,
			"time", 0.5f,
			"delay", delay,
			"oncomplete", "OnCompleteMove"
		);
		iTween.MoveTo(this.gameObject, hash);
	}

	private void OnCompleteMove() {
		state = State.Idle;
	}

	public void MoveToY(float localY, float time = 0.3f) {
		state = State.Move;
		Hashtable hash = iTween.Hash(
			"y", localY,
			"islocal", true,
			"time", time,
			"oncomplete", "OnCompleteMove"
		);
		iTween.MoveTo(this.gameObject, hash);
	}

	public void RemoveStart(bool isFlow = false) {
		state = State.Remove;
		Hashtable hash;
		// Both branches tween local y to hight (32). A flow removal takes 0.1 s with no delay,
		// while a normal one waits 0.5 s and then takes 0.3 s.
		if (isFlow) {
			hash = iTween.Hash(
				"y", hight,
				"islocal", true,
				"time", 0.1f,
				"oncomplete", "OnCompleteRemove"
				);
		} else {
			hash = iTween.Hash(
				"y", hight,
				"islocal", true,
				"time", 0.3f,
				"delay", 0.5f,
				"oncomplete", "OnCompleteRemove"
				);
		}
	
		iTween.MoveTo(this.gameObject, hash);
	}

	private void OnCompleteRemove() {
		state = State.DestroyWait;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void Release() {
		state = State.AppearWait;
		Util.RemoveiTween(this.gameObject, true);
		base.Release();
	}
}
