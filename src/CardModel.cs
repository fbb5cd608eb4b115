/// <summary>
/// Holds one card's data as a serializable Param object in the result field and derives display and
/// loading information from it. Param carries master fields such as stats, skills, tribes,
/// evolution links and talk events, plus per-user fields, and its members turn them into flags,
/// lists, sprite names and resource paths. The weapon type used throughout comes from the
/// hundred-thousands digit of the card id, or of the model id for prefabs. Most animation paths
/// join directoryPath, a name from Motion and extention; the InGame list also reads global player
/// charge data and the action skill and attack tables. operator + overwrites a Param in place with
/// skill and description data from a detail record.
/// </summary>
public class CardModel : BaseModel {
	/// <summary>
	/// カード共通パラメータ
	/// </summary>
	public Param	result;

	/// <summary>
	/// カード共通パラメータ
	/// </summary>
	[System.Serializable]
	public class Param
	{
		#region UIDが使えない環境用の対応
		/// <summary>
		/// カードマスタ固有ID
		/// </summary>
		public int cId;
		/// <summary>
		/// Shared by every motion-path builder below: each path is directoryPath, then an animation
		/// name, then extention. A motion type of 3 and weapon type 2 give
		/// "Character/Animations/Player/anm_03020000.anim" in GetMotionPathsAll. Only
		/// GetMotionPathsAll adds prefix itself; the other builders take whole names from Motion or
		/// from action objects.
		/// </summary>
		private const string directoryPath = "Character/Animations/Player/";
		private const string prefix = "anm_";
		private const string extention = ".anim";
		/// <summary>
		/// ユーザー固有ID
		/// </summary>
		public string ucId = 0.ToString();
		#endregion
		/// <summary>
		/// キャラクターモデルID
		/// </summary>
		public int modelId;
		/// <summary>
		/// レアリティ
		/// </summary>
		public int rar;
		/// <summary>
		/// コスト
		/// </summary>
		public int cost;
		/// <summary>
		/// キャラクター名
		/// </summary>
		public string name = string.Empty;
		/// <summary>
		/// キャラクター愛称
		/// </summary>
		public string preName = string.Empty;
		/// <summary>
		/// CV名
		/// </summary>
		public string cvName;
		/// <summary>
		/// 説明
		/// </summary>
		public string desc = string.Empty;
		/// <summary>
		/// 英雄の証フラグ
		/// </summary>
		public int heroFlag;
		/// <summary>
		/// レベル
		/// </summary>
		public int lv;
		/// <summary>
		/// HP
		/// </summary>
		public XorInt hp;
		/// <summary>
		/// SP
		/// </summary>
		public XorInt sp;
		/// <summary>
		/// ATK
		/// </summary>
		public XorInt atk;
		/// <summary>
		/// DEF
		/// </summary>
		public XorInt def;
		/// <summary>
		/// HIT
		/// </summary>
		public XorInt hit;
		/// <summary>
		/// AGI
		/// </summary>
		public XorInt agi;
		/// <summary>
		/// コンボ連打段数
		/// </summary>
		public XorInt comboLevel;
		/// <summary>
		/// 攻撃発動回数
		/// </summary>
		public XorInt comboNum;
		/// <summary>
		/// モーションタイプ
		/// </summary>
		public XorInt motionType;
		/// <summary>
		/// エクシード
		/// </summary>
		public XorInt exceedCnt;
		/// <summary>
		/// エクシード最大値
		/// </summary>
		public XorInt exceedMaxCnt;
		/// <summary>
		/// HP加算値
		/// </summary>
		public XorInt addHp;
		/// <summary>
		/// SP加算値
		/// </summary>
		public XorInt addSp;
		/// <summary>
		/// ATK加算値
		/// </summary>
		public XorInt addAtk;
		/// <summary>
		/// DEF加算値
		/// </summary>
		public XorInt addDef;
		/// <summary>
		/// HIT加算値
		/// </summary>
		public XorInt addHit;
		/// <summary>
		/// AGI加算値
		/// </summary>
		public XorInt addAgi;
		/// <summary>
		/// 火属性無効化補正値
		/// </summary>
		public XorInt flameBlock;
		/// <summary>
		/// 鈍足属性無効化補正値
		/// </summary>
		public XorInt slowBlock;
		/// <summary>
		/// 不可属性無効化補正値
		/// </summary>
		public XorInt shockBlock;
		/// <summary>
		/// 暗闇属性無効化補正値
		/// </summary>
		public XorInt darkBlock;
		/// <summary>
		/// 睡眠属性無効化補正値
		/// </summary>
		public XorInt sleepBlock;
		/// <summary>
		/// 凍結属性無効化補正値
		/// </summary>
		public XorInt freezeBlock;
		/// <summary>
		/// 毒(HP)属性無効化補正値
		/// </summary>
		public XorInt poisonBlock;
		/// <summary>
		/// 毒(SP)属性無効化補正値
		/// </summary>
		public XorInt spPoisonBlock;
		/// <summary>
		/// 忘却属性無効化補正値
		/// </summary>
		public XorInt skillBanBlock;
		/// <summary>
		/// 混乱属性無効化補正値
		/// </summary>
		public XorInt conversionBlock;
		/// <summary>
		/// 斬攻撃無効化
		/// </summary>
		public XorInt slashBlock;
		/// <summary>
		/// 打攻撃無効化
		/// </summary>
		public XorInt beatBlock;
		/// <summary>
		/// 突き攻撃無効化
		/// </summary>
		public XorInt stabBlock;
		/// <summary>
		/// 魔法攻撃無効化
		/// </summary>
		public XorInt magicBlock;
		/// <summary>
		/// 火属性攻撃無効化
		/// </summary>
		public XorInt fireBlock;
		/// <summary>
		/// 水属性攻撃無効化
		/// </summary>
		public XorInt waterBlock;
		/// <summary>
		/// 雷属性攻撃無効化
		/// </summary>
		public XorInt thunderBlock;
		/// <summary>
		/// 闇属性攻撃無効化
		/// </summary>
		public XorInt elementDarkBlock;
		/// <summary>
		/// 光属性攻撃無効化
		/// </summary>
		public XorInt lightBlock;
		/// <summary>
		/// リーダースキルのパラメータ１
		/// </summary>
		public XorInt lsNum1;
		/// <summary>
		/// リーダースキルのパラメータ２
		/// </summary>
		public XorInt lsNum2;
		/// <summary>
		/// リーダースキルのパラメータ３
		/// </summary>
		public XorInt lsNum3;
		/// <summary>
		/// リーダースキルのパラメータ４
		/// </summary>
		public XorInt lsNum4;
		/// <summary>
		/// リーダースキルID
		/// </summary>
		public XorInt lsId = -1;
		/// <summary>
		/// リーダースキル名
		/// </summary>
		public string lsName = string.Empty;
		/// <summary>
		/// リーダースキル説明
		/// </summary>
		public string lsDesc = string.Empty;
		/// <summary>
		/// アクションスキルのコスト
		/// </summary>
		public XorInt	asSp1;
		/// <summary>
		/// アクションスキルの範囲
		/// </summary>
		public float asRange1;
		/// <summary>
		/// キャンセル値
		/// </summary>
		public XorInt asCancel1;
		/// <summary>
		/// 再活性値
		/// </summary>
		public XorInt asRecast1;
		/// <summary>
		/// 攻撃処理の途中で発動したら、スキル発動確率を加算するかどうか(0:加算する、1:加算しない)
		/// </summary>
		public XorInt asHitFlg1;
		/// <summary>
		/// アクションスキルID
		/// </summary>
		public XorInt	asId1 = -1;
		/// <summary>
		/// アクションスキル名
		/// </summary>
		public string asName1 = string.Empty;
		/// <summary>
		/// アクションスキル説明
		/// </summary>
		public string asDesc1 = string.Empty;
		/// <summary>
		/// アクションスキルのコスト
		/// </summary>
		public XorInt	asSp2;
		/// <summary>
		/// アクションスキルの範囲
		/// </summary>
		public float asRange2;
		/// <summary>
		/// キャンセル値
		/// </summary>
		public XorInt asCancel2;
		/// <summary>
		/// 再活性値
		/// </summary>
		public XorInt asRecast2;
		/// <summary>
		/// 攻撃処理の途中で発動したら、スキル発動確率を加算するかどうか(0:加算する、1:加算しない)
		/// </summary>
		public XorInt asHitFlg2;
		/// <summary>
		/// アクションスキルID
		/// </summary>
		public XorInt	asId2 = -1;
		/// <summary>
		/// アクションスキル名
		/// </summary>
		public string asName2 = string.Empty;
		/// <summary>
		/// アクションスキル説明
		/// </summary>
		public string asDesc2 = string.Empty;
		/// <summary>
		/// アクションスキルのコスト
		/// </summary>
		public XorInt	asExtSp1;
		/// <summary>
		/// アクションスキルの範囲
		/// </summary>
		public float asExtRange1;
		/// <summary>
		/// キャンセル値
		/// </summary>
		public XorInt asExtCancel1;
		/// <summary>
		/// 再活性値
		/// </summary>
		public XorInt asExtRecast1;
		/// <summary>
		/// 攻撃処理の途中で発動したら、スキル発動確率を加算するかどうか(0:加算する、1:加算しない)
		/// </summary>
		public XorInt asExtHitFlg1;
		/// <summary>
		/// アクションスキルID
		/// </summary>
		public XorInt	asExtId1 = -1;
		/// <summary>
		/// アクションスキル名
		/// </summary>
		public string asExtName1 = string.Empty;
		/// <summary>
		/// アクションスキル説明
		/// </summary>
		public string asExtDesc1 = string.Empty;
		/// <summary>
		/// パッシブスキル1名
		/// </summary>
		public string ps1Name;
		/// <summary>
		/// パッシブスキル1説明
		/// </summary>
		public string ps1Desc;
		/// <summary>
		/// パッシブスキル1種類
		/// </summary>
		public XorInt ps1Type;
		/// <summary>
		/// パッシブスキル1のパラメータ１
		/// </summary>
		public XorInt ps1Num1;
		/// <summary>
		/// パッシブスキル1のパラメータ２
		/// </summary>
		public XorInt ps1Num2;
		/// <summary>
		/// パッシブスキル1のパラメータ３
		/// </summary>
		public XorInt ps1Num3;
		/// <summary>
		/// パッシブスキル1のパラメータ４
		/// </summary>
		public XorInt ps1Num4;
		/// <summary>
		/// パッシブスキル1のパラメータ５
		/// </summary>
		public XorInt ps1Num5 = -1;
		/// <summary>
		/// パッシブスキル1のパラメータ６
		/// </summary>
		public XorInt ps1Num6 = -1;
		/// <summary>
		/// パッシブスキル1ID
		/// </summary>
		public XorInt ps1Id = -1;
		/// <summary>
		/// パッシブスキル2名
		/// </summary>
		public string ps2Name;
		/// <summary>
		/// パッシブスキル2説明
		/// </summary>
		public string ps2Desc;
		/// <summary>
		/// パッシブスキル2種類
		/// </summary>
		public XorInt ps2Type;
		/// <summary>
		/// パッシブスキル2のパラメータ１
		/// </summary>
		public XorInt ps2Num1;
		/// <summary>
		/// パッシブスキル2のパラメータ２
		/// </summary>
		public XorInt ps2Num2;
		/// <summary>
		/// パッシブスキル2のパラメータ３
		/// </summary>
		public XorInt ps2Num3;
		/// <summary>
		/// パッシブスキル2のパラメータ４
		/// </summary>
		public XorInt ps2Num4;
		/// <summary>
		/// パッシブスキル2のパラメータ５
		/// </summary>
		public XorInt ps2Num5 = -1;
		/// <summary>
		/// パッシブスキル2のパラメータ６
		/// </summary>
		public XorInt ps2Num6 = -1;
		/// <summary>
		/// パッシブスキル2ID
		/// </summary>
		public XorInt ps2Id = -1;
		/// <summary>
		/// パッシブスキル3名
		/// </summary>
		public string ps3Name;
		/// <summary>
		/// パッシブスキル3説明
		/// </summary>
		public string ps3Desc;
		/// <summary>
		/// パッシブスキル3種類
		/// </summary>
		public XorInt ps3Type;
		/// <summary>
		/// パッシブスキル3のパラメータ１
		/// </summary>
		public XorInt ps3Num1;
		/// <summary>
		/// パッシブスキル3のパラメータ２
		/// </summary>
		public XorInt ps3Num2;
		/// <summary>
		/// パッシブスキル3のパラメータ３
		/// </summary>
		public XorInt ps3Num3;
		/// <summary>
		/// パッシブスキル3のパラメータ４
		/// </summary>
		public XorInt ps3Num4;
		/// <summary>
		/// パッシブスキル3のパラメータ５
		/// </summary>
		public XorInt ps3Num5 = -1;
		/// <summary>
		/// パッシブスキル3のパラメータ６
		/// </summary>
		public XorInt ps3Num6 = -1;
		/// <summary>
		/// パッシブスキル3ID
		/// </summary>
		public XorInt ps3Id = -1;
		/// <summary>
		/// 略歴１ (部族)
		/// </summary>
		public int tribeType1;
		/// <summary>
		/// 略歴１テキスト (部族)
		/// </summary>
		public string tribeName1;
		/// <summary>
		/// 略歴２ (部族)
		/// </summary>
		public int tribeType2;
		/// <summary>
		/// 略歴２テキスト (部族)
		/// </summary>
		public string tribeName2;
		/// <summary>
		/// 特殊部族[Read only]
		/// </summary>
		public System.Collections.Generic.List<string> TribeNames
		{
			// Builds a new list on every read, in slot order. A name is added only when its type
			// is positive, so tribeType1 0 and tribeType2 5 give just tribeName2. The name is
			// added as stored, even if it is null.
			get {
				System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
				if(0 < tribeType1) {
					result.Add(tribeName1);
				}
				if(0 < tribeType2) {
					result.Add(tribeName2);
				}
				return result;
			}
		}
		/// <summary>
		/// Cache for TribeTypes, filled on the first read only, so later changes to tribeType1 or
		/// tribeType2 are not reflected in it. Unlike TribeNames, every reader gets the same list
		/// instance, so changing that list changes what every later reader sees.
		/// </summary>
		private System.Collections.Generic.List<int> _TribeTypes;
		public System.Collections.Generic.List<int> TribeTypes {
			get {
				if(null == _TribeTypes) {
					_TribeTypes = new System.Collections.Generic.List<int>(2);
					if( 0 < tribeType1 ) {
						_TribeTypes.Add(tribeType1);
					}
					if( 0 < tribeType2 ) {
						_TribeTypes.Add(tribeType2);
					}
				}
				return _TribeTypes;
			}
		}
		/// <summary>
		/// Compares against both fields directly rather than TribeTypes, so it sees their current
		/// values. Passing 0 or a negative type matches a slot holding that value, even though
		/// TribeNames and TribeTypes skip non-positive slots.
		/// </summary>
		public bool IsTribe(int tribeType) { return tribeType1 == tribeType || tribeType2 == tribeType; }
		//	臨時対応
		//	心象回廊突破前は12段階の進化段階を持っていると誤認してしまうので
		//	innじゃなくて心象回廊突破済みかどうかで判断する。
		public bool IsSoulBoardEvolved { get { return 2 <= (int)evolveStep; } }
		/// <summary>
		/// 進化カードを持っているか
		/// </summary>
		public bool HasEvolv {
			// Any nonzero nextCardId counts, negative values included.
			get{
				return nextCardId != 0;
			}
		}
		/// <summary>
		/// 進化ポテンシャルが出る条件かどうかを調べる
		/// </summary>
		public bool IsEnableShowEvolvPotential {
			// True only when there is a next card and the card is not one of the two fixed ids
			// checked by IsStoryEvolvUnit.
			get {
				return HasEvolv && false == IsStoryEvolvUnit;
			}
		}
		/// <summary>
		/// ストーリーの進化イベントで手に入る進化後のユニットかどうか
		/// </summary>
		public bool IsStoryEvolvUnit {
			// Matches two fixed card ids only; any other id returns false.
			get { return 10100000 == cardId || 20600000 == cardId; }
		}
		/// <summary>
		/// 元となるカードがあるかどうか
		/// </summary>
		public bool HasPrevCardId { get {
			// Mirrors HasEvolv for the previous card: any nonzero prevCardId counts.
			return prevCardId != 0;
		}}

