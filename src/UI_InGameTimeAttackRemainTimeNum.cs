/*
 * Shows one digit sprite from its atlas, chosen by the name battle_font_ followed by the digit,
 * and tints it; the countdown calls SetNum and SetColor from its Update.
 */
using UnityEngine;
using System;

public class UI_InGameTimeAttackRemainTimeNum : MonoBehaviour
{
	public enum PushedButton
	{
		Close,
		Option,
		Retire,
	}

	[HideInInspector] public UIPanel panel;
	[SerializeField] private exSprite spriteNum;
	[HideInInspector] public Action onComplete;

	private int currentNum;
	
	public void Open(Action inOnComplete)
	{
		onComplete = inOnComplete;
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Keeps only the last digit and skips the atlas lookup when it is unchanged; currentNum starts
	/// at 0, so a first SetNum(0) leaves the prefab's sprite as it is.
	/// </summary>
	public void SetNum(int num)
	{
		num = num % 10;
		if (num == currentNum)
			return;
		currentNum = num;
		spriteNum.SetSprite(spriteNum.atlas, spriteNum.atlas.GetIndexByName("battle_font_" + num), false);
		spriteNum.Commit();
	}

	public void SetColor(Color color)
	{
        this.spriteNum.color = color;
	}

	// 消す
	public void Close(Action onComplete)
	{
		if(onComplete != null)
			onComplete();
	}
}
