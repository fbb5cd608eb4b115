/*
 * Pause menu panel. Setup fills its labels from the global quest and deck data and picks one of
 * three layouts: buttons only when labels are ignored, a coop layout with location, mission and
 * leader skill, and a solo layout that also lists three sub-missions and the friend's leader
 * skill. Button handlers report the choice to the owner through onComplete. OpenOption opens the
 * option screen as a child and takes a snapshot of four layout settings. When the screen closes,
 * it rebuilds the in-game UI if any of those settings changed.
 */
using UnityEngine;

public class UI_InGamePauseMenu : MonoBehaviour {

    [HideInInspector] public UIPanel panel;
    
    [SerializeField]
    private UISprite bg;

    [SerializeField]
    private UILabel locationName;
    
    [SerializeField]
    private UILabel missionName;
    
    [SerializeField]
    private UILabel missionPurpose;
    
    [SerializeField]
    private UILabel leaderSkillName;

    [SerializeField]
    private UILabel leaderSkillDesc;

    [SerializeField]
    private UILabel friendSkillRoot;

    [SerializeField]
    private UILabel friendSkillName;

    [SerializeField]
    private UILabel friendSkillDesc;

    [SerializeField]
    private UISprite closeButton;

    [SerializeField]
    private UISprite optionButton;

    [SerializeField]
    private UISprite retireButton;

    /// <summary>
    /// Setup indexes these arrays 0 to 2 directly, so each must hold three assigned entries.
    /// </summary>
    [SerializeField]
    private UISprite[] subMissionIcons = new UISprite[3];
    [SerializeField]
    private UISprite[] subMissionIconShines = new UISprite[3];

    [SerializeField]
    private UILabel[] subMissions = new UILabel[3];

    [SerializeField]
    private UISprite[] separators = new UISprite[3];
    
    [SerializeField]
    private UIWidget bgCollider;

    // Optionから戻った時に判定を行う値
    private ConfigModel.Param.HandednessType handedness;
    /// <summary>
    /// Snapshot values written by OpenOption and compared when the option screen closes.
    /// </summary>
    private ConfigModel.Param.MiniMapPos miniMapPos = ConfigModel.Param.MiniMapPos.Unknown;
    private ConfigModel.Param.FriendIconPos friendIconPos = ConfigModel.Param.FriendIconPos.Unknown;
    private ConfigModel.Param.SkillButtonPos skillButtonPos = ConfigModel.Param.SkillButtonPos.Unknown;

    public enum PushedButton {
        Close,
        Option,
        Retire
    }

    /// <summary>
    /// Set by the owner to receive which button was pressed; each handler does nothing while it is
    /// null.
    /// </summary>
    [HideInInspector]
    public System.Action<PushedButton> onComplete;

    private UI_Option option;
    
    /// <summary>
    /// isIgnoreLabel takes precedence over isCoop, and the scenario check at the end applies to
    /// every layout.
    /// </summary>
    public void Setup(bool isCoop, bool isIgnoreLabel = false) {
        if (isIgnoreLabel) {
            // With every label hidden the background shrinks to 200, option and retire move to y 0
            // and close to y 100.
            bg.height = 200;

            locationName.gameObject.SetActive(false);
            missionName.gameObject.SetActive(false);
            missionPurpose.gameObject.SetActive(false);
            leaderSkillName.gameObject.SetActive(false);
            leaderSkillDesc.gameObject.SetActive(false);

            optionButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, 0, optionButton.transform.localPosition.z);
            retireButton.transform.localPosition = new Vector3(retireButton.transform.localPosition.x, 0, retireButton.transform.localPosition.z);
            closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, 100, closeButton.transform.localPosition.z);

            subMissions[0].gameObject.SetActive(false);
            subMissions[1].gameObject.SetActive(false);
            subMissions[2].gameObject.SetActive(false);

            subMissionIcons[0].gameObject.SetActive(false);
            subMissionIcons[1].gameObject.SetActive(false);
            subMissionIcons[2].gameObject.SetActive(false);

            separators[0].gameObject.SetActive(false);
            separators[1].gameObject.SetActive(false);
            separators[2].gameObject.SetActive(false);