		/// <summary>
		/// 会話イベントリスト
		/// </summary>
		public System.Collections.Generic.List<TalkEvent> talkEvents
		{
			// Builds a new list on each read from the eight name/status field pairs, in order 0 to
			// 7, and skips pairs whose name is null or empty. If only talkEventName0 and
			// talkEventName2 are set, the list has two entries in that order. Changes to the
			// returned list are not written back to the fields.
			get {
				System.Collections.Generic.List<TalkEvent> eventList = new System.Collections.Generic.List<TalkEvent>();
				
				if (!string.IsNullOrEmpty(talkEventName0))
				{
					eventList.Add(new TalkEvent(talkEventName0,talkEventName0Status));
				}
				if (!string.IsNullOrEmpty(talkEventName1))
				{
					eventList.Add(new TalkEvent(talkEventName1,talkEventName1Status));
				}
				if (!string.IsNullOrEmpty(talkEventName2))
				{
					eventList.Add(new TalkEvent(talkEventName2,talkEventName2Status));
				}
				if (!string.IsNullOrEmpty(talkEventName3))
				{
					eventList.Add(new TalkEvent(talkEventName3,talkEventName3Status));
				}
				if (!string.IsNullOrEmpty(talkEventName4))
				{
					eventList.Add(new TalkEvent(talkEventName4,talkEventName4Status));
				}
				if (!string.IsNullOrEmpty(talkEventName5))
				{
					eventList.Add(new TalkEvent(talkEventName5,talkEventName5Status));
				}
				if (!string.IsNullOrEmpty(talkEventName6))
				{
					eventList.Add(new TalkEvent(talkEventName6,talkEventName6Status));
				}
				if (!string.IsNullOrEmpty(talkEventName7))
				{
					eventList.Add(new TalkEvent(talkEventName7,talkEventName7Status));
				}

				return eventList;
			}
		}
		/// <summary>
		/// イベントステップ
		/// </summary>
		public int eventStep;
		/// <summary>
		/// 除外フラグ
		/// </summary>
		public int excludeFlag;
		/// <summary>
		/// Eight flat name/status pairs read by talkEvents. Each status int is later cast to
		/// TalkEventStatus without a range check, so a value other than 0, 1 or 2 yields an unnamed
		/// enum value.
		/// </summary>
		public string talkEventName0;
		public int talkEventName0Status;
		public string talkEventName1;
		public int talkEventName1Status;
		public string talkEventName2;
		public int talkEventName2Status;
		public string talkEventName3;
		public int talkEventName3Status;
		public string talkEventName4;
		public int talkEventName4Status;
		public string talkEventName5;
		public int talkEventName5Status;
		public string talkEventName6;
		public int talkEventName6Status;
		public string talkEventName7;
		public int talkEventName7Status;
		/// <summary>
		/// 次のカードID
		/// </summary>
		public int nextCardId;
		/// <summary>
		/// 元になったカードID
		/// </summary>
		public int prevCardId;
		/// <summary>
		/// 徳ポイント
		/// </summary>
		public XorInt love;
		/// <summary>
		/// 徳ポイント上限値
		/// </summary>
		public XorInt loveMax;
		/// <summary>
		/// 称号レベル
		/// </summary>
		public XorInt loveLevel;
		/// <summary>
		/// 称号レベル最大値
		/// </summary>
		public XorInt loveMaxLevel;
		/// <summary>
		/// 前徳ポイント
		/// </summary>
		public XorInt lovePrev;
		/// <summary>
		/// 次徳ポイント
		/// </summary>
		public XorInt loveNext;
		/// <summary>
		/// 徳倍率
		/// </summary>
		public XorInt addLove;
		/// <summary>
		/// 覚醒フラグ
		/// </summary>
		public XorInt awakeFlag;
		/// <summary>
		/// 進化形態
		/// </summary>
		public XorInt	evolveStep;	// 0:進魂無し 1:進魂ボードまで到達 2:進化可能
		/// <summary>
		/// Integer flags read as booleans by HasAlreadyJoined, IsInExplore and IsInExploreDeck,
		/// where any nonzero value means true. tradeType is cast to TradeState by GetTradeState.
		/// </summary>
		public int		haveFlag;
		public int		tradeType;
		public bool		IsInDeckMember;
		public int		isInExplore;
		public int		isInExploreDeck;

