/*
 * Loads, caches and spawns effect prefabs identified by integer ids, and manages the bundles they
 * come from. LoadRequest starts a coroutine that reads a binary table of per-id life times and, in
 * split-bundle mode, then runs LoadSplitBundleAsync; IsReady reports when the needed load flags
 * are set. Before a quest, LoadQuestEffectBundles gathers effect ids from stage environments,
 * action skills and monsters, downloads the uncached bundles with retry dialogs and fetches their
 * assets, recording the paths so CleanUpQuestEffects can unload them later. Create reuses a pooled
 * EffectController from m_CachedEffects, keyed by asset path, or instantiates a new one, and
 * Destroy returns managed effects to that pool instead of destroying them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// エフェクトを管理するクラス
/// </summary>
public partial class EffectManager : Singleton<EffectManager>
{
	/// <summary>
	/// エフェクトの一覧
	/// </summary>
	public enum Effect
    {
        /// <summary>
        /// Each member's value is a numeric effect id; Create casts it to int, which picks the
        /// asset path through AssetModel.Effect.GetAssetPath and indexes lifeTimes. Members are not
        /// in ascending order, so their order carries no meaning, and Create(int) also accepts ids
        /// that no member names.
        /// </summary>
        FootStep = 2,  // 足元  030_ef_en_foot.json
        Damage = 3, // 直死ダメージ 110_ef_cm_shibou.json
        HitGreat = 4,   // attack_ef/200_ef_cm_attack_f_great.json
        NoHit = 9,
        HitExcellent = 10,  // attack_ef/210_ef_cm_attack_water_excellent.json
        DestroyObstruct = 12,   // hit/290_ef_cm_breakrock.json
        Poison = 23,
        Sleep = 24,
        StatusStickiness = 25,
        SpeedUp = 26,
        SpeedDown = 27,
        Conversion = 28,
        SkillCam = 29,  // ズーム　080_ef_cm_shutyucam.json
        Provocation = 62,
        PlayerAppear = 63,
        CompleteBuilding = 65,
        SetBuilding = 66,
        Dead = 111, // 120_ef_cm_chiyu.json 直死判定後
        ItemGet = 112,  // 100_ef_cm_takara.json
        BeeInfest = 117,    //  直死判定直前
        SpawnAgaveVine = 136,   //  根  180_ef_gm_ne.json
        Steam = 140,    // hit/450_ef_gm_steam.json
        Bomb = 141, // hit/避けられない爆発
        SpawnEnemy = 142,   // 260_ef_cm_bc_walkzonbi.json
        StomachDamage = 143,    // hit/腹被弾
        PreKnockDown = 144, // hit/小決壊
        CounterIdle = 194,
        BreakRock = 226,
        Burning = 231,  // 備考：炎バフ/デバフ
        Darkness = 232, // 備考：闇バフ/デバフ
        Targetting = 236,   // ターゲット108
        BreakWood = 255,
        BreakBarrel = 264,
        BreakPot = 265,
        GetGold = 278,  // 090_ef_cm_item_gold.json
        FreezeTap = 281,    // 備考：地面が凍結状態
        Love = 286, // ハート3つ,
        LoveUp = 288,   // ハート5つ,
        StarComplete = 287,
        LevelUp = 291,
        AtkUp = 292,  // 備考：攻撃力ＵＰ
        DamageDown = 293,  // 備考：被ダメ軽減
        CanSkill = 295,
        Death = 296,    // 400_ev孤島シーン
        StatusFreeze = 400, // 氷結
        /// <summary>
        /// With no explicit value Shock takes the previous member's value plus one, so it is 401;
        /// putting a new member between StatusFreeze and Shock would change Shock's id.
        /// </summary>
        Shock ,// 感電  baf_ef_cm_mahi_b.btf.txt
        StickinessTap = 407,  // 備考：地面が粘着状態
        BreakTridacna = 424,  // 備考：シャコ貝コンテナ
        CanonShot = 454,  // ボスキャラから砲弾ショット予告範囲が出てるエフェクト
        WarpPoint = 458,  // 備考：攻略中に生成されるワープポイント
        WarpStart = 459,  // 備考：スプリングフラワーからアモルス王国への強制ワープ開始
        WarpEnd = 460,    // 備考：スプリングフラワーからアモルス王国への強制ワープ終了
        InvalidDamage = 461,
        Regen = 463,
        SpRegen = 511,
        RockOn = 466,
        Rocket = 467,
        BreakSakadaru = 480,
        HitUp = 504,    // 備考：命中率上昇バフ
        AttackDrain = 505,
        Smart = 506,
        DamageCut = 507,    // 備考：被ダメ軽減バフ
        ElementDamageUp = 509,    // 備考：属性攻撃強化
        ShadowClone = 510,
        TimeExtension = 600,
        SkillBan = 636,   // 備考：スキルご法度状態
        QueenBeeCaution = 711,  // 備考：クィーンビーの警告エフェクト
        QueenBeeBarrier = 712,  // 「クィーンビー」内ミニゲーム用
        TimeAttackGrade = 713,  // 備考：タイムアタック
        TimeAttackGradeA = 714, // 「クィーンビー」内タイムアタック用
        QueenBeeBarrierDamage = 715,    // 備考：クィーンビー追跡沈没ゲーム用
        ElementUpWater = 814,
        ElementUpFire = 815,
        ElementUpThunder = 816,
        SpPoison = 833,
        AttackSpeedUp = 874,  // unite_ef_cm_attackspeed_up.json
        ElementUpLight = 1127,
        ElementUpDark = 1128,
        JustDodge = 1173,
        AtkDown = 1175, // 攻撃力減少
        DefDown = 1176, // 防御力減少
		AttackSpeedDown = 1178,	// 攻撃速度減少
        SetupPuppet = 1247,    // hit/ネコの人形がカオマゴーをガードしてるエフェクト
        PrePuppet = 1248,  // hit/ネコの人形が前方にポンっと出現するエフェクト
        ClearPuppt = 1249,  //網直死前
        UpdateShield = 1308,
        ShieldBreak = 1309,
        Shield = 1334,
        AttackSwitchFire = 1338,
        AttackSwitchThunder = 1339,
        AttackSwitchWater = 1347,
        CoilCharge = 1351,  // 備考：ネコまる専用
        Barrier = 1395,
        EnchantFire = 1396, // 備考：炎付与エフェクト
        EnchantThunder = 1397,  // 備考：雷付与エフェクト
        EnchantWater = 1398,  // 備考：水付与エフェクト
        SpOrbIdle = 1491,
        SpOrbRecovered = 1496,
        DebuffSpeedDown = 1495,  // 備考：移動速度減少
        DamageBarrier = 1493,  // 備考：バリアの効果なのでカオマゴーに付くのではなく、バリア本体に付く。
        ElementFloorSpeedUp = 1497,   // 備考：属性ゾーン上で移動速度が速くなってる状態
        ElementFloorSpeedDown = 1498,  // 備考：属性ゾーン上で移動速度が遅くなってる状態
        HealUp = 1494,    // 備考：回復量増加
        ForceTarget = 1509, // 備考：強制ターゲット
        ForceTarget2 = 2830, // 備考：強制ターゲット
        Charging = 1598, // チャージ中
        Charge = 1599, // チャージ完了
        ChargePhase0 = 1600, // フェーズ0
        ChargePhase1 = 1601, // フェーズ1
        ChargePhase2 = 1602, // フェーズ2
        AtkUpTimes = 1620, // 備考：攻撃力ＵＰ範囲を攻撃を当てられる範囲まで拡大
        SpawnBreakableObj1 = 1657, // 備考：飴ブロックが湧いてるエフェクト
        SpawnBreakableObj2 = 1658, // 備考：飴ブロックが湧いてるエフェクト
        SpawnBreakableObj3 = 1659, // 備考：飴ブロックが湧いてるエフェクト
        ChargeBestTime = 1722, // hit/チャージ完璧タイミング上
        BreakKokubankeshi = 1736, // hit/黒番消し破壊発生エフェクト
        DecoyDamage = 1821, // デコイダメージ
        DarkTeacherWarpStart = 1866, // 備考：闇の先生エリアに侵入した時に再生されるエフェクト
        BreakRule1 = 1811, // 備考：ルール充填破壊時エフェクト 1
        RuleNoSkill = 1813, // 備考：ルール充填スキル封印付与 （380）
        RuleNoRolling = 1814, // 備考：ルール充填回避不可付与 （381）
        RuleNoChange = 1815, // 備考：ルール充填武器へんし不能付与 （382）
        BreakRule2 = 1860, // 備考：ルール充填破壊時エフェクト 2
        GreenGuard = 1950, // ガードタイプ（緑）
        YellowGuard = 1951, // ガードタイプ（黄）
        RedGuard = 1952, // ガードタイプ（赤）
        FlyStep = 2126, // ふわふわ移動時の足元
        ElementIce = 2136,
        ElementFire = 2137,
        ElementThunder = 2138,
        SandSmoke = 2570,
        FireWorks = 2571,
        SkillAtkUpTimes = 2611, // async_ef_cm_atkUp_times
        ChargeActionAttack0 = 2568, // 備考：タメ行動「じっと見つめる」
        ChargeActionAttack1 = 2613, // 備考：タメ行動「こっそり背後にまわる」
        ChargeActionAttack2 = 2569, // 備考：タメ行動「その足元で仲間を呼ぶ」
        AlwaysHitAttackWarning = 2623, // べったら升 警告エフェクト
        CastlemanSummonsEffect = 2650, // 備考：城壁男召喚
        CastlemanBroken1 = 2658, // 備考：罠？城壁男武装破壊時
        CastlemanBroken2 = 2661, // 備考：罠？城壁男武装破壊時
        CastlemanBroken3 = 2662, // 備考：罠？城壁男武装破壊時
        BulletDropPoint = 2626, // かばのり弾頭警告ポイント
        CannonSmoke = 2753, // ブンどり蘇我殿大砲
        OrchestraBuff1 = 2877, // 指揮者バフ地形1速い
        OrchestraBuff2 = 2878, // 指揮者バフ地1バフ
        OrchestraBuff3 = 2879, // 指揮者バフ地形2速い
        OrchestraBuff4 = 2880, // 指揮者バフ地形2バフ
        OrchestraBuff5 = 2881, // 指揮者バフ地形3遅い
    }

    
    #region Property

    /// <summary>
    /// データが読み込まれているかどうか
    /// </summary>
    public bool IsReady
    {
        // In split-bundle mode both the life-time table and the split bundle load must be
        // finished; otherwise only the table matters. lifeTimeLoaded is set only on a successful
        // read, so a failed load that is waiting on its retry dialog keeps this false.
        get
        {
            if (Singleton<GlobalDataManager>.I.UseSplitBundle)
                return this.lifeTimeLoaded && this.splitBundleLoaded;
            else
                return this.lifeTimeLoaded;
        }
    }
    #endregion

    /// <summary>
    /// キャッシュを破棄
    /// </summary>
    public void ClearEffectCache()
    {
        // Empties every pooled queue and destroys the objects, but the dictionary keys stay, so a
        // later Create finds an empty queue and instantiates fresh, and Destroy can still enqueue
        // under the same key.
        foreach (Queue<EffectController> cache in m_CachedEffects.Values)
        {
            while(cache.Count > 0)
            {
                EffectController effect = cache.Dequeue();
                // Unity's overloaded null check treats a destroyed component or object as null, so
                // entries whose objects were already destroyed are skipped instead of throwing.
                if (effect == null) continue;
                GameObject go = effect.gameObject;
                if (go == null) continue;
                DestroyObject(go);
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
		base.Awake();
    }

    /// <summary>
    /// プリロードを行います
    /// </summary>
    /// <param name="id"></param>
    public void PriorLoad(int id)
    {
        // Three load modes: without asset bundles the single prefab is loaded directly, with a
        // union bundle the prefab is loaded from the one shared effect bundle, and in split-bundle
        // mode nothing happens here.
        if (!NetworkManager.UseAssetBundle)
        {
            //単一プレハブファイル
            string assetpath = AssetModel.Effect.GetAssetPath(id);
            Singleton<ResourceManager>.I.Load(assetpath);
        }
        else if (!GlobalDataManager.I.UseSplitBundle)
        {
            AssetModel asset = Singleton<ResourceManager>.I.GetAssetModel(AssetModel.Effect.GetUnionAssetPath());
            // If the union bundle is not loaded, the preload is skipped with an error log.
            if (asset == null)
            {
                Debug.LogError("Bundle: " + AssetModel.Effect.GetUnionAssetPath() + " is not found.");
                return;
            }
            // The loaded object is not kept; only the load call itself matters here.
            Object obj = asset.assetBundle.Load(AssetModel.Effect.GetAssetPath(id));
        }
        else
        {
            // 分割バンドル時はAsyncリクエストされるのを待つ
        }
    }

    /// <summary>
    /// データが読み込まれているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsLoadedData()
    {
        // Checks only the life-time array, unlike IsReady, which in split-bundle mode also needs
        // the split bundle flag.
        return this.lifeTimes != null;
    }

    /// <summary>
    /// The coroutine is picked by the current split-bundle setting; the failure dialog in
    /// LoadDataAsync calls this again, so a retry restarts the whole chain.
    /// </summary>
    public void LoadRequest()
    {
        StartCoroutine(Singleton<GlobalDataManager>.I.UseSplitBundle ? LoadDataAndSplit() : LoadDataAsync());
    }
	
	/// <summary>
	/// Runs the two loads in sequence, so the split bundle load starts only after the life-time
	/// coroutine has finished.
	/// </summary>
	private IEnumerator LoadDataAndSplit()
	{
		yield return StartCoroutine(LoadDataAsync());
		yield return StartCoroutine(LoadSplitBundleAsync());
	}

	/// <summary>
	/// Async UnionBundleLoad
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadDataAsync()
	{
		// The Effect data asset holds one 32-bit float per effect id, and the position of each
		// float in the file is the id it belongs to.
		string path = AssetModel.Data.GetBytesAssetPath("Effect");
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, delegate(AssetModel asset)
		{
		    // Any failure (no model, a non-success error, or no asset) opens an OK dialog whose
		    // callback restarts loading; lifeTimes and lifeTimeLoaded stay untouched until a retry
		    // succeeds.
		    if (asset == null ||
		        asset.Error != App.Network.Error.Success ||
		        asset.asset == null)
			{
				// When the model itself is null its Error cannot be read, so Unknown is shown
				// instead.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
				asset == null ? App.Network.Error.Unknown : asset.Error, 
				delegate(Dialog.Result s)
				{
					this.LoadRequest();
				});
				return;
			}

			TextAsset data = (TextAsset)asset.asset;
			using (Stream stream = new MemoryStream(data.bytes))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// Reads 4-byte little-endian singles until the end of the stream; a 12-byte
					// asset yields three values for ids 0 to 2. If the length is not a multiple of
					// 4, the final ReadSingle finds fewer than 4 bytes and throws.
					int cur = 0;
					int last = (int)reader.BaseStream.Length;

					List<float> floatList = new List<float>();
					while (cur < last)
					{
						floatList.Add(reader.ReadSingle());
						cur += 4;
					}

					// A fixed array lets Create index by id; an empty asset gives a zero-length
					// array, which is still non-null and so counts as loaded for IsLoadedData.
					this.lifeTimes = new float[floatList.Count];
					floatList.CopyTo(this.lifeTimes);
				}
			}
			this.lifeTimeLoaded = true;
		}, true, false, true));
	}

    /// <summary>
    /// Quest preload pipeline: load the split bundle, collect ids, download uncached bundles, wait
    /// three frames, then fetch each asset immediately. The ids come from stage environments,
    /// action effects and monster effects and are not deduplicated.
    /// </summary>
    public IEnumerator LoadQuestEffectBundles(QuestGenerateModel.Param quest)
    {
		yield return StartCoroutine(LoadSplitBundleAsync());
		
        List<int> idList = new List<int>();
        foreach (GlobalDataManager.StageEnvironment env in Singleton<GlobalDataManager>.I.stageEnvironments)
        {
            // Only positive space effect ids are collected.
            if (env.spaceEffectId > 0)
                idList.Add(env.spaceEffectId);
        }
        int[] actionEffects = GetActionEffectIds(quest);
        idList.AddRange(actionEffects);
        List<int> monsterEffects = Monster.GetEffectIds(quest);
        idList.AddRange(monsterEffects);

        int[] ids = idList.ToArray();
        string[] paths = this.EffectIdsToBundles(ids);
        yield return StartCoroutine(this.DownloadBundles(paths));
        yield return null;
        yield return null;
        yield return null;

        yield return StartCoroutine(this.PreloadEffectBundles(ids));
        // Recorded only after preloading finishes; CleanUpQuestEffects unloads these paths in
        // split-bundle mode.
        m_QuestEffects = paths;
    }

    private int[] GetActionEffectIds(QuestGenerateModel.Param quest)
    {
        //ストーリーを再生し、アクションオブジェクトのエフェクトIDを抽出
        List<int> ids = AttackTable.GetEffectIds(quest);
        //アクションスキルのなかに必要なエフェクトはないか
        foreach (QuestGenerateModel.ActionSkill actionSkill in quest.actionSkills)
        {
            // Skills with no touch effects return null, which is skipped rather than added.
            List<int> tmp = actionSkill.GetTouchEffectIds();
            if (tmp != null)
            {
                ids.AddRange(tmp);
            }
        }
        return ids.ToArray();
    }

    /// <summary>
    /// Groups uncached paths into batches of up to parallelNum. With 12 uncached paths and
    /// parallelNum 5, the loads go 5, 5, then 2. Cached paths are never added and only move i
    /// forward.
    /// </summary>
    private IEnumerator DownloadBundles(string[] paths)
    {
        List<string> tmp = new List<string>();
        for (int i = 0; i < paths.Length; i++)
        {
            string path = paths[i];
            if (!Singleton<ResourceManager>.I.IsCached(paths[i]))
            {
                tmp.Add(paths[i]);
            }
            // On the last index the batch is sent even if it holds fewer than parallelNum entries,
            // so the leftover paths are not dropped.
            if (tmp.Count >= parallelNum || i >= paths.Length - 1)
            {
                bool hasError = false;
                do
                {
                    hasError = false;
                    // The callback ignores its result; success is judged afterwards by checking
                    // that every path in the batch is now cached.
                    yield return StartCoroutine(
                        Singleton<ResourceManager>.I.LoadAsync(tmp, this, delegate (AssetsModel asset)
                        {
                            return;
                        }, false, true, true));

                    foreach (string p in tmp)
                    {
                        if (!Singleton<ResourceManager>.I.IsCached(p))
                        {
                            hasError = true;
                            break;
                        }
                    }

                    // If any path is still uncached, a Yes/No dialog holds this coroutine. Yes
                    // clears waiting and the whole batch is loaded again; any other answer
                    // switches to the Fatal out-game scene while waiting stays true and the
                    // coroutine keeps yielding.
                    if (hasError)
                    {
                        bool waiting = true;
                        System.Action<Dialog.Result> cb = delegate(Dialog.Result s)
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                waiting = false;
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        };
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            App.Network.Error.EffectBundleLoadFailed,
                            cb);
                        while (waiting)
                        {
                            yield return null;
                        }
                    }
                } while (hasError);
                // The batch is cleared only after every path in it is cached, so a failed batch is
                // retried with the same paths.
                tmp.Clear();
            }
        }
    }

    /// <summary>
    /// Maps each id to its asset path, keeping the order and any duplicates.
    /// </summary>
    private string[] EffectIdsToBundles(int[] ids)
    {
        List<string> paths = new List<string>();
        foreach (int id in ids)
        {
            paths.Add(AssetModel.Effect.GetAssetPath(id));
        }
        return paths.ToArray();
    }

    private static readonly string[] preloadActions = 
    {
        "act_10003010", "act_10003011", "act_10005101", "act_10005005", "act_10006010", "act_10013010",
        "act_10014103", "act_10019005_e", "act_10019006", "act_10021035", "act_10029102", "act_10029104",
        "act_10029105", "act_10029006", "act_10036006", "act_10039010", "act_11007203", "act_11007005",
        "act_11008005", "act_11008203", "act_11008005", "act_11011005", "act_11011004", "act_11012005",
        "act_11012004", "act_11013005", "act_11013007", "act_11013006",
        "act_12001011", "act_12004011", "act_12008035", "act_12008005", "act_12009204", "act_12009205",
        "act_12013004", "act_12016011", "act_12022008",
        "act_00000009", "act_00000010",
        "act_12000011", "act_12001011",
    };

    /// <summary>
    /// Maximum number of uncached paths that DownloadBundles passes to one LoadAsync call.
    /// </summary>
    private static readonly int parallelNum = 5;

	/// <summary>
	/// Indexed by effect id; filled by LoadDataAsync and read only by Create(int, Transform).
	/// </summary>
	private float[] lifeTimes = null;
	private bool lifeTimeLoaded = false;

    private bool splitBundleLoaded = false;

    /// <summary>
    /// キャッシュ済みのエフェクト
    /// </summary>
    private Dictionary<string, Queue<EffectController>> m_CachedEffects = new Dictionary<string, Queue<EffectController>>();
    /// <summary>
    /// Effect ids that CheckPoisonEffect gives a PoisonEffectController.
    /// </summary>
    private static readonly int[] POISON_EFFECT_ID_LIST = new int[] { 403, 850 };
    /// <summary>
    /// Split-bundle paths that CleanUpQuestEffects unloads and resets to null.
    /// </summary>
    string[] m_SplitEffects = null;
    /// <summary>
    /// Bundle paths stored by LoadQuestEffectBundles; unloaded and reset to null by
    /// CleanUpQuestEffects.
    /// </summary>
    string[] m_QuestEffects = null;

    /// <summary>
    /// エフェクトを生成
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="transform"></param>
    /// <returns></returns>
    public EffectController Create(Effect effect, Transform parent)
    {
        return Create((int)effect, parent);
    }

    /// <summary>
    /// エフェクトを生成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="transform"></param>
    /// <returns></returns>
    public EffectController Create(int id, Transform parent)
    {
        // The effect is created at the parent's world pose and then reparented, and its resulting
        // local scale, rotation and position are saved into the controller.
        EffectController effect = Create(id, parent.position, parent.rotation);
        if (effect == null) return null;
        effect.myTransform.parent = parent;
        effect.LocalScale = effect.myTransform.localScale;
        effect.LocalRotation = effect.myTransform.localRotation;
        effect.LocalPosition = effect.myTransform.localPosition;
        // Only this overload applies life times. With a 300-entry table, id 291 gets
        // lifeTimes[291] when that value is 0 or more, while id 1334 is at or past the length and
        // keeps the prefab's own setting.
        if (this.lifeTimes != null && id < this.lifeTimes.Length)
        {
            // -1 以下は設定されていない場合なので、設定しない
            if (this.lifeTimes[id] >= 0f)
            {
                effect.SetLifeTime(this.lifeTimes[id]);
            }
        }
        return effect;
    }

    /// <summary>
    /// エフェクトを生成
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    /// <returns></returns>
    public EffectController Create(Effect effect, Vector3 pos, Quaternion rot)
    {
        return Create((int)effect, pos, rot);
    }

    /// <summary>
    /// Same three modes as PriorLoad, except that in split-bundle mode the per-effect asset is
    /// fetched immediately. Returns null when the bundle is missing; the error log is skipped for
    /// ids of 0 or less.
    /// </summary>
    Object LoadEffect(int id)
    {
        Object obj = null;
        if (!NetworkManager.UseAssetBundle)
        {
            //単一プレハブファイル
            string assetpath = AssetModel.Effect.GetAssetPath(id);
            obj = Singleton<ResourceManager>.I.Load(assetpath);
        }
        else if (Singleton<GlobalDataManager>.I.UseSplitBundle)
        {
            string assetpath = AssetModel.Effect.GetAssetPath(id);
            AssetModel asset = Singleton<ResourceManager>.I.GetAssetModelImmediate(assetpath, this);
            if (asset == null)
            {
                if (id > 0) Debug.LogError("Bundle: " + assetpath + " is not found.");
                return null;
            }
            obj = asset.asset;
        }
        else
        {
            AssetModel asset = Singleton<ResourceManager>.I.GetAssetModel(AssetModel.Effect.GetUnionAssetPath());
            if (asset == null)
            {
                Debug.LogError("Bundle: " + AssetModel.Effect.GetUnionAssetPath() + " is not found.");
                return null;
            }
            obj = asset.assetBundle.Load(AssetModel.Effect.GetAssetPath(id));
        }
        return obj;
    }

    /// <summary>
    /// The GetComponent check keeps an instance that already has a PoisonEffectController from
    /// getting a second one; ids not in the list are left unchanged.
    /// </summary>
    void CheckPoisonEffect(int id, GameObject effect)
    {
        for (int i = 0; i < POISON_EFFECT_ID_LIST.Length; i++)
        {
            if (id == POISON_EFFECT_ID_LIST[i])
            {
                if (effect.GetComponent<PoisonEffectController>() == null)
                {
                    effect.AddComponent<PoisonEffectController>();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Instantiates num copies and queues them under the asset-path key, so later Create calls
    /// dequeue them instead of instantiating. If the prefab cannot be loaded nothing happens; with
    /// num of 0 or less the prefab is only loaded.
    /// </summary>
    public void PreCacheEffect(int id, int num)
    {
        Object obj = LoadEffect(id);
        if (obj == null)
        {
            return;
        }
        Transform mTransform = this.transform;
        string key = AssetModel.Effect.GetAssetPath(id);
        for (int i = 0; i < num; i++)
        {
            GameObject gobj = (GameObject)Instantiate(obj);
            EffectController effect = gobj.GetComponent<EffectController>();

            if (effect == null)
            {
                //今のところ発生しない
                effect = gobj.AddComponent<EffectController>();
            }

            CheckPoisonEffect(id, gobj);

            effect.Key = key;   // キャッシュするときのキーを突っ込む
            // The prefab's own pose is stored so a reused instance can be placed relative to it:
            // Create adds the requested position to originalPos and multiplies originalRotation by
            // the requested rotation.
            effect.originalPos = ((GameObject)obj).transform.position;
            effect.originalRotation = ((GameObject)obj).transform.rotation;

            effect.IsAutoDestroy = true;

            effect.Id = id;
            effect.isManaged = true;

            if (m_CachedEffects.ContainsKey(key))
            {
                m_CachedEffects[key].Enqueue(effect);
            }
            else
            {
                Queue<EffectController> cache = new Queue<EffectController>();
                cache.Enqueue(effect);
                m_CachedEffects.Add(key, cache);
            }

            // The same preparation Destroy applies before it queues a returned effect.
            effect.PrepareCaching();
            effect.Parent = this.transform;
        }
    }

    /// <summary>
    /// Precaches one instance per action effect id and yields a frame after every 50; 120 ids are
    /// handled in three batches of 50, 50 and 20.
    /// </summary>
    public IEnumerator PrecacheActionEffects(QuestGenerateModel.Param quest)
    {
        int[] ids = GetActionEffectIds(quest);
        int cnt = 0;
        foreach (int id in ids)
        {
            PreCacheEffect(id, 1);
            cnt++;
            if (cnt >= 50)
            {
                yield return null;
                cnt = 0;
            }
        }
    }

    /// <summary>
    /// エフェクトを生成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    /// <returns></returns>
    public EffectController Create(int id, Vector3 pos, Quaternion rot)
    {
        // The pool is tried first. A queued instance is placed at the prefab offset plus pos, so a
        // prefab at (0,1,0) with pos (5,0,2) ends up at (5,1,2), and is replayed with PlayDefault.
        // Otherwise the prefab is loaded and instantiated using the same offset rule.
        string key = AssetModel.Effect.GetAssetPath(id);

        EffectController effect = null;
        if (m_CachedEffects.ContainsKey(key) && m_CachedEffects[key].Count > 0)
        {
            effect = m_CachedEffects[key].Dequeue();
        }

        if (effect != null)
        {
            effect.transform.position = effect.originalPos + pos;
            effect.transform.rotation = effect.originalRotation * rot;
            effect.PlayDefault();
        }
        else
        {
            Object obj = LoadEffect(id);
            GameObject original = null;
            if (obj != null)
            {
                original = (GameObject)Instantiate(obj,
                                                   ((GameObject)obj).transform.position + pos,
                                                   ((GameObject)obj).transform.rotation * rot);
                CheckPoisonEffect(id, original);
            }
            else
            {
                if (id > 0) Debug.LogError("Effect: " + AssetModel.Effect.GetAssetPath(id) + " is not found.");
                return null;
            }

            effect = original.GetComponent<EffectController>();
            if (effect == null)
            {
                //今のところ発生しない
                effect = original.AddComponent<EffectController>();
            }

            if (effect == null)
            {
                Destroy(original.gameObject);
                return null;
            }

            effect.Key = key;   // キャッシュするときのキーを突っ込む
            effect.originalPos = ((GameObject)obj).transform.position;
            effect.originalRotation = ((GameObject)obj).transform.rotation;

            effect.IsAutoDestroy = true;
            // Destroy returns early for effects marked IsDestroyed, so a new instance starts with
            // false, and its first Destroy call can pool it.
            effect.IsDestroyed = false;

            effect.Id = id;
            effect.isManaged = true;

            // The new instance is not queued, but the key must exist because Destroy enqueues into
            // m_CachedEffects[ef.Key] without checking for it.
            if (!m_CachedEffects.ContainsKey(key))
            {
                Queue<EffectController> cache = new Queue<EffectController>();
                m_CachedEffects.Add(key, cache);
            }
        }

        effect.Parent = this.transform;
        return effect;
    }

    public EffectController Create(Effect effect)
    {
        return Create((int)effect);
    }

    public EffectController Create(int id)
    {
        return Create(id, Vector3.zero, Quaternion.identity);
    }

    public EffectController SearchEffect(int id)
    {
        // GetComponentsInChildren without arguments skips inactive objects, so only active effects
        // under this manager are searched, and the first match in hierarchy order is returned.
        EffectController[] effects = this.GetComponentsInChildren<EffectController>();
        foreach (EffectController effect in effects)
        {
            if (effect.Id == id)
                return effect;
        }
        return null;
    }

    /// <summary>
    /// Managed effects with useCache true are prepared and queued back under their Key for reuse;
    /// unmanaged effects, or any effect when useCache is false, are destroyed outright. Null
    /// arguments and effects already marked IsDestroyed are ignored.
    /// </summary>
    public void Destroy(EffectController ef, bool useCache = true)
	{
		// 存在していない引数を渡された場合は無視。
		if(ef == null)
		{
			return;
		}

        // 管理されたオブジェクトか
        if (ef.isManaged && useCache != false)
        {
            // 既に削除されている
            if (ef.IsDestroyed)
            {
                return;
            }
            
            ef.PrepareCaching();
            // Depends on Key already being present in m_CachedEffects; Create and PreCacheEffect
            // add it, and ClearEffectCache keeps it.
            m_CachedEffects[ef.Key].Enqueue(ef);
        }
        else
        {
            // The argument is a GameObject, so this calls Unity's Object.Destroy rather than this
            // method, and it does not recurse.
            Destroy(ef.gameObject);
        }

        ef = null;
    }

	public void DestroyAll()
	{
	}

    public void CleanUpQuestEffects()
    {
        // Acts only in split-bundle mode; both path sets are unloaded and set to null, so a second
        // call does nothing.
        if (Singleton<GlobalDataManager>.I.UseSplitBundle)
        {
            if (m_SplitEffects != null)
            {
                Singleton<ResourceManager>.I.Unload(new List<string>(m_SplitEffects), this);
                m_SplitEffects = null;
            }
            if (m_QuestEffects != null)
            {
                Singleton<ResourceManager>.I.Unload(new List<string>(m_QuestEffects), this);
                m_QuestEffects = null;
            }
        }
    }
    
    /// <summary>
    /// Fetches each effect asset immediately so it is ready before Create needs it, and yields a
    /// frame after every 50 ids; the returned models are not kept.
    /// </summary>
    private IEnumerator PreloadEffectBundles(int[] ids)
    {
        int cnt = 0;
        foreach (int id in ids)
        {
            string path = AssetModel.Effect.GetAssetPath(id);
            Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);
            cnt++;
            if (cnt >= 50)
            {
                yield return null;
                cnt = 0;
            }
        }
    }
}