            friendSkillRoot.gameObject.SetActive(false);
            friendSkillName.gameObject.SetActive(false);
            friendSkillDesc.gameObject.SetActive(false);
        } else {
            // These reads assume the current location, quest, generated quest and deck leader are
            // already set in GlobalDataManager.
            locationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
            missionName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
            missionPurpose.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement;
            // A non-empty lot objective from the generated quest replaces the quest's fixed clear
            // requirement.
            if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.lotObjective)) {
                missionPurpose.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement;
            } else {
                missionPurpose.text = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.lotObjective;
            }
            leaderSkillName.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillName;
            leaderSkillDesc.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillDescription;

            if (isCoop)
            {
                // The coop layout is 450 tall and stacks location, separator, mission and purpose
                // at fixed heights. It hides the sub-missions and friend skill, puts option and
                // retire at y -145 and close at y 164.
                bg.height = 450;

                locationName.transform.localPosition = new Vector3(0, 171, 0);
                separators[0].transform.localPosition = new Vector3(0, 138, 0);

                missionName.transform.localPosition = new Vector3(0, 93, 0);
                missionPurpose.transform.localPosition = new Vector3(0, 60, 0);

                separators[1].transform.localPosition = new Vector3(0, 23.7f, 0);

                subMissions[0].gameObject.SetActive(false);
                subMissions[1].gameObject.SetActive(false);
                subMissions[2].gameObject.SetActive(false);

                subMissionIcons[0].gameObject.SetActive(false);
                subMissionIcons[1].gameObject.SetActive(false);
                subMissionIcons[2].gameObject.SetActive(false);

                separators[2].gameObject.SetActive(false);

                friendSkillRoot.gameObject.SetActive(false);
                friendSkillName.gameObject.SetActive(false);
                friendSkillDesc.gameObject.SetActive(false);

                optionButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, -145, optionButton.transform.localPosition.z);
                retireButton.transform.localPosition = new Vector3(retireButton.transform.localPosition.x, -145, retireButton.transform.localPosition.z);
                closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, 164, closeButton.transform.localPosition.z);
            }
            else
            {
                // Line breaks are removed so each sub-mission name stays on one label line.
                subMissions[0].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Name.Replace("\n", string.Empty);
                subMissions[1].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Name.Replace("\n", string.Empty);
                subMissions[2].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Name.Replace("\n", string.Empty);

                // Each icon shows the on or off sprite by its sub-mission's IsCleared flag, and
                // the shine below is shown only for cleared ones.
                subMissionIcons[0].spriteName = !Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";
                subMissionIcons[1].spriteName = !Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";
                subMissionIcons[2].spriteName = !Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";

                subMissionIconShines[0].gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared);
                subMissionIconShines[1].gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared);
                subMissionIconShines[2].gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared);

                if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
                {
                    // The friend leader skill is shown only for a followed helper or a guild
                    // member; any other helper gets a message in the name label and no
                    // description.
                    if (Singleton<GlobalDataManager>.I.m_HelperInfo.following || Singleton<GlobalDataManager>.I.m_HelperInfo.guildMemberFlag)
                    {
                        friendSkillName.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillName;
                        friendSkillDesc.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillDescription;
                    }
                    else
                    {
                        friendSkillName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INVALID_FOLLOWER_LEADER_SKILL);
                        friendSkillDesc.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // With no helper at all both skill labels are hidden.
                    friendSkillName.gameObject.SetActive(false);
                    friendSkillDesc.gameObject.SetActive(false);
                }
            }
        }

        // Scenario play never offers retire, whichever layout was chosen.
        if (Singleton<InGameManager>.I.IsScenario) {
            retireButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// panel is hidden from the inspector, so whoever creates the menu must assign it before Start
    /// sizes the click-blocking collider to it.
    /// </summary>
    void Start() {
        bgCollider.width = (int) panel.width;
        bgCollider.height = (int) panel.height;
    }

    void Update() {
       
    }

    public void OpenOption() {
        // The prefab is loaded from Resources on each call. It is then parented to this menu and
        // its local transform reset, so it sits at the menu origin at unit scale.
        option = ((GameObject) Instantiate(Resources.Load("UI/Prefabs/UI_Option"))).GetComponent<UI_Option>();
        option.transform.parent = this.transform;
        option.transform.localPosition = Vector3.zero;
        option.transform.localRotation = Quaternion.identity;
        option.transform.localScale = Vector3.one;

        // オプション閉じた時を判定すするために今の値を記憶しておく
        handedness = Singleton<GlobalDataManager>.I.m_Config.handednessType;
        miniMapPos = Singleton<GlobalDataManager>.I.m_Config.miniMap;
        friendIconPos = Singleton<GlobalDataManager>.I.m_Config.friendIcon;
        skillButtonPos = Singleton<GlobalDataManager>.I.m_Config.skillButton;

        // The callback compares the four stored settings with the current config. Any difference
        // triggers ResetInGameUI; in every case it then destroys the option object and clears the
        // reference.
        option.Open(true, () =>
        {
            // オプションから戻った時に通常(右)・左ボタンの切り替わりや、ミニマップやフレンド
            // スキルボタンの位置設定が変わっていたらUIボタンの位置などをリロードする
            if (handedness != Singleton<GlobalDataManager>.I.m_Config.handednessType || miniMapPos != Singleton<GlobalDataManager>.I.m_Config.miniMap ||
                friendIconPos != Singleton<GlobalDataManager>.I.m_Config.friendIcon || skillButtonPos != Singleton<GlobalDataManager>.I.m_Config.skillButton)
            {
                Singleton<InGameManager>.I.ResetInGameUI();
            }
            
            Destroy(option.gameObject);
            option = null;

            return;
        });
    }

    /// <summary>
    /// Invokes the given callback at once when it is not null; nothing else is closed or animated
    /// here.
    /// </summary>
    public void Close(System.Action onComplete) {
        if (onComplete != null) {
            onComplete();
        }
    }

    /// <summary>
    /// The button object argument is not used; only the PushedButton value reaches the owner.
    /// </summary>
    private void OnClickRetire(GameObject buttonObj) {
        if (onComplete != null) {
            onComplete(PushedButton.Retire);
        }
    }

    private void OnClickOption(GameObject buttonObj) {
        if (onComplete != null) {
            onComplete(PushedButton.Option);
        }
    }

    private void OnClickClose(GameObject buttonObj) {
        if (onComplete != null) {
            // The virtual stick is shown again only when InGameManager is valid and has one, and
            // only when a listener exists.
            if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick!=null)
            {
                Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
            }
            
            onComplete(PushedButton.Close);
        }
    }
}
