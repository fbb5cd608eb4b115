/*
 * Renders one day cell of the login-stamp grid. Open sets the background, the day number sprite,
 * the reward count digits, the reward icon and the stamp state, then activates the cell. Textures
 * come from the dictionary preloaded by the grid, and missing ones are only logged. A Now cell
 * plays a drop-in stamp animation, and the completion callback runs only at the end of that
 * animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;

public class UI_LoginStampItem : MonoBehaviour
{
	/// <summary>
	/// Horizontal step per digit used to place the multiply sign. Two digits put it at x = -20.
	/// </summary>
	private const float COUNT_WIDTH = -10.0f;

	[SerializeField]
	private UITexture m_RewardIconTexture;
    [SerializeField]
    private UISprite m_Number;
    [SerializeField]
    private UISprite m_Bg;
	[SerializeField]
	private GameObject m_MultiplyTexture;
	[SerializeField]
	private List<UISprite> m_CountSpriteList;
    [SerializeField]
    private GameObject m_StampIcon;
    [SerializeField]
    private GameObject m_Particle;
    [SerializeField]
    private UISprite m_SpriteIcon;
    [SerializeField]
    private UISprite[] m_RarityIcons;

	private LoginStampModel.LoginStampInfo m_StampInfo;

    /// <summary>
    /// Right-edge cells keep their light background even when stamped.
    /// </summary>
    private bool isRightEdge;

    public enum Type
    {
        None,
        Now,
        Already,
    }

    private Type stampType = Type.None;

	private Action m_OnComplete;

    public void Open(LoginStampModel.LoginStampInfo stampInfo, Type sType, Dictionary<string, UnityEngine.Texture2D> assetDictionary, bool isRightEdge, Action onComplete)
	{
        this.isRightEdge = isRightEdge;
        m_StampInfo = stampInfo;
		m_OnComplete = onComplete;
        
        SetBg(isRightEdge);
        SetNumber(stampInfo.number);

        SetRewardCountSprite();
        SetRewardTypeIcon(stampInfo, assetDictionary);
        SetStampTypeIcon(sType);

        gameObject.SetActive(true);
    }

    private void SetBg(bool isRightEdge) {
        if (isRightEdge) {
            m_Bg.spriteName = "loginstamp_light";
        } else {
            m_Bg.spriteName = "loginstamp_box1";
        }
    }

    private void SetNumber(int number) {
        // Day 5 selects the sprite "loginstamp_number_5".
        m_Number.spriteName = "loginstamp_number_" + number;
    }

    private void SetRewardTypeIcon(LoginStampModel.LoginStampInfo stamp, Dictionary<string, UnityEngine.Texture2D> assetDictionary) {
        // Both icon kinds and all rarity marks are reset first, so only the branch below decides
        // what is visible.
        m_RewardIconTexture.gameObject.SetActive(false);
        m_SpriteIcon.gameObject.SetActive(false);
        setRarity(0);

		switch(stamp.BonusType)
		{
		case LoginStampModel.LoginStampInfo.TypeIndex.Gold:
			m_SpriteIcon.gameObject.SetActive(true);
			m_SpriteIcon.spriteName = "icn_money";
			break;
		case LoginStampModel.LoginStampInfo.TypeIndex.Crystal:
			m_SpriteIcon.spriteName = "img_crystal";
			m_SpriteIcon.gameObject.SetActive(true);
			break;
		case LoginStampModel.LoginStampInfo.TypeIndex.Item:
			setTexture(ItemModel.GetImagePath(stamp.iId), assetDictionary);
			break;
		case LoginStampModel.LoginStampInfo.TypeIndex.Soul:
			m_SpriteIcon.spriteName = "icn_soul_square";
			m_SpriteIcon.gameObject.SetActive(true);
			break;
		case LoginStampModel.LoginStampInfo.TypeIndex.Card:
			setTexture(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, stamp.cId), assetDictionary);
			setRarity(stamp.cRarity);
			break;
		case LoginStampModel.LoginStampInfo.TypeIndex.Building:
			setTexture(BuildingModel.BuildingInfo.GetImagePath(stamp.buildingModelId), assetDictionary);
			break;
		case LoginStampModel.LoginStampInfo.TypeIndex.Weapon:
			setTexture(WeaponModel.GetImagePath(stamp.wId), assetDictionary);
			setRarity(stamp.wRarity);
			break;
		// Any reward type not listed falls back to the card sprite.
		default:
			m_SpriteIcon.spriteName = "icn_card";
			m_SpriteIcon.gameObject.SetActive(true);
			break;
		}
	}

	void setTexture(string path, Dictionary<string, UnityEngine.Texture2D> m_assetDictionary) {
        if (string.IsNullOrEmpty(path)) {
            Debug.Log("could not find texture : null");
            return;
        }
		// A path that was not preloaded leaves the texture hidden, so the cell shows no reward
		// image.
		if (m_assetDictionary.ContainsKey(path)) {
			m_RewardIconTexture.gameObject.SetActive(true);
			m_RewardIconTexture.mainTexture = m_assetDictionary[path];
		} else {
            Debug.Log("could not find texture : " + path);
		}
	}

	/// <summary>
	/// Turns on the first rarity icons. With five icons, rarity 3 shows indices 0 to 2 and hides 3
	/// and 4, and 0 hides them all.
	/// </summary>
	void setRarity(int rarity) {
		for (int i = 0; i < m_RarityIcons.Length; ++i) {
			if (i < rarity) {
				m_RarityIcons[i].gameObject.SetActive(true);
			} else {
				m_RarityIcons[i].gameObject.SetActive(false);
			}
		}
	}
	
	private void SetRewardCountSprite()
	{
		string numText = m_StampInfo.Num.ToString();
		int numDigit = numText.Length;
		// Sprites are filled from the last digit backwards. For Num 25, sprite 0 gets "5" and
		// sprite 1 gets "2". Sprites past the digit count are not touched.
		for (int i = 0; i < m_CountSpriteList.Count; i++) {
			int numNo = numDigit - 1 - i;
			if (0 <= numNo) {
				UISprite sprite = m_CountSpriteList[i];
				sprite.spriteName = "login_nanber_" + numText.Substring(numNo, 1);
                sprite.gameObject.SetActive(true);
			}
		}

		Vector3 multiplyPos = m_MultiplyTexture.transform.localPosition;
		m_MultiplyTexture.transform.localPosition = new Vector3(COUNT_WIDTH * numDigit, multiplyPos.y, multiplyPos.z);

		m_MultiplyTexture.SetActive(true);
	}

    private void SetStampTypeIcon(Type sType)
    {
        switch (sType) {
            case Type.Already:
                m_StampIcon.SetActive(true);
                // A stamped cell that is not on the right edge swaps box1 for box2.
                if (!isRightEdge) {
                    m_Bg.spriteName = "loginstamp_box2";
                }
                break;
            case Type.Now:
                StampEffect();
                break;
            default:
                m_StampIcon.SetActive(false);
                break;
        }
    }

    private void StampEffect()
    {
		// The prefab's scale is saved so the icon can shrink from 5x back to it.
		var scale = m_StampIcon.transform.localScale;
        m_StampIcon.transform.localScale = new Vector3(5f, 5f, 5f);
        m_StampIcon.SetActive(true);
        if (!isRightEdge) {
            m_Bg.spriteName = "loginstamp_box2";
        }

        // After a 0.3 second delay the icon shrinks over 0.2 seconds. iTween then calls
        // OnCompleteScaleTo by name on this GameObject, so renaming that method silently drops the
        // completion.
        iTween.ScaleTo(m_StampIcon, iTween.Hash("delay", 0.3f, "scale", scale, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.2f
                                                             , "oncomplete", "OnCompleteScaleTo", "oncompletetarget", this.gameObject));
    }

    private void OnCompleteScaleTo()
    {
		// Runs only for Now cells, once the stamp has landed, and plays the jingle and particles
		// before the callback.
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
        m_Particle.SetActive(true);
        if (m_OnComplete != null) {
            m_OnComplete();
        }
    }
}