		/// <summary>
		/// Converts between the string field ucId and a number. The getter uses ulong.Parse, so an
		/// empty, negative or non-numeric ucId throws on read. With the field's initial value "0"
		/// it returns 0.
		/// </summary>
		public ulong UcId {
			get { return ulong.Parse(ucId); }
			set { ucId = value.ToString(); }
		}

		/// <summary>
		/// Aliases for cId, lv and rar; reads and writes go straight to those fields.
		/// </summary>
		public int cardId { get { return cId; } set { cId = value; } }
		public int level { get { return lv; } set { lv = value; } }
		public int rarity { get { return rar; } set { rar = value; } }



		public string LeaderSkillName { get { return lsName; } }
		public string LeaderSkillDescription { get{ return lsDesc; } }

		public string nickName { get { return preName; } }
		/// <summary>
		/// Puts a single space between nickname and name only when the nickname is non-empty.
		/// preName "X" with name "Y" gives "X Y", and an empty preName gives just "Y". A null name
		/// adds nothing after the space.
		/// </summary>
		public string FullName { get { return string.Format("{0}{1}{2}", nickName, string.IsNullOrEmpty(nickName) ? string.Empty : " ", name); } } 

		public Refer.WeaponType WeaponType {
			get {
				// Derived from cId on every read, so changing cId or cardId changes the weapon
				// type and every path and sprite name that depends on it.
				return cIdToWeaponType(cId);
			}
		}

