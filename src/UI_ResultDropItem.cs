using UnityEngine;

/// <summary>
/// One cell of the result's drop grid: the picture of a card, weapon or item dropped and its count.
/// A time attack reward cell also shows the grade it was given for.
/// </summary>
public class UI_ResultDropItem : MonoBehaviour
{
	/// <summary>
	/// One drop: its kind, picture (path, then the loaded texture) and count.
	/// </summary>
	public class DropItemInfo
	{
		public enum Type
		{
			Card,
			Weapon,
			Item,
		}

		public Type type;
		public string texturePath = string.Empty;
		public Texture2D texture;
		public int num;
	}

	[SerializeField] private UITexture m_TextureIcon;
	[SerializeField] private UILabel m_LabelNum;
	[SerializeField] private UISprite m_SpriteGrade;

	void Awake()
	{
		m_TextureIcon.gameObject.SetActive(false);
		m_LabelNum.gameObject.SetActive(false);
		m_SpriteGrade.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the drop; with isEffect the cell pops in.
	/// </summary>
	public void Open(DropItemInfo info, bool isEffect)
	{
		m_TextureIcon.gameObject.SetActive(true);
		m_TextureIcon.mainTexture = info.texture;
		// Cards and weapons come one by one; only items show a count.
		m_LabelNum.gameObject.SetActive(info.type == DropItemInfo.Type.Item);
		m_LabelNum.text = "x" + info.num;
		if (isEffect)
		{
			transform.localScale = Vector3.one * 1.5f;
			iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void SetTimeAttackGrade(int grade)
	{
		m_SpriteGrade.gameObject.SetActive(true);
		m_SpriteGrade.spriteName = "result_grade_" + ((QuestCompleteModel.TimeAttackRewards.TimeAttackGrade)grade).ToString().ToLower();
	}
}
