/*
 * Shows the result of a single weapon draw. It loads the weapon's 3D model, places it under the
 * first panel of weaponPanelList with a per-type scale, position and rotation, fills that panel's
 * labels and sprites, and spins the model every frame. Open starts the OpenImp coroutine, which
 * also sets the crystal display and buttons from the owning UI_Gacha and the environment flags. It
 * then fades the screen in and either shows a notice dialog or goes straight on to the tutorial
 * hint. The back and retry handlers pass false or true to the callback handed to Open, and
 * OnDestroy releases the model loaded in OpenImp together with any talk or finger objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaWeaponResult : UIController
{
	/// <summary>
	/// Inspector-assigned references for one result panel; PutWeaponInfo writes into these fields,
	/// and OpenImp parents the loaded model under obj.
	/// </summary>
	[Serializable]
	public class WeaponInfo
	{
		public GameObject obj;
		public GameObject obj2;
		public List<UISprite> rarity;
		public UISprite weaponSprite;
		public UILabel name;
		public UILabel hit;
		public UILabel atk;
		public UILabel def;
		public UILabel agi;
		public UILabel weaponSkillName1;
		public List<UILabel> weaponSkillNameList;
		public UISprite effect1label;
		public UILabel effect1;
		public UISprite effect2label;
		public UILabel effect2;
	}

	[SerializeField]
	public UIButton m_ButtonBack;

	[SerializeField]
	public UIButton m_ButtonOnceMore;

	[SerializeField]
	private UIPanel weaponPanel;

	[SerializeField]
	private List<WeaponInfo> weaponPanelList;

	[SerializeField]
	private UILabel m_LabelCrystalNum;

	[SerializeField]
	private Camera camera3D;

	[SerializeField]
	private UISprite m_SpriteBaseShort;

	[SerializeField]
	private GameObject m_ObjCrystalNum;

	/// <summary>
	/// Digit sprites showing the crystal cost of the last draw; OpenImp sets them only when
	/// autoPullMapWeaponGacha is off.
	/// </summary>
	[SerializeField]
	private UI_GachaWeaponResultMulti.NumSprite m_NumJewel;

	/// <summary>
	/// The weapon being shown, stored by OpenImp; PutWeaponInfo reads it, and OnDestroy uses its
	/// model path to release the loaded asset.
	/// </summary>
	private WeaponModel.Param m_Weapon;

	/// <summary>
	/// When false, OpenImp shows m_SpriteBaseShort and hides the crystal count, instead of the
	/// reverse; UI_GachaWeaponResultMulti clears it before calling Open.
	/// </summary>
	public bool ButtonEnable = true;

	private Action<bool> completeCallback;

	/// <summary>
	/// Instantiated models that Update rotates; entries whose objects have been destroyed compare
	/// equal to null in Unity and are skipped there.
	/// </summary>
	private List<GameObject> weaponList = new List<GameObject>();

	private UI_SimpleTalk m_SimpleTalk;

	private GameObject m_Finger;

	public UI_Gacha Owner
	{
		get;
		set;
	}

	/// <summary>
	/// Unloads the model with this component as owner, matching the LoadAsync call in OpenImp that
	/// also passed this; skipped when Open never ran or the path is empty.
	/// </summary>
	private void OnDestroy()
	{
		if (m_Weapon != null)
		{
			string modelPath = m_Weapon.GetModelPath(false);
			if (!string.IsNullOrEmpty(modelPath))
			{
				Singleton<ResourceManager>.I.Unload(modelPath, this);
			}
		}
		DestroySimpleTalk();
		DestroyFinger(true);
	}

	/// <summary>
	/// The work runs as a coroutine, so fields such as completeCallback are set before this
	/// returns, but the model appears only after loading finishes.
	/// </summary>
	public void Open(WeaponModel.Param param, bool isPresent, bool doNotify, Action<bool> onComplete)
	{
		StartCoroutine(OpenImp(param, isPresent, doNotify, onComplete));
	}

	private IEnumerator OpenImp(WeaponModel.Param param, bool isPresent, bool doNotify, Action<bool> onComplete)
	{
		// Blocks input through the common UI until onResultDialogComplete clears it at the end of
		// the sequence.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		m_Weapon = param;
		completeCallback = onComplete;
		RefreshCrystalNum();
		// Auto-pull mode hides both the crystal count and the retry button; otherwise the crystal
		// display follows ButtonEnable.
		if (!Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha)
		{
			if (m_NumJewel != null)
			{
				m_NumJewel.Num = Owner.LastWeaponGachaInfo.crystalNum;
			}
			if (ButtonEnable)
			{
				if (m_SpriteBaseShort != null)
				{
					m_SpriteBaseShort.gameObject.SetActive(false);
				}
				if (m_ObjCrystalNum != null)
				{
					m_ObjCrystalNum.SetActive(true);
				}
			}
			else
			{
				if (m_SpriteBaseShort != null)
				{
					m_SpriteBaseShort.gameObject.SetActive(true);
				}
				if (m_ObjCrystalNum != null)
				{
					m_ObjCrystalNum.SetActive(false);
				}
			}
			// The tutorial draw hides the crystal count even when ButtonEnable would show it.
			if (Owner.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL)
			{
				m_ObjCrystalNum.SetActive(false);
			}
		}
		else
		{
			if (m_ObjCrystalNum != null)
			{
				m_ObjCrystalNum.SetActive(false);
			}
			if (m_ButtonOnceMore != null)
			{
				m_ButtonOnceMore.gameObject.SetActive(false);
			}
		}
		string path = m_Weapon.GetModelPath(false);
		AssetModel asset = null;
		// The load callback fills asset; if it stays null the panel is never filled, but the fade
		// and completion steps below still run.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, delegate(AssetModel a)
		{
			asset = a;
		}, true, false, true));
		if (null != asset)
		{
			weaponPanelList[0].obj.SetActive(true);
			GameObject gameObject = UnityEngine.Object.Instantiate(asset.asset) as GameObject;
			gameObject.transform.parent = weaponPanelList[0].obj.transform;
			// Puts the model and its children on camera3D's layer, passed by name.
			Util.SetLayerInChildren(gameObject.transform, LayerMask.LayerToName(camera3D.gameObject.layer));
			// Registering the model here is what makes Update spin it.
			weaponList.Add(gameObject);
			// Each weapon type gets its own scale, offset and tilt; any type not listed falls to
			// the default case.
			switch (m_Weapon.WeaponType)
			{
			case Refer.WeaponType.Sword:
				gameObject.transform.localScale = Vector3.one * 700f;
				gameObject.transform.localPosition = new Vector3(0f, -60f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(280f, 90f, 270f));
				break;
			case Refer.WeaponType.Glove:
				gameObject.transform.localScale = Vector3.one * 1200f;
				gameObject.transform.localPosition = new Vector3(0f, 90f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(316f, 270f, 90f));
				break;
			case Refer.WeaponType.Rod:
				gameObject.transform.localScale = Vector3.one * 600f;
				gameObject.transform.localPosition = new Vector3(0f, 120f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(290f, 90f, 270f));
				break;
			case Refer.WeaponType.Axe:
				gameObject.transform.localScale = Vector3.one * 500f;
				gameObject.transform.localPosition = new Vector3(0f, 100f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(280f, 90f, 260f));
				break;
			case Refer.WeaponType.Spear:
				gameObject.transform.localScale = Vector3.one * 500f;
				gameObject.transform.localPosition = new Vector3(0f, -50f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(290f, 90f, 270f));
				break;
			case Refer.WeaponType.Bow:
				gameObject.transform.localScale = Vector3.one * 800f;
				gameObject.transform.localPosition = new Vector3(0f, 180f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(290f, 270f, 270f));
				break;
			default:
				gameObject.transform.localScale = Vector3.one * 400f;
				gameObject.transform.localPosition = new Vector3(0f, 180f);
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(316f, 90f, 270f));
				break;
			}
			WeaponInfo weaponInfo = weaponPanelList[0];
			if (weaponInfo != null)
			{
				PutWeaponInfo(weaponInfo);
			}
		}
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true, null, false);
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeIn(0f, time, null, null);
		// Waits three quarters of the 0.3 s fade, that is 0.225 s, so the dialog or hint comes up
		// while the fade is still finishing.
		yield return new WaitForSeconds(time * 0.75f);
		// Reached by one of three routes: called directly when doNotify is false or isPresent is
		// false, or run as the OK dialog's callback when both are true. It releases the input
		// block and then offers the tutorial hint.
		Action<Dialog.Result> onResultDialogComplete = delegate
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			TutorialGachaWeaponResult();
		};
		if (doNotify)
		{
			if (!isPresent)
			{
				onResultDialogComplete(Dialog.Result.No);
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_WEAPON_OVER), onResultDialogComplete, false);
			}
		}
		else
		{
			onResultDialogComplete(Dialog.Result.None);
		}
		yield break;
	}

	/// <summary>
	/// Fills one panel from m_Weapon.
	/// </summary>
	private void PutWeaponInfo(WeaponInfo weaponInfo)
	{
		if (weaponInfo == null)
		{
			return;
		}
		weaponInfo.obj.collider.enabled = false;
		weaponInfo.obj.SetActive(true);
		weaponInfo.weaponSprite.spriteName = m_Weapon.GetSpriteElmName();
		weaponInfo.name.text = m_Weapon.name;
		weaponInfo.hit.text = m_Weapon.hit.ToString();
		weaponInfo.atk.text = m_Weapon.atk.ToString();
		weaponInfo.def.text = m_Weapon.def.ToString();
		weaponInfo.agi.text = m_Weapon.agi.ToString();
		if (weaponInfo.weaponSkillName1 != null)
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
			weaponInfo.weaponSkillName1.text = ((!string.IsNullOrEmpty(m_Weapon.wsName1)) ? m_Weapon.wsName1 : message);
		}
		// Skill labels are filled first and then laid out by how many ended up non-empty, so these
		// two steps must stay in this order.
		if (weaponInfo.weaponSkillNameList != null && weaponInfo.weaponSkillNameList.Count > 0)
		{
			WeaponModel.Param weapon = m_Weapon;
			int skillCount = weapon.SkillCount;
			// With no skills, every label is cleared and only the first shows the no-skill
			// message, which the layout below then centres as a single label.
			if (skillCount == 0)
			{
				weaponInfo.weaponSkillNameList.ForEach(delegate(UILabel x)
				{
					x.text = string.Empty;
				});
				weaponInfo.weaponSkillNameList[0].text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
			}
			else
			{
				foreach (var item in weaponInfo.weaponSkillNameList.Select((UILabel v, int i) => new { v, i }))
				{
					int i = item.i;
					UILabel v = item.v;
					// Labels at index skillCount and above are cleared; an index past 3 that is
					// still below skillCount matches no case and keeps its old text.
					if (i < skillCount)
					{
						switch (i)
						{
						case 0:
							v.text = weapon.wsName1;
							break;
						case 1:
							v.text = weapon.wsName2;
							break;
						case 2:
							v.text = weapon.wsName3;
							break;
						case 3:
							v.text = weapon.wsName4;
							break;
						}
					}
					else
					{
						v.text = string.Empty;
					}
				}
			}
			int singleRowY = -23;
			int firstRowY = 0;
			int secondRowY = -46;
			int centerX = 180;
			int leftX = 0;
			int rightX = 360;
			// Counts filled labels rather than using skillCount, so an empty skill name shrinks
			// the layout. For example, three filled labels place labels 0 and 1 at x 0 and x 360
			// on row y 0, and label 2 at x 0, y -46. A count of 0 or above 4 leaves positions
			// unchanged.
			int labelCount = weaponInfo.weaponSkillNameList.Count((UILabel label) => !string.IsNullOrEmpty(label.text));
			List<UILabel> list = weaponInfo.weaponSkillNameList;
			switch (labelCount)
			{
			case 1:
                if (list[0] != null) { list[0].transform.localPosition = new Vector3(centerX, (float)singleRowY); }
				break;
			case 2:
                if (list[0] != null) { list[0].transform.localPosition = new Vector3(leftX, (float)singleRowY); }
                if (list[1] != null) { list[1].transform.localPosition = new Vector3(rightX, (float)singleRowY); }
				break;
			case 3:
                if (list[0] != null) { list[0].transform.localPosition = new Vector3(leftX, (float)firstRowY); }
                if (list[1] != null) { list[1].transform.localPosition = new Vector3(rightX, (float)firstRowY); }
                if (list[2] != null) { list[2].transform.localPosition = new Vector3(leftX, (float)secondRowY); }
				break;
			case 4:
                if (list[0] != null) { list[0].transform.localPosition = new Vector3(leftX, (float)firstRowY); }
                if (list[1] != null) { list[1].transform.localPosition = new Vector3(rightX, (float)firstRowY); }
                if (list[2] != null) { list[2].transform.localPosition = new Vector3(leftX, (float)secondRowY); }
                if (list[3] != null) { list[3].transform.localPosition = new Vector3(rightX, (float)secondRowY); }
				break;
			}
		}
		// Element damage shows its icon and elemAtk; without it the icon hides and effect1 gets
		// the none message.
		if (weaponInfo.effect1label != null)
		{
			if (m_Weapon.HasElementDamage())
			{
				weaponInfo.effect1label.gameObject.SetActive(true);
				weaponInfo.effect1label.spriteName = m_Weapon.GetSpriteElementName();
				weaponInfo.effect1.text = m_Weapon.elemAtk.ToString();
			}
			else
			{
				weaponInfo.effect1label.gameObject.SetActive(false);
				weaponInfo.effect1.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
			}
		}
		// A bad status shows its icon and the CMN_LV text followed by statLv; without one the icon
		// hides and effect2 shows whatever GetBadStatusName returns.
		if (weaponInfo.effect2label != null)
		{
			if (m_Weapon.HasBadStatus())
			{
				weaponInfo.effect2label.gameObject.SetActive(true);
				weaponInfo.effect2label.spriteName = m_Weapon.GetSpriteBadStatusName();
				weaponInfo.effect2.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), m_Weapon.statLv);
			}
			else
			{
				weaponInfo.effect2label.gameObject.SetActive(false);
				weaponInfo.effect2.text = m_Weapon.GetBadStatusName();
			}
		}
		// Star i is shown only while i is below rarity; for example, rarity 3 with five stars
		// shows stars 0 to 2. Every star gets the same sprite name.
		foreach (var star in weaponInfo.rarity.Select((UISprite v, int i) => new
		{
			v,
			i
		}))
		{
			star.v.gameObject.SetActive(star.i < m_Weapon.rarity);
			star.v.spriteName = m_Weapon.GetRarityStarSpriteName(false);
		}
	}

	/// <summary>
	/// Fills the GACHA_HOLD_CRYSTAL message template with the player's current crystal count;
	/// OpenImp calls this each time the screen opens.
	/// </summary>
	public void RefreshCrystalNum()
	{
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	/// <summary>
	/// Adds DeltaTime3D times 20 degrees to each model's local y angle every frame. The loop brings
	/// the angle back to 360 or below before the rotation is rebuilt.
	/// </summary>
	private void Update()
	{
		foreach (GameObject current in this.weaponList)
		{
			if (null != current)
			{
				Vector3 eulerAngles = current.transform.localRotation.eulerAngles;
				eulerAngles.y += Singleton<TimeManager>.I.DeltaTime3D * 20f;
				while (eulerAngles.y > 360f)
				{
					eulerAngles.y -= 360f;
				}
				current.transform.localRotation = Quaternion.Euler(eulerAngles);
			}
		}
	}

	/// <summary>
	/// Destroys any earlier talk object first, so m_SimpleTalk tracks one instance at a time, and
	/// OnDestroy also removes that instance.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		this.DestroySimpleTalk();
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = Vector3.one;
		this.m_SimpleTalk = gameObject.GetComponent<UI_SimpleTalk>();
		return this.m_SimpleTalk;
	}

	private void DestroySimpleTalk()
	{
		if (this.m_SimpleTalk != null)
		{
			UnityEngine.Object.Destroy(this.m_SimpleTalk.gameObject);
			this.m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// Adds the finger hint on the back button only for the tutorial draw outside auto-pull mode;
	/// OpenImp's completion step calls this.
	/// </summary>
	public void TutorialGachaWeaponResult()
	{
		if (Owner.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL && !Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha)
		{
			CreateFinger(this.m_ButtonBack.gameObject, true, true, true, 0f, 0f, string.Empty);
		}
	}

	/// <summary>
	/// Back reports false and retry reports true to the callback from Open; before Open has stored
	/// one, a press does nothing.
	/// </summary>
	private void OnButtonBack()
	{
		if (completeCallback != null)
		{
			completeCallback.Invoke(false);
		}
	}

	private void OnButtonGacha()
	{
		if (completeCallback != null)
		{
			completeCallback.Invoke(true);
		}
	}
}