		/// <summary>
		/// Takes the digit in the hundred-thousands place: 10210200 / 100000 = 102, and 102 % 10 =
		/// 2. The cast to Refer.WeaponType is unchecked, so a digit with no named member still
		/// yields a value. A negative cId gives a negative digit because C# remainder keeps the
		/// sign.
		/// </summary>
		public static Refer.WeaponType cIdToWeaponType(int cId) {
			//10210200 => 2
			//3ケタめが職ID
			Refer.WeaponType weaponType = (Refer.WeaponType)( ( cId / 100000 ) % 10 );
			return weaponType;
		}

		/// <summary>
		/// Builds its list from hard-coded number patterns without calling Motion. It adds six
		/// general names, then names keyed by the two-digit motion type, then by motion type plus
		/// weapon type, then by weapon type alone, and finally extra names for Bow and DoubleSword.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsAll()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			// Both values are padded to at least two digits, so a motion type of 3 becomes "03". A
			// value of 100 or more keeps all its digits and lengthens the file name.
			string motionTypeStr = motionType.ToString("00");
			string WeaponTypeStr = ((int)WeaponType).ToString("00");
			
			//general
			pathlist.Add(directoryPath + prefix + "00000000" + extention);
			pathlist.Add(directoryPath + prefix + "00000001" + extention);
			pathlist.Add(directoryPath + prefix + "00000002" + extention);
			pathlist.Add(directoryPath + prefix + "00000003" + extention);
			pathlist.Add(directoryPath + prefix + "00000009" + extention);
			pathlist.Add(directoryPath + prefix + "00000010" + extention);
			//type
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000000" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000001" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000002" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000003" + "_s_hero" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000003" + "_l_hero" + extention);

			pathlist.Add(directoryPath + prefix + motionTypeStr + "000003" + "_s" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000003" + "_l" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000004" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000005" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000006" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + "000006" + extention);
			//weapon
			pathlist.Add(directoryPath + prefix + motionTypeStr + WeaponTypeStr + "0000" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + WeaponTypeStr + "0001" + extention);
			pathlist.Add(directoryPath + prefix + motionTypeStr + WeaponTypeStr + "0002" + extention);

			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0000" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0001" + "_s" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0001" + "_l" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0004" + extention);
			
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0220" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0100" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0101" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0102" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0103" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0104" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0105" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0106" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0107" + extention);
			pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0108" + extention);



			// Only Bow and DoubleSword add extra names here; every other weapon type adds nothing.
			switch( WeaponType )
			{
			case Refer.WeaponType.Bow:
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0180" + extention);
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0181" + extention);
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0190" + extention);
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0191" + extention);
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0192" + extention);
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0193" + extention);
				break;
			case Refer.WeaponType.DoubleSword:
				pathlist.Add(directoryPath + prefix + "00" + WeaponTypeStr + "0190" + extention);
				break;
			}




