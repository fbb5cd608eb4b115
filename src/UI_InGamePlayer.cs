/*
 * The player's own party slot, with a character-change button that glows when this slot's
 * character can be swapped in or revived. Each Update runs the base gauges, then checks the shared
 * gate in IsEnableCharaChangeOrRevive. It then checks IsEnableRevive for a dead or puppet
 * character, or IsEnableChange for a live one, and eases the button between grey and white.
 * OnClickCharacter repeats those checks and either opens a continue dialog or performs the swap.
 * The IsPlayerChangeable flags on the UI's playerInfos are shared between slots and gate every
 * swap.
 */
using System;
using Message;
using UnityEngine;

public class UI_InGamePlayer : UI_InGameCharacter 
{
    #region フィールド
    /// <summary>
    /// キャラチェンジボタン
    /// </summary>
    public UISprite charaChangeButton;

    /// <summary>
    /// キャラチェンジャボタンの色の遷移のカウンタ
    /// </summary>
    private float colorChangeCounter;

    #endregion

    #region プロパティ
    /// <summary>
    /// プレイヤーの表示・非表示切替の許可
    /// </summary>
    public bool IsPlayerChangeable { get; set; }

    /// <summary>
    /// Only reset to zero in Awake within this class.
    /// </summary>
    public float PlayerChangeableTimer { get; set; }
    #endregion

    #region メソッド

    private void Awake()
	{
        IsPlayerChangeable = true;
        PlayerChangeableTimer = 0;

        // 4人の協力なら表示しない
		bool isDisplay = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4;
		if (isDisplay) {
			// 表示しない場合は子供を先に非表示にしておく
			charaChangeButton.gameObject.SetActive(false);
		}
	}
  
    //戦闘中のみのボタン制御
    protected override void Update()
    {
        base.Update();

        // Set for either a possible revive or a possible change; it means the button should glow.
        bool isReviveFlag = false;

        if (IsEnableCharaChangeOrRevive())
        {
            if (player.IsDead() || player.IsEnemyPuppet)
            {
                if(IsEnableRevive())
                {
                    //蘇生可能なら光るのがある
                    isReviveFlag = true;
                }
            }
            else
            {
                //キャラ切替ならば切替可能を行う
				if(IsEnableChange())
				{
                    //キャラ切替可能
                    isReviveFlag=true;					
				}
            }
        }

        //切替可能、蘇生可能のいずれかならば
        if (isReviveFlag)
        {
            if (colorChangeCounter < 1)
            {
                // Multiplying by 4 makes a full fade take a quarter second of 3D time; the counter
                // is clamped to 0..1 on both sides.
                colorChangeCounter += Singleton<TimeManager>.I.DeltaTime3D * 4;

                if (colorChangeCounter > 1f)
                    colorChangeCounter = 1f;
            }
        }
        else
        {
            if (colorChangeCounter > 0)
            {
                colorChangeCounter -= Singleton<TimeManager>.I.DeltaTime3D * 4;

                if (colorChangeCounter < 0f)
                    colorChangeCounter = 0f;
            }
        }

		// 1 - cos(counter × 90°) eases the fade: counter 0 gives 0 (grey 0.75), 0.5 gives about
		// 0.29, and 1 gives 1 (white), starting slow and ending fast.
		charaChangeButton.color = Color.Lerp(new Color(0.75f, 0.75f, 0.75f, 1f), Color.white, 1 - Mathf.Cos(Mathf.Deg2Rad * colorChangeCounter * 90));
	}

    /// <summary>
    /// キャラ切替可能もしくはキャラ復帰の議連準備が整っているかどうか
    /// </summary>
    /// <returns></returns>
    private bool IsEnableCharaChangeOrRevive()
    {
        // Every check must pass: an attached player, operation allowed, this slot occupied, stage
        // in the playing state, and own character present and not using a skill. Outside
        // four-player coop the character must also not be in Normal acting mode and must have no
        // Conversion, Sleep or Stickiness status.
        if (player == null)
            return false;

        //操作不能ならメニューは出ない
        if (Singleton<InGameManager>.I.IsValidOperation == false)
            return false;

        //プレイヤーが操作不能であれば動かないようにする
        if (Singleton<InGameManager>.I.players[player.PlayerSlotNo] == null)
            return false;

        if (Singleton<StageManager>.IsValid() == false)
            return false;

        if (Singleton<StageManager>.I.StateContext == null)
            return false;

        if (Singleton<StageManager>.I.StateContext.CurrentState == null)
            return false;

        //プレイ中かどうかの判定
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
            return false;

        // キャラクターマネージャーが有効かを確認
        if (Singleton<CharacterManager>.IsValid() == false)
            return false;

        Character currentChara = Singleton<CharacterManager>.I.myChara;

		if(currentChara == null) return false;

        if(currentChara.IsSkillPlaying) return false;

        if (!Singleton<CoopManager>.I.IsCoop4)
        {
            if (currentChara.ActingAction == Character.ActingActionMode.Normal)
                return false;

            // 機械化ステータスの場合はチェンジ不可
            if (currentChara.GetStatus(Refer.Status.Conversion) != null) 
                return false;

            // 睡眠ステータスの場合はチェンジ不可
            if (currentChara.GetStatus(Refer.Status.Sleep) != null) 
                return false;

            // 捕縛ステータスの場合はチェンジ不可
            if (currentChara.GetStatus(Refer.Status.Stickiness) != null) 
                return false;
        }

        return true;
    }


