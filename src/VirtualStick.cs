using UnityEngine;

/// <summary>
/// 仮想スティック (プニコン).
/// The user controller feeds it the touch; the stick direction is the touch's offset from where it
/// began, in screen pixels. The power controller holds the skill buttons shown around it.
/// </summary>
public class VirtualStick : MonoBehaviour
{
	/// <summary>
	/// スキルを選ぶ部分 (4つのスキル)
	/// </summary>
	public class PowerController
	{
		private bool isSkillVisible;
		private bool[] skillActive = new bool[4];
		private Refer.ActionSkillCategory[] skillCategories = new Refer.ActionSkillCategory[4];

		public void SetSkillVisible(bool isVisible)
		{
			isSkillVisible = isVisible;
		}

		/// <summary>スキルが選べる状態か</summary>
		public bool IsSkillActive()
		{
			return isSkillVisible;
		}

		public void SetSkillActive(int index, bool isActive)
		{
			skillActive[index] = isActive;
		}

		public void SetSkillCategoryIcon(int index, Refer.ActionSkillCategory category)
		{
			skillCategories[index] = category;
		}

		/// <summary>
		/// 操作を終える. The skill buttons are hidden.
		/// </summary>
		public void EndController(bool isHide)
		{
			if (isHide)
			{
				isSkillVisible = false;
			}
			for (int i = 0; i < skillActive.Length; i++)
			{
				skillActive[i] = false;
			}
		}
	}

	public float runRadius = 80.0f;						//!< これ以上倒すと走る (px)

	public PowerController powerController = new PowerController();

	private Vector2 touchStartPosition;
	private Vector2 touchPosition;
	private bool[] punicon = new bool[4];
	private bool[] puniconSweep = new bool[4];
	private Color[] puniconColor = new Color[] { Color.white, Color.white, Color.white, Color.white };

	/// <summary>スティックの倒れ具合 (px)</summary>
	public Vector2 StickDirection
	{
		get { return IsDuringTouch ? touchPosition - touchStartPosition : Vector2.zero; }
	}

	public bool IsDuringTouch { get; private set; }
	public bool IsCharging { get; set; }
	public bool IsDispVirtualStick { get; private set; }

	public void BeginTouch(Vector2 pos)
	{
		IsDuringTouch = true;
		touchStartPosition = pos;
		touchPosition = pos;
	}

	public void MoveTouch(Vector2 pos)
	{
		touchPosition = pos;
	}

	public void EndTouch()
	{
		IsDuringTouch = false;
		IsCharging = false;
	}

	public void SetVirtualStickDisp(bool isDisp)
	{
		IsDispVirtualStick = isDisp;
	}

	/// <summary>
	/// 移動中のスティック表示. The skill buttons stay closed while moving.
	/// </summary>
	public void UpdatePowerStick()
	{
		powerController.SetSkillVisible(false);
	}

	/// <summary>
	/// 指を離した時の表示に戻す
	/// </summary>
	public void OnTouchUpArrowAction()
	{
		IsCharging = false;
		for (int i = 0; i < punicon.Length; i++)
		{
			puniconSweep[i] = false;
		}
	}

	/// <summary>
	/// 移動の円を消す
	/// </summary>
	public void HideMoveCircleForced()
	{
		IsDispVirtualStick = false;
	}

	public void SetPuniconSpriteColor(int index, Color color)
	{
		puniconColor[index] = color;
	}

	public void SetPunicon(int index, bool isEnable)
	{
		punicon[index] = isEnable;
	}

	public void SetPuniconSweep(int index, bool isEnable)
	{
		puniconSweep[index] = isEnable;
	}
}