			return pathlist;
		}
		/// <summary>
		/// Scene keys passed to the extension helpers and to Motion. The numbers are set
		/// explicitly, so existing values stay the same if members are added.
		/// </summary>
		public enum JobStyleScene
		{
			None     = 0,
			Area     = 1,
			Inn      = 2,
			TeamEdit = 3,
			Equip    = 4,
			SoulBoard= 5,
			Gacha    = 6,
			Town     = 7,
			Evolu	 = 8,
			Portal   = 9,
			InGame   = 10,
		}
		/// <summary>
		/// Returns "_rider" only for RiderLance in the Gacha, Town, InGame or Area scenes, and an
		/// empty string in every other case. GetAnimationCommonExtension and GetModelTypeExtension
		/// use the same weapon and scene set.
		/// </summary>
		public static string GetActionCommonExtension( Refer.WeaponType weaponType, JobStyleScene scene )
		{
			string extension = string.Empty;
			
			if(Refer.WeaponType.RiderLance == weaponType)
			{
				switch(scene)
				{
				case JobStyleScene.Gacha:
				case JobStyleScene.Town:
				case JobStyleScene.InGame:
				case JobStyleScene.Area:
				{
					extension = "_rider";
					break;
				}
				}
			}
			return extension;
		}
		/// <summary>
		/// Returns string.Empty for every weapon and scene; neither parameter is read.
		/// </summary>
		public static string GetActionTypeExtension( Refer.WeaponType weaponType, JobStyleScene scene )
		{
			string extension = string.Empty;
			return extension;
		}
		/// <summary>
		/// Same rule as GetActionCommonExtension: "_rider" for RiderLance in Gacha, Town, InGame or
		/// Area, and empty otherwise.
		/// </summary>
		public static string GetAnimationCommonExtension( Refer.WeaponType weaponType, JobStyleScene scene )
		{
			string extension = string.Empty;

			if(Refer.WeaponType.RiderLance == weaponType)
			{
				switch(scene)
				{
				case JobStyleScene.Gacha:
				case JobStyleScene.Town:
				case JobStyleScene.InGame:
				case JobStyleScene.Area:
				{
					extension = "_rider";
					break;
				}
				}
			}
			return extension;
		}
		/// <summary>
		/// Covers the other RiderLance scenes: "_walker" for Inn, TeamEdit, Equip, SoulBoard, Evolu
		/// and Portal. A RiderLance in None gets an empty string both here and from the "_rider"
		/// helpers.
		/// </summary>
		public static string GetAnimationTypeExtension( Refer.WeaponType weaponType, JobStyleScene scene )
		{
			string extension = string.Empty;
			if(Refer.WeaponType.RiderLance == weaponType)
			{
				switch(scene)
				{
				case JobStyleScene.Inn:
				case JobStyleScene.TeamEdit:
				case JobStyleScene.Equip:
				case JobStyleScene.SoulBoard:
				case JobStyleScene.Evolu:
				case JobStyleScene.Portal:
				{
					extension = "_walker";
					break;
				}
				}
			}
			return extension;
		}
		/// <summary>
		/// Used by GetModelPath to pick the prefab variant. Its scene set matches the "_rider"
		/// animation helpers.
		/// </summary>
		public static string GetModelTypeExtension( Refer.WeaponType weaponType, JobStyleScene scene )
		{
			string extension = string.Empty;

			if(Refer.WeaponType.RiderLance == weaponType)
			{
				switch(scene)
				{
				case JobStyleScene.Gacha:
				case JobStyleScene.Town:
				case JobStyleScene.InGame:
				case JobStyleScene.Area:
				{
					extension = "_rider";
					break;
				}
				}
			}

			return extension;
		}
		public string GetModelPath(JobStyleScene scene)
		{
			// Uses modelId, not cardId, so the weapon digit that picks the suffix comes from the
			// model id.
			return GetModelPath(this.modelId, scene);
		}
		public static string GetModelPath( int modelId, JobStyleScene scene )
		{
			//拡張子　RiderLance=rider
			string extension = GetModelTypeExtension((Refer.WeaponType)((modelId / 100000) % 10),scene);
			
			// The d8 format zero-pads to eight digits, so modelId 1234 gives
			// "Character/Prefabs/Player/ply_00001234.prefab" plus any suffix. A longer id is
			// written in full.
			return string.Format("Character/Prefabs/Player/ply_{0:d8}{1}.prefab", modelId, extension);
		}

		/// <summary>
		/// The scene builders from here on pass the int values of motionType and WeaponType, with
		/// an index, to Motion.GetAnimationNameByType or GetAnimationNameByCommon. Each result is
		/// wrapped in directoryPath and extention. Area loads type indexes 0, 1 and 2.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathArea()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Area) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(1, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Area) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(2, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Area) + extention);

			return pathlist;
		}

		public System.Collections.Generic.List<string> GetMotionPathInn()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Inn) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(1, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Inn) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(2, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Inn) + extention);
			// Passes 0 instead of the motion type for index 10, so this name cannot vary with
			// motionType.
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(10, 0, WeaponTypeStr, JobStyleScene.Inn) + extention);

			// These common names use the same indexes 0 to 2 as the type names above, but they
			// come from GetAnimationNameByCommon.
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(0, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Inn) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(1, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Inn) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(2, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Inn) + extention);

			return pathlist;

		}

		/// <summary>
		/// Equip, SoulBoard, GachaResult and Join each load a single name, type index 0. They
		/// differ only in the scene passed, and Join uses Portal.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathEquip()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Equip) + extention);
			return pathlist;
		}

		/// <summary>
		/// TeamEdit loads type indexes 0, 1 and 2, the same set as Area with a different scene.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsTeamEdit()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
		
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.TeamEdit) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(1, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.TeamEdit) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(2, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.TeamEdit) + extention);
			return pathlist;
		}

		/// <summary>
		/// Town uses common indexes 4, 5 and 6 only.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsForTown()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;


			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(4, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Town) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(5, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Town) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(6, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Town) + extention);
			return pathlist;
		}
		 
		/// <summary>
		/// Builds on common index 3 for the Evolu scene, adding the hero "_s" and "_l" variants
		/// ahead of the plain ones. GetMotionPathsForEvolution below returns only the plain pair.
		/// Each suffix goes before extention, so each path ends in base + suffix + ".anim".
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsForEvolutionPlayer()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_s_hero" + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_l_hero" + extention);

			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_s" + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_l" + extention);
			return pathlist;
		}
		public System.Collections.Generic.List<string> GetMotionPathsForEvolution()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_s" + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(3, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_l" + extention);
			return pathlist;
		}
		/// <summary>
		/// Adds nothing of its own; it copies GetMotionPathsForSecondEvolution's two paths into a
		/// new list.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsForSecondEvolutionPlayer()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			
			pathlist.AddRange(this.GetMotionPathsForSecondEvolution());

			return pathlist;
		}
		/// <summary>
		/// Returns the start and loop paths, in that order. They are built from the two properties
		/// below, so the file paths and any caller using the names directly share one naming rule.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsForSecondEvolution()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			pathlist.Add(directoryPath + MotionNameSecondEvolutionStart + extention);
			pathlist.Add(directoryPath + MotionNameSecondEvolutionLoop + extention);
			return pathlist;
		}

		/// <summary>
		/// Common index 8 in the Evolu scene with "_s"; MotionNameSecondEvolutionLoop is the same
		/// name with "_l". Both return bare names, without directory or extension.
		/// </summary>
		public string MotionNameSecondEvolutionStart {
			get {
				var motionTypeStr = (int)motionType;
				var WeaponTypeStr = (int)WeaponType;
				return Motion.GetAnimationNameByCommon(8, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_s";
			}
		}
		public string MotionNameSecondEvolutionLoop {
			get {
				var motionTypeStr = (int)motionType;
				var WeaponTypeStr = (int)WeaponType;
				return Motion.GetAnimationNameByCommon(8, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.Evolu) + "_l";
			}
		}

		public System.Collections.Generic.List<string> GetMotionPathsSoulBoard()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, CardModel.Param.JobStyleScene.SoulBoard) + extention);
			return pathlist;
		}

		/// <summary>
		/// The preview asks for common indexes 9 and 10 with motion type 0, so those depend only on
		/// weapon and scene. Type index 0 uses the card's motion type.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsGachaPreview()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(9, 0, WeaponTypeStr, CardModel.Param.JobStyleScene.Gacha) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(10, 0, WeaponTypeStr, CardModel.Param.JobStyleScene.Gacha) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, JobStyleScene.Gacha) + extention);
			return pathlist;
		}
		/// <summary>
		/// Common index 6, common index 7 and type index 3 are always loaded, with 7 and 3 as
		/// "_s"/"_l" pairs, giving 5 paths. isMulti adds the "_s"/"_l" pair for common index 12,
		/// for 7 paths.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsCharaGacha( bool isMulti )
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(6, 0, WeaponTypeStr, JobStyleScene.Gacha)+ extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(7, 0, WeaponTypeStr, JobStyleScene.Gacha) + "_s" + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(7, 0, WeaponTypeStr, JobStyleScene.Gacha) + "_l" + extention);

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(3, motionTypeStr, WeaponTypeStr, JobStyleScene.Gacha) + "_s" + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(3, motionTypeStr, WeaponTypeStr, JobStyleScene.Gacha) + "_l" + extention);

			if( isMulti )
			{
				pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(12, 0, WeaponTypeStr, JobStyleScene.Gacha) + "_s" + extention);
				pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(12, 0, WeaponTypeStr, JobStyleScene.Gacha) + "_l" + extention);
			}
			
			
			return pathlist;
		}
		public System.Collections.Generic.List<string> GetMotionPathsGachaResult()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, JobStyleScene.Gacha) + extention);

			return pathlist;
		}
		/// <summary>
		/// Returns one path rather than a list, using common index 7 with JobStyleScene.None.
		/// </summary>
		public string GetMotionPathEventSitting()
		{
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			return directoryPath + Motion.GetAnimationNameByCommon(7,motionTypeStr,WeaponTypeStr,JobStyleScene.None) + extention;
		}
		/// <summary>
		/// Collects the animations requested for the InGame scene. These are fixed common and type
		/// names, one attack name per combo step, and charge names that depend on weapon type and
		/// the global player's charge data. Last come the motions of the two action skills and the
		/// extra one.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathInGame()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			// These common names are requested with motion type 0, so they depend only on weapon
			// type and scene. Common index 6 below is the one common name that uses the card's
			// motion type.
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(0, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(1, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);

			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(2, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(3, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(9, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(10, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);

			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(6, motionTypeStr, WeaponTypeStr, JobStyleScene.InGame) + extention);

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, JobStyleScene.InGame) + extention);
		
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(1, motionTypeStr, WeaponTypeStr, JobStyleScene.InGame) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(2, motionTypeStr, WeaponTypeStr, JobStyleScene.InGame) + extention);

			// From here the type names also pass 0 as the motion type, unlike indexes 0 to 2
			// above. Index 1 appears twice, once for "_s" and once for "_l".
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(1, 0, WeaponTypeStr, JobStyleScene.InGame) + "_s"+ extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(1, 0, (int)WeaponType, JobStyleScene.InGame) + "_l" + extention);

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(5, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(201, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(220, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);


			// Common index 13 is loaded in three suffixed variants: "_s", "_l" and "_e".
			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(13, 0, WeaponTypeStr, JobStyleScene.InGame) + "_s" + extention);
			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(13, 0, WeaponTypeStr, JobStyleScene.InGame) + "_l" + extention);
			pathlist.Add( directoryPath + Motion.GetAnimationNameByCommon(13, 0, WeaponTypeStr, JobStyleScene.InGame) + "_e" + extention);


			// comboNum is compared as an int. A comboNum of 3 adds type indexes 100, 101 and 102;
			// 0 or a negative value adds none.
			for(int i = 0; i < comboNum; ++i )
			{
				pathlist.Add(directoryPath + Motion.GetAnimationNameByType(100 + i, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
			}

			// Sword and Bow read Singleton<GlobalDataManager>.I.m_Player.info, so the result
			// depends on that shared player data at call time, not only on this card. That data
			// must be available before this runs for those weapons.
			switch( WeaponType )
			{
			case Refer.WeaponType.Sword:
			{
				// Sword reads charge entry 0. If chargeTime[0].ct has 3 items and
				// chargeBestTime[0].ct is above 0, indexes 180, 181, 190, 191, 192 and 193 are
				// added inside the block and 194 after it. With no chargeTime entries, only 190 is
				// added.
				int j = 0;
				int count = 0;
				if(Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > j)
				{
					pathlist.Add(directoryPath + Motion.GetAnimationNameByType(180, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
					pathlist.Add(directoryPath + Motion.GetAnimationNameByType(181, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
					
					count = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[j].ct.Count;
					for(int k = 0; k < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[j].ct.Count; ++k )
					{
						pathlist.Add(directoryPath + Motion.GetAnimationNameByType(190 + k, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
					}
					// The best-time entry adds one more index only when its ct is above 0,
					// directly after the per-charge indexes. count is advanced so that the final
					// Sword index follows it.
					if( Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > j
					&& 0.0f < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[j].ct)
					{
						pathlist.Add(directoryPath + Motion.GetAnimationNameByType(190 + count, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
						++count;
					}

				}

				pathlist.Add( directoryPath + Motion.GetAnimationNameByType(190 + count, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
				break;
			}	
			case Refer.WeaponType.Bow:
				// Bow reads charge entry 4 instead, and unlike Sword it adds nothing after the
				// block. With fewer than five chargeTime entries, Bow gets no charge names at all.
				int bowCargeIndex = 4;
				int count2 = 0;
				if(Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > bowCargeIndex)
				{
					
					pathlist.Add(directoryPath + Motion.GetAnimationNameByType(180, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
					pathlist.Add(directoryPath + Motion.GetAnimationNameByType(181, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
					count2 = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[bowCargeIndex].ct.Count;
					for(int k = 0; k < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[bowCargeIndex].ct.Count; ++k )
					{
						pathlist.Add(directoryPath + Motion.GetAnimationNameByType(190 + k, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
					}
					if( Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > bowCargeIndex
					   && 0.0f < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[bowCargeIndex].ct)
					{
						pathlist.Add(directoryPath + Motion.GetAnimationNameByType(190 + count2, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
						++count2;
					}							
				}
				
				break;
				
			// DoubleSword adds only type index 190 and reads no charge data; the other weapon
			// types add no charge names.
			case Refer.WeaponType.DoubleSword:
				pathlist.Add(directoryPath + Motion.GetAnimationNameByType(190, 0, WeaponTypeStr, JobStyleScene.InGame) + extention);
				
				break;
			}

			// Each call appends to the same list, so skill motions follow the weapon motions in
			// the order asId1, asId2, asExtId1. The XorInt fields are passed as int.
			AddActionSkillMotionPath(asId1, pathlist);
			AddActionSkillMotionPath(asId2, pathlist);
			AddActionSkillMotionPath(asExtId1, pathlist);
			return pathlist;
		}

		/// <summary>
		/// Expands one action skill into its animation paths. It goes from the skill id to its
		/// attack ids, from each attack to its action id, then to the action object loaded through
		/// CharacterManager, and finally to the anime names of its action objects. Ids missing from
		/// ActionSkillTable or AttackTable, and actions that load as null, are skipped without
		/// error.
		/// </summary>
		private void AddActionSkillMotionPath(int actionSkillId, System.Collections.Generic.List<string> list)
		{
			if (!ActionSkillTable.Datas.ContainsKey(actionSkillId)) return;
            ActionSkillTable.Data asTable = ActionSkillTable.Datas[actionSkillId];
			for (int j = 0; j < asTable.attackIds.Count; j++)
			{
                int attackId = asTable.attackIds[j];
				if (!AttackTable.Datas.ContainsKey(attackId)) continue;
                // AttackIdからAction取得
                var actionId = AttackTable.Datas[attackId].actionId;
                var objAction = Singleton<CharacterManager>.I.LoadAction(actionId);
                if (null == objAction) continue ;
                // This is a direct cast, so a loaded object that is not an ActionObjectTable
                // throws InvalidCastException rather than being skipped.
                ActionObjectTable action = (ActionObjectTable)objAction;
                // AnimeName取得
				foreach (var i in action.actionObjects)
				{
					// Entries with no anime name are skipped, together with their tap variants.
					if (string.IsNullOrEmpty(i.animeName)) continue;
					list.Add(directoryPath + i.animeName + extention);

					// タッチスキル用タッチ時モーション追加
                    if (asTable.Touchable && i != null)
                    {
                        // For a touchable skill with TouchActionLength 2 and anime name "x", this
                        // adds "x_tap_0" and "x_tap_1" after "x", each with directory and
                        // extension. A length of 0 or less adds none.
                        for (int k = 0; k < asTable.TouchActionLength; k++)
                        {
                            string touchAnimName = directoryPath + i.animeName + "_tap_" + k + extention;
							list.Add(touchAnimName);
						}
                    }
				}
			}
		}
		
		/// <summary>
		/// Portal lobby: type index 0 in the Portal scene, followed by the six emotion paths for
		/// the same scene.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsPortalLobby()
		{
			
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			// アイドル（立ち絵あり）
			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, JobStyleScene.Portal) + extention);
			pathlist.AddRange(this.GetMotionEmotionPaths(JobStyleScene.Portal));
			return pathlist;
		}

		/// <summary>
		/// Returns only the Portal type index 0 path, the first entry that
		/// GetMotionPathsPortalLobby builds.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionPathsJoin()
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;

			pathlist.Add(directoryPath + Motion.GetAnimationNameByType(0, motionTypeStr, WeaponTypeStr, JobStyleScene.Portal) + extention);

			return pathlist;
		}

		/// <summary>
		/// Six common names, indexes 30 to 35 in order, for whatever scene is passed.
		/// </summary>
		public System.Collections.Generic.List<string> GetMotionEmotionPaths(JobStyleScene scene)
		{
			System.Collections.Generic.List<string> pathlist = new System.Collections.Generic.List<string>();
			var motionTypeStr = (int)motionType;
			var WeaponTypeStr = (int)WeaponType;
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(30, motionTypeStr, WeaponTypeStr, scene) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(31, motionTypeStr, WeaponTypeStr, scene) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(32, motionTypeStr, WeaponTypeStr, scene) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(33, motionTypeStr, WeaponTypeStr, scene) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(34, motionTypeStr, WeaponTypeStr, scene) + extention);
			pathlist.Add(directoryPath + Motion.GetAnimationNameByCommon(35, motionTypeStr, WeaponTypeStr, scene) + extention);
			
			return pathlist;
		}

		/// <summary>
		/// GetImagePath writes each kind's int value into the image file name, so reordering these
		/// members changes the paths. Icon is 0, Bust 1, Full 2 and Evol 3.
		/// </summary>
		public enum ImageKind
		{
			Icon,
			Bust,
			Full,
			Evol
		}

		/// <summary>
		/// Rarity 2 or lower gives the "n" frame, 3 or 4 the "s" frame, and 5 or more the "g"
		/// frame.
		/// </summary>
		public string GetFrameSpriteName() {
			if (rarity <= 2) {
				return "card_frame_n";
			}
			if (rarity <= 4) {
				return "card_frame_s";
			}
			return "card_frame_g";
		}
		/// <summary>
		/// Unmatched weapon types, including values with no named member, fall back to the sword
		/// sprite. GetWeaponBGSpriteName, GetWeaponIconSpriteName and GetResultBGSpriteName follow
		/// the same mapping and fallback with different prefixes.
		/// </summary>
		public string GetFrameBGSpriteName() {
			switch(WeaponType) {
			case Refer.WeaponType.Sword:
				return "CharaBase_swd";
			case Refer.WeaponType.Axe:
				return "CharaBase_axe";
			case Refer.WeaponType.Bow:
				return "CharaBase_bow";
			case Refer.WeaponType.Rod:
				return "CharaBase_rod";
			case Refer.WeaponType.Glove:
				return "CharaBase_glv";
			case Refer.WeaponType.Spear:
				return "CharaBase_lnc";
			case Refer.WeaponType.DoubleSword:
				return "CharaBase_wswd";
			case Refer.WeaponType.RiderLance:
				return "CharaBase_ride";
			}
			return "CharaBase_swd";

		}

		public string GetWeaponBGSpriteName()
		{
			switch(WeaponType)
			{
			case Refer.WeaponType.Sword:
				return "card_elm_swd";
			case Refer.WeaponType.Axe:
				return "card_elm_axe";
			case Refer.WeaponType.Bow:
				return "card_elm_bow";
			case Refer.WeaponType.Rod:
				return "card_elm_rod";
			case Refer.WeaponType.Glove:
				return "card_elm_glv";
			case Refer.WeaponType.Spear:
				return "card_elm_lnc";
			case Refer.WeaponType.DoubleSword:
				return "card_elm_wswd";
			case Refer.WeaponType.RiderLance:
				return "card_elm_ride";
			}
			return "card_elm_swd";
		}

		public string GetWeaponIconSpriteName()
		{
			return GetWeaponIconSpriteName(WeaponType);
		}

		/// <summary>
		/// Derives the weapon from a card id with the same digit rule as cIdToWeaponType, so
		/// 10210200 gives 2, then uses the private mapping below.
		/// </summary>
		public static string GetWeaponIconSpriteName( int cardId )
		{
			//カードIDから武器タイプを割り出す
			//3ケタめが職ID
			Refer.WeaponType type = (Refer.WeaponType)( ( cardId / 100000 ) % 10 );

			return GetWeaponIconSpriteName( type );
		}

		/// <summary>
		/// The instance method passes a Refer.WeaponType, so it binds here. An int argument binds
		/// to the public cardId overload above.
		/// </summary>
		private static string GetWeaponIconSpriteName(Refer.WeaponType type)
		{
			switch(type)
			{
			case Refer.WeaponType.Sword:
				return "elm_swd";
			case Refer.WeaponType.Axe:
				return "elm_axe";
			case Refer.WeaponType.Bow:
				return "elm_bow";
			case Refer.WeaponType.Rod:
				return "elm_rod";
			case Refer.WeaponType.Glove:
				return "elm_glv";
			case Refer.WeaponType.Spear:
				return "elm_lnc";
			case Refer.WeaponType.DoubleSword:
				return "elm_wswd";
			case Refer.WeaponType.RiderLance:
				return "elm_ride";
			}
			return "elm_swd";
		}


		public string GetResultBGSpriteName()
		{
			switch( WeaponType )
			{
			case Refer.WeaponType.Sword:
				return "bg_swd";
			case Refer.WeaponType.Axe:
				return "bg_axe";
			case Refer.WeaponType.Bow:
				return "bg_bow";
			case Refer.WeaponType.Rod:
				return "bg_rod";
			case Refer.WeaponType.Glove:
				return "bg_glv";
			case Refer.WeaponType.Spear:
				return "bg_lnc";
			case Refer.WeaponType.DoubleSword:
				return "bg_wswd";
			case Refer.WeaponType.RiderLance:
				return "bg_ride";
			}
			return "bg_swd";
		}

		/// <summary>
		/// evolveStep 2 takes priority over rarity. Otherwise rarity is padded to two digits, so
		/// rarity 5 gives "icn_raritystar_05".
		/// </summary>
		public string GetRaritySpriteName()
		{
			if(((int)evolveStep) == 2)
			{
				return string.Format("icn_raritystar_evol");
			}
			else
			{
				return string.Format("icn_raritystar_{0:00}", rarity);
			}
		}

		public string GetImagePath(ImageKind kind) 
		{
			return GetImagePath(kind, this.cardId);
		}
		
		/// <summary>
		/// Any kind without a case, Icon included, uses "0_icon". Bust with cardId 123 gives
		/// "Card/1_bust/card_123_1.png". The card id is written unpadded.
		/// </summary>
		public static string GetImagePath(ImageKind kind, int cardId) 
		{
			string directory = string.Empty;
			switch(kind)
			{
			default:
				directory = "0_icon";
				break;
			case ImageKind.Bust:
				directory = "1_bust";
				break;
			case ImageKind.Full:
				directory = "2_full";
				break;
			case ImageKind.Evol:
				directory = "3_evol";
				break;
			}
			string image = string.Format("Card/{0}/card_{1}_{2}.png", directory, cardId, (int)kind);
			return image;
		}
		
		public string GetIconMaskPath()
		{
			return GetIconMaskPath(this.cardId);
		}
		
		/// <summary>
		/// The mask path is the icon path with "_m" before the extension, so cardId 123 gives
		/// "Card/0_icon/card_123_0_m.png".
		/// </summary>
		public static string GetIconMaskPath(int cardId)
		{
			string image = string.Format("Card/0_icon/card_{0}_0_m.png", cardId);
			return image;
		}

		public enum NPCIndex
		{
			Helena,
			Baron,
			Catra,
		}
		
		/// <summary>
		/// The enum member name is lower-cased into the file name, so renaming a member changes the
		/// path it loads; the mask path below follows the same rule.
		/// </summary>
		public static string GetNPCTalkIconPath(NPCIndex npc) {
			return string.Format("Card/Talk/icn_{0}.png",npc.ToString().ToLower());
		}
		
		public static string GetNPCTalkIconMaskPath(NPCIndex npc) {
			return string.Format("Card/Talk/icn_{0}_m.png", npc.ToString().ToLower());
		}
		
		/// <summary>
		/// Values outside the three named members fall back to Sword.
		/// </summary>
		public static Refer.WeaponType GetNPCTalkIconWeaponType(NPCIndex npc) {
			switch(npc) {
			case NPCIndex.Baron:
				return Refer.WeaponType.Axe;
			case NPCIndex.Helena:
				return Refer.WeaponType.Bow;
			case NPCIndex.Catra:
				return Refer.WeaponType.Glove;
			default:
				return Refer.WeaponType.Sword;
			}
		}

		/// <summary>
		/// rar 4 or more gives the rare frame; anything lower, 0 included, gives the normal one.
		/// </summary>
		public static string GetEvolFrameImagePath(int rar) {
			string path = "Card/frame/";
			if (4 <= rar) {
				path += "evol_rare.png";
			} else {
				path += "evol_normal.png";
			}
			return path;
		}

		/// <summary>
		/// True only when desc is non-null and non-empty. desc starts as string.Empty, so this is
		/// false until a description is set, for example through operator +.
		/// </summary>
		public bool IsValidDetail() {
			if (string.IsNullOrEmpty (desc)) {
				return false;
			}
			return true;
		}
		public bool HasAlreadyJoined { get {return 0 != haveFlag; }}
		public TradeState GetTradeState() { return (TradeState)tradeType; }
		public bool IsInExplore {
			get{
				return isInExplore != 0;
			}
		}
		public bool IsInExploreDeck {
			get{
				return isInExploreDeck != 0;
			}
		}

		/// <summary>
		/// The explicit values match the ints stored in tradeType.
		/// </summary>
		public enum TradeState {
			Deny = 0,
			Allow = 1,
			Exchanged = 2,
		}

		/// <summary>
		/// The explicit values match the status ints in the talkEventName status fields.
		/// </summary>
		public enum TalkEventStatus {
			Lock = 0,
			Open = 1,
			EventEnd = 2,
		}

		/// <summary>
		/// The parameterless constructor leaves name null and status Lock (0). The other
		/// constructor casts the int status without checking its range.
		/// </summary>
		[System.Serializable]
		public class TalkEvent {
			public string name;
			public TalkEventStatus status;

			public TalkEvent() {}
			public TalkEvent(string _name, int _status) {
				name = _name;
				status = (TalkEventStatus)_status;
			}
		}

		/// <summary>
		/// Copies detail fields onto p and returns the same instance, so "a + b" changes a in
		/// place. It copies the description, the cv name, the leader skill fields, and for both
		/// action skill slots the id, description, cost, range, cancel, recast and hit flag.
		/// asName1, asName2, the asExt fields, passive skills and stats keep their values. A null p
		/// or t throws NullReferenceException.
		/// </summary>
		public static Param operator +(Param p, DeckUserCardDetailModel.CardDetail t) {
			p.desc = t.text;
			p.cvName = t.cvName;
			p.lsId = t.lsId;
			p.lsName = t.lsName;
			p.lsDesc = t.lsDesc;
			p.lsNum1 = t.lsNum1;
			p.lsNum2 = t.lsNum2;
			p.lsNum3 = t.lsNum3;
			p.lsNum4 = t.lsNum4;
			p.asId1 = t.asId1;
			p.asDesc1 = t.asDesc1;
			p.asSp1 = t.asSp1;
			p.asRange1 = t.asRange1;
			p.asCancel1 = t.asCancel1;
			p.asRecast1 = t.asRecast1;
			p.asHitFlg1 = t.asHitFlg1;
			p.asId2 = t.asId2;
			p.asDesc2 = t.asDesc2;
			p.asSp2 = t.asSp2;
			p.asRange2 = t.asRange2;
			p.asCancel2 = t.asCancel2;
			p.asRecast2 = t.asRecast2;
			p.asHitFlg2 = t.asHitFlg2;
			return p;
		}
	}
}