    /// <summary>
    /// 復帰が可能かどうか
    /// </summary>
    /// <returns></returns>
    private bool IsEnableRevive()
    {
		bool ret = false;

		// In four-player coop revive is offered while your own character is alive and the coop can
		// still continue.
		if(Singleton<CoopManager>.I.IsCoop4) {
			ret = Singleton<CharacterManager>.I.myChara.IsAlive();
			// 誰かがゲームオーバーしてたら表示されて欲しくない
			if(!Singleton<CoopManager>.I.canCoopContinue()) ret = false;
		}
		else if(Singleton<CoopManager>.I.IsCoop2p) {
			ret = Singleton<CoopManager>.I.canCoopContinue();
		}
		else {
			// プレイヤーのアクティブ状態で判定
            if (player.PlayerSlotNo != 4)
            {
                ret = !player.gameObject.activeInHierarchy;
            }
            else
            {
                ret = player.gameObject.activeInHierarchy;
            }

            // 召喚間隔で止められたいるかどうか
            int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(Singleton<InGameManager>.I.CurrentCharacterSlotNo);
            if (Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable == false)
            {
                ret = false;
            }
		}

		return ret;
    }

	/// <summary>
	/// キャラクタチェンジが可能かどうかを解釈して返します。
	/// </summary>
	/// <returns></returns>
	private bool IsEnableChange()
	{
		if(Singleton<CoopManager>.I.IsCoop4) return false;
		if(Singleton<CoopManager>.I.IsCoop4 && player.PlayerSlotNo == 4) return false;

        // Both the clicked slot and the slot currently in play must be changeable, and clicking
        // the slot already in play does nothing.
        int prevUISlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(player.PlayerSlotNo);
        int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(Singleton<InGameManager>.I.CurrentCharacterSlotNo);

        // 出ていたキャラか出すキャラがチェンジできない状態なら
        if ((Singleton<InGameManager>.I.InGameUI.playerInfos[prevUISlotNo].IsPlayerChangeable == false) ||
			(Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable == false))
        {
            return false;
        }

		if(player.PlayerSlotNo == Singleton<InGameManager>.I.CurrentCharacterSlotNo) return false;

		return true;
	}

    /// <summary>
    /// Chara icon clicked.
    /// </summary>
    /// <param name="buttonObj">Button object.</param>
    private void OnClickCharacter(GameObject buttonObj)
    {
        if(IsEnableCharaChangeOrRevive() == false) return;//交替や蘇生が可能な状態でなければ行動しない

        if (player.IsDead() || player.IsEnemyPuppet )
        {
			// 協力中
			if (Singleton<CoopManager>.I.IsCoop) {
				// コンティニュー出来ない
				if (!Singleton<CoopManager>.I.canCoopContinue()) {
					// In coop with no continues left, an OK dialog is shown and no revive is
					// attempted.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_NO_CONTINUE_COUNT), null, false);
					return; // 自前の判定を使うのでリターン
				}
				
				if(IsEnableRevive()) Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(player.PlayerSlotNo);
			}
			else {
	            if(IsEnableRevive()) Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(player.PlayerSlotNo);
			}
            return;
        }    
     
		if(!IsEnableChange()) return;

        int nextUiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(player.PlayerSlotNo);
        int prevUiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(Singleton<InGameManager>.I.CurrentCharacterSlotNo);

        // 切り替えた子と切り替わる子両方共キャラクタを切り替えれないようにしておく
        Singleton<InGameManager>.I.InGameUI.playerInfos[prevUiSlotNo].IsPlayerChangeable = false;
        Singleton<InGameManager>.I.InGameUI.playerInfos[nextUiSlotNo].IsPlayerChangeable = false;

        //今いるプレイヤーをスポーン画面に返す
        Singleton<InGameManager>.I.ReturnPlayer((Player)Singleton<CharacterManager>.I.myChara);

        //触ったアイコンのプレイヤーを出現させる
        Singleton<InGameManager>.I.AppearPlayer(player.PlayerSlotNo, null);

        //2人協力ならば協力側にも通知する
        if (Singleton<CoopManager>.I.IsCoop2p)
            Singleton<CoopManager>.I.OnCoopCharacterChange(player.PlayerSlotNo, false);
    }
    #endregion
}
