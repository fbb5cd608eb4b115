/*
 * Builds the area map's location and gacha markers from the current area's quest data, then plays
 * an unlock animation for locations that newly became available. AreaLocationEventUpdate fills
 * m_AreaLocations and queues MapEvent entries in m_MapInfo.m_Events, each holding an index into
 * m_AreaLocations. AreaLocationSpawnStart then walks those events one at a time through
 * OnAreaLocationSpawnNext, and OnAreaLocationSpawnEnd clears the queue, so the build step must run
 * before the spawn sequence. The remaining methods show one-time tutorial talks and pointer
 * fingers, keyed on save-data flags, and handle pinch input and the first map-in camera move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using ColosseumServer;

public partial class UI_Area : UIController
{
    /// <summary>
    /// Rebuilds every marker for m_CurrentArea. It reads preloaded assets only from
    /// m_Resources.results, so any asset missing from that dictionary is skipped rather than loaded
    /// here.
    /// </summary>
    private void AreaLocationEventUpdate()
    {
        AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
        Int32 areaId = area.areaId;
        // Returns the icon texture for a location, or null when the icon name is empty or its path
        // was not preloaded.
        Func<string, Texture2D> getTexture = (String iconName) =>
        {
            if (false == string.IsNullOrEmpty(iconName))
            {
                string path = AreaModel.GetImageIconPath(areaId, iconName);
                if (m_Resources.results.ContainsKey(path) == true)
                {
                    return m_Resources.results[path].asset as Texture2D;
                }
            }
            return null;
        };

        // Non-event markers are destroyed, but the whole list is cleared, so event-location
        // objects stay alive while dropping out of m_AreaLocations.
        m_AreaLocations.ForEach((UI_AreaLocation location) =>
        {
            if(location.IsEventLocation == false)
            {
                Destroy(location.gameObject);
            }
        });
        m_AreaLocations.Clear();
        // Gacha markers are always destroyed, together with their separately parented effect
        // locator.
        m_GachaLocations.ForEach((UI_AreaGachaLocation location) =>
        {
            if(location.m_EffectLocator != null)
            {
                Destroy(location.m_EffectLocator.gameObject);
            }
            Destroy(location.gameObject);
        });
        m_GachaLocations.Clear();

        // Collects ids of map gachas attached to a location, so the gacha loop below can tell
        // CreateAreaGachaLocation which gachas belong to a location.
        HashSet<int> setLocations = new HashSet<int>();

        for (int i = 0; i < area.questList.locations.Count; i++)
        {
            LocationModel.Param location = area.questList.locations[i];

            // アイコン画像
            Texture2D iconTexture = getTexture(location.iconName);

            // The index this location's marker will get in m_AreaLocations. It is stored in
            // MapEvent, and later removals only drop the entry just added, so indices already
            // queued stay valid.
            int cntAreaLocation = m_AreaLocations.Count;

            // ロケーションのクエスト一覧組み立てまでの準備
            var quests = area.questList.quests.FindAll((QuestModel.Param q) =>
            {
                return q.locationId == location.locationId;
            });
            // Buckets the location's quests by status. The buckets decide the marker state and
            // whether the location counts as newly unlocked.
            var listNew = quests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
            var listClear = quests.FindAll(q => q.IsCleared);
            var listHalfWay = quests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
            var listIncomplete = quests.FindAll(q => !q.IsComplete);
            // Picks the marker state. It is 1 when any quest is New on a non-epic location. It is
            // 4 or 3 when every quest is cleared and none is incomplete, with 3 when any quest was
            // cleared halfway. Otherwise it is 2. Example: 3 quests, all cleared, none incomplete,
            // one halfway gives 3.
            var stateLoc = (QuestModel.Param.Status)((quests.Count < 0) ? 0 :
                            (listNew.Count > 0 && !location.IsEpic()) ? 1 :
                            (listClear.Count >= quests.Count && listIncomplete.Count <= 0) ? ((listHalfWay.Count <= 0) ? 4 : 3) : 2);

            LocationGachaModel.Param mapGacha = null;
            // Only the first gacha whose locationId matches is attached to this location.
            for (int j = 0; j < area.questList.mapGachas.Count; j++)
            {
                LocationGachaModel.Param candidateGacha = area.questList.mapGachas[j];
                if (candidateGacha.locationId.Equals(location.locationId))
                {
                    mapGacha = candidateGacha;
                    setLocations.Add(candidateGacha.id);
                    break;
                }
            }

            // True when every quest reports its sub-missions complete. A location with no quests
            // gives 0 == 0, so it is true.
            var finished = quests.FindAll(q => { return q.IsSubMissionComplete; }).Count == quests.Count;

            UI_AreaLocation areaLocation = CreateAreaLocation(location.Pos, cntAreaLocation, location, stateLoc, finished, location.IsSecret(), iconTexture, false, mapGacha);
            // Only epic, available locations whose monster prefab is among the preloaded results
            // get a monster model and a map effect.
            if (location.IsEpic() && location.IsAvailable && m_Resources.results.ContainsKey(AssetModel.Monster.GetAssetPath(location.epic.monsterId)))
            {
                GameObject objMonster = (GameObject)m_Resources.results[AssetModel.Monster.GetAssetPath(location.epic.monsterId)].asset;
                AnimationClip clipIdle = (AnimationClip)m_Resources.results[AssetModel.Monster.GetMotionAssetPath(location.epic.monsterId, location.epic.motionName)].asset;
                GameObject objEffect = (GameObject)m_Resources.results[AssetModel.EpicMonster.GetMapEffectAssetPath(location.epic.epicId)].asset;

                GameObject objMonsterInstance = (GameObject)Instantiate(objMonster);
                GameObject objEffectInstance = (GameObject)Instantiate(objEffect);

                objMonsterInstance.AddComponent<MaterialDisposer>();
                // The position is set while the monster is parented to the marker. It is then
                // reparented to m_MonsterLocator, and Unity's parent setter keeps the world
                // position, so the offset stays relative to the marker rather than the locator.
                objMonsterInstance.transform.parent = areaLocation.transform;
                objMonsterInstance.transform.localPosition = new Vector3(location.epic.monsterPosX, location.epic.monsterPosY);
                objMonsterInstance.transform.parent = areaLocation.m_MonsterLocator;
                objMonsterInstance.transform.localScale = Vector3.one * location.epic.monsterScale;
                objMonsterInstance.transform.localRotation = Quaternion.Euler(new Vector3(0f, location.epic.monsterRotation, 0f));

                // Instantiated prefabs may carry other layers; forcing Default on every child
                // keeps the whole model on one layer for the map camera.
                GameObjectHelper.SetLayerRecursively(objMonsterInstance.gameObject, LayerMask.NameToLayer("Default"));

                // The idle clip is registered under the name "Idle" on the legacy Animation
                // component, so Play can find it by that name.
                objMonsterInstance.animation.AddClip(clipIdle, "Idle");
                objMonsterInstance.animation.Play("Idle");

                objEffectInstance.transform.parent = areaLocation.m_EffectLocator;
                objEffectInstance.transform.localPosition = Vector3.zero;
                objEffectInstance.transform.localScale = Vector3.one;
                objEffectInstance.transform.localRotation = Quaternion.identity;

                GameObjectHelper.SetLayerRecursively(objEffectInstance.gameObject, LayerMask.NameToLayer("Default"));
                // Scales the effect's particles by the same 0.05 factor used for gacha effects
                // below.
                ParticleScaler ps = objEffectInstance.AddComponent<ParticleScaler>();
                ps.SetScale(0.05f);
            }
            m_AreaLocations.Add(areaLocation);

            // エリア開放演出
            bool doesSpawn = false;
            // Spawn flags are stored separately per difficulty. doesSpawn is true when this
            // location has not yet been recorded as spawned for the current one.
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard)
            {
                doesSpawn = (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawnHard(location.locationId) == false);
            }
            else
            {
                doesSpawn = (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawn(location.locationId) == false);
            }

            // The unlock animation is considered only for locations after the first one whose
            // quests are all still New, with at least one quest.
            if( i > 0 && listNew.Count > 0 && listNew.Count == quests.Count )
            {
                if( doesSpawn && !location.IsEpic())
                {
                    // 1つでもクエストに挑戦していれば演出と解放情報は保存するだけ
                    bool hasAlived = false;
                    // ポイント依存クエストが完了済みか
                    bool isStoryUnlocked = false;
                    quests.ForEach((QuestModel.Param q) =>
                    {
                        if (q.QuestStatus != QuestModel.Param.Status.New)
                        {
                            hasAlived = true;
                        }
                    });


                    if (hasAlived == false)
                    {
                        // For each quest, finds the quest named by its appear field. If that
                        // parent exists and is not complete, the location is treated as still
                        // locked by story.
                        quests.ForEach((QuestModel.Param child) =>
                        {
                            IEnumerable<QuestModel.Param> parentQuests = from q in area.questList.quests
                                              where q.questId == child.appear
                                              select q;

                            List<QuestModel.Param> reQuests = parentQuests.ToList();

                            if (reQuests.Count > 0)
                            {
                                QuestModel.Param parent = parentQuests.First();
                                // 依存していたらおｋ
                                if (parent.IsComplete == false)
                                {
                                    isStoryUnlocked = true;
                                }
                            }
                        });
                    }

                    // When no quest waits on an incomplete parent, the spawn flag is saved right
                    // away. An event is queued for this marker index, and the marker is hidden so
                    // the spawn animation can reveal it.
                    if (isStoryUnlocked == false)
                    {
                        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard)
                        {
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawnHard(location.locationId);
                        }
                        else
                        {
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawn(location.locationId);
                        }
                        m_MapInfo.m_Events.Add(new MapInfo.MapEvent(cntAreaLocation));
                        areaLocation.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The story-locked marker was the last one added, so removing it leaves
                        // the indices of earlier markers and queued events unchanged.
                        m_AreaLocations.Remove(areaLocation);
                        Destroy(areaLocation.gameObject);
                    }
                }
            }
        }

        // Every map gacha gets a marker at its list index, whether or not its models load. The 3D
        // model and effect are attached only when both asset paths were preloaded.
        for (int i = 0; i < area.questList.mapGachas.Count; i++)
        {
            LocationGachaModel.Param gacha = area.questList.mapGachas[i];
            UI_AreaGachaLocation gachaLocation = CreateAreaGachaLocation(gacha, i, setLocations.Contains(gacha.id));
            string prefabPath = gacha.getPrefabString();
            string effectPath = gacha.getEffectPrefabString();
            if (m_Resources.results.ContainsKey(prefabPath) && m_Resources.results.ContainsKey(effectPath))
            {
                GameObject gachaPrefab = (GameObject)m_Resources.results[prefabPath].asset;
                GameObject gachaObject = (GameObject)UnityEngine.Object.Instantiate(gachaPrefab);
                gachaObject.AddComponent<MaterialDisposer>();
                // The object is parented to the 3D root and then to the gacha locator. The local
                // position is then reset to zero, so it ends up centred on the locator.
                gachaObject.transform.parent = this.m_MapInfo.m_3DRoot.transform;
                gachaObject.transform.parent = gachaLocation.m_Locator;
                gachaObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                gachaObject.transform.localScale = Vector3.one * gacha.scale;
                gachaObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                GameObjectHelper.SetLayerRecursively(gachaObject.gameObject, LayerMask.NameToLayer("Default"));
                // Gives the model a distance-based scaler tied to the map's 3D camera, with the
                // distance and rate limits set inline.
                CameraDistanceScale cameraDistanceScale = gachaObject.gameObject.AddComponent<CameraDistanceScale>();
                cameraDistanceScale.m_Camera = this.m_MapInfo.m_3DCamera;
                cameraDistanceScale.m_CameraDistanceMin = 0.5f;
                cameraDistanceScale.m_CameraDistanceMax = 1.5f;
                cameraDistanceScale.m_AxisIdentity = Vector3.up;
                cameraDistanceScale.m_ScaleRateMin = 0.2f;
                GameObject effectPrefab = (GameObject)m_Resources.results[effectPath].asset;
                GameObject effectObject = (GameObject)UnityEngine.Object.Instantiate(effectPrefab);
                effectObject.transform.parent = gachaLocation.m_EffectLocator;
                effectObject.transform.localPosition = Vector3.zero;
                effectObject.transform.localScale = Vector3.one;
                effectObject.transform.localRotation = Quaternion.identity;
                GameObjectHelper.SetLayerRecursively(effectObject.gameObject, LayerMask.NameToLayer("Default"));
                ParticleScaler particleScaler = effectObject.AddComponent<ParticleScaler>();
                particleScaler.SetScale(0.05f);
            }
            m_GachaLocations.Add(gachaLocation);
        }
    }

    /// <summary>
    /// Starts the queued unlock sequence. With no events, onComplete runs at once and the menus are
    /// left untouched.
    /// </summary>
    private void AreaLocationSpawnStart(Action onComplete)
    {
        if (m_MapInfo.m_Events.Count <= 0)
        {
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            return;
        }

        // Menus and map buttons are hidden, and the frontal collider is enabled, for the whole
        // sequence. OnAreaLocationSpawnEnd reverses each of these.
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
        m_MapInfo.m_Buttons.gameObject.SetActive(false);

        OnAreaLocationSpawnNext(0, onComplete);
    }

    /// <summary>
    /// Plays one event, then calls itself with no + 1 from the icon tween's completion. The chain
    /// therefore advances only when each icon finishes scaling, and it ends when no reaches the
    /// event count.
    /// </summary>
    private void OnAreaLocationSpawnNext(int no, Action onComplete)
    {
        if (no < m_MapInfo.m_Events.Count)
        {
            var locationEvent = m_MapInfo.m_Events[no];
            var location = m_AreaLocations[locationEvent.m_LocationNo];

            // Runs on every camera tween update and at completion. It sets clipOffset to the
            // negated root position, so the root's clipping follows the pan.
            Action onCameraUpdate = () =>
            {
                m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
            };
            // Moves the 3D root opposite to the marker so the marker lands at m_Ofs. Example:
            // marker at (300, 100, 0) with m_Ofs (0, 50, 0) gives a target of (-300, -50, 0).
            Vector3 to = (location.transform.localPosition - m_Ofs) * -1f;

            iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash("position", to, "islocal", true, "time", m_CameraTime, "delay", m_CameraDelay, "onupdate", onCameraUpdate, "oncomplete", onCameraUpdate));

            Action onIconStart = () =>
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0f);
            };
            Action onIconComplete = () =>
            {
                OnAreaLocationSpawnNext(no + 1, onComplete);
            };

            // The marker was hidden during the build step. It is shown at zero scale and grown to
            // full size with an overshooting ease, while the sound plays when the tween starts.
            location.gameObject.SetActive(true);
            location.transform.localScale = Vector3.zero;

            iTween.ScaleTo(location.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", m_IconTime, "delay", m_IconDelay, "easetype", iTween.EaseType.easeOutBack, "onstart", onIconStart, "oncomplete", onIconComplete));
        }
        else
        {
            OnAreaLocationSpawnEnd(onComplete);
        }
    }

    /// <summary>
    /// Restores the menus, the buttons and the collider, and empties the event queue, so a later
    /// AreaLocationSpawnStart with nothing new completes immediately.
    /// </summary>
    private void OnAreaLocationSpawnEnd(Action onComplete)
    {
        Action onSpawned = () =>
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
            m_MapInfo.m_Buttons.gameObject.SetActive(true);

            m_MapInfo.m_Events.Clear();

            if (onComplete != null) onComplete.Invoke();
        };

        onSpawned.Invoke();
    }

    /// <summary>
    /// Tells whether some map-only event is still pending. The first matching check returns true.
    /// The three tutorial checks use the same conditions that TutorialMapTalkEvent uses to open its
    /// talks.
    /// </summary>
    private bool DoesNeedBackToMap()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara") == false)
        {
            return true;
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_weapon") == false)
        {
            return true;
        }

        // アイリス初回登場
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("join_airis") == false)
        {
            return true;
        }

        if (HaveToOccurChapterTitle())
        {
            return true;
        }
        
        // Uses the first quest in the location info that carries the area-end flag. The area-clear
        // talk counts as pending only once that quest is complete, the area has clear data with a
        // non-empty talk name, and that talk is not yet marked as seen.
        QuestModel.Param param = m_LocationInfo.m_Quests.Find((QuestModel.Param q) => { return q.AreaEndFlag; });
        if (param != null && param.IsComplete == true)
        {
            if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null)
            {
                string talkEventName = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
                if (string.IsNullOrEmpty(talkEventName) == false && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(talkEventName) == false)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each tutorial block is checked on its own, so several can fire in one call. CreateSimpleTalk
    /// destroys any open talk, so a later block's talk replaces an earlier one.
    /// </summary>
    private void TutorialMapTalkEvent()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara") == false)
        {
            // Location buttons and fingers are disabled, so the talk and the bottom menu are the
            // only things to interact with during this step.
            foreach(UI_AreaLocation asset in m_AreaLocations)
            {
                asset.SetButtonEnable(false);
                asset.SetTutorialFingerEnable(false);
            }
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            var simpleOpenInfo = new UI_SimpleTalk.OpenInfo();
            // The background alpha is nearly zero, so the map stays visible behind the talk.
            simpleOpenInfo.m_ColorBG = new Color(0f, 0f, 0f, 0.01f);
            var pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_1);
            pageInfo.SetCharacter(10400010);
            simpleOpenInfo.m_PageInfos.Add(pageInfo);

            Action callback = () =>
            {
                // The flag is saved before anything else, so DoesNeedBackToMap and this method
                // stop matching this step. The gacha button finger then appears only if the gacha
                // tutorial is active, the gacha scene is not current, and a quest has been
                // cleared.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_gacha_chara");

                DestroySimpleTalk();

                if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaTutorial() == true && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha)
                {
                    if(Singleton<GlobalDataManager>.I.m_Environment.isQuestClear == true)
                    {
                        CreateFinger(Singleton<OutGameManager>.I.Menu.ButtonButtomGacha, true, true, true, 0f, 0f, string.Empty);
                    }
                }
            };

            simpleTalk.Open(simpleOpenInfo, callback);
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_weapon") == false)
        {
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            var simpleOpenInfo = new UI_SimpleTalk.OpenInfo();
            var pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_WEAPON_GACHA);
            pageInfo.SetCharacter(10400010);
            simpleOpenInfo.m_PageInfos.Add(pageInfo);

            Action callback = () =>
            {
                // Mirrors the character-gacha callback, but records the weapon-gacha step instead.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_gacha_weapon");

                DestroySimpleTalk();

                if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaTutorial() == true && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha)
                {
                    if (Singleton<GlobalDataManager>.I.m_Environment.isQuestClear == true)
                    {
                        CreateFinger(Singleton<OutGameManager>.I.Menu.ButtonButtomGacha, true, true, true, 0f, 0f, string.Empty);
                    }
                }
            };

            simpleTalk.Open(simpleOpenInfo, callback);
        }

        // アイリス初回登場
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("join_airis") == false)
        {
            // The join logo plays first. The talk opens from its completion callback, and the flag
            // is set only after the player closes the talk.
            PlayPartyJoinLogo_Airis(() =>
            {
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                var simpleOpenInfo = new UI_SimpleTalk.OpenInfo();
                var pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_JOIN_AIRIS);
                pageInfo.SetCharacter(20600000);
                simpleOpenInfo.m_PageInfos.Add(pageInfo);

                Action callback = () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("join_airis");

                    DestroySimpleTalk();
                };

                simpleTalk.Open(simpleOpenInfo, callback);
            });
        }
    }

    /// <summary>
    /// Looks in the player's stock cards for the first card with this cId. When none is found, the
    /// logo is skipped and onComplete runs directly.
    /// </summary>
    private void PlayPartyJoinLogo_Airis(Action onComplete)
    {
        List<CardModel.Param> cards = new List<CardModel.Param>();

        foreach (CardModel.Param stock in Singleton<GlobalDataManager>.I.m_Player.stockCards)
        {
            if (stock.cId == 20600000)
            {
                cards.Add(stock);
                break;
            }
        }

        if (cards.Count > 0)
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            // Menus are closed and SetOverAll is switched on until the logo's own onComplete runs,
            // which reopens the menus and then calls the caller's callback.
            SetOverAll(true);

            // The card models are loaded in a coroutine first, so the logo prefab is created only
            // after they are ready.
            StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, () =>
            {
                GameObject obj = Instantiate(Resources.Load("Logo/Prefabs/logo_party_join")) as GameObject;
                LogoPartyJoin script = obj.GetComponent<LogoPartyJoin>();
                script.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
                script.transform.localPosition = new Vector3(0, -400, 0);
                script.transform.localRotation = Quaternion.identity;
                script.transform.localScale = Vector3.one * 800f;
                script.card = cards[0];

                Singleton<SoundManager>.I.PlayVoice(20600000, SoundManager.VoiceType.Join);

                script.onComplete = () =>
                {
                    Singleton<OutGameManager>.I.Menu.OpenTopMenu();
                    Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

                    SetOverAll(false);

                    onComplete.Invoke();
                };
            }));
        }
        else if (onComplete != null)
        {
            onComplete.Invoke();
        }
    }

    private void TutorialLocationTalkEvent()
    {

    }

    /// <summary>
    /// Shows two helper-selection pages in order, then records the quest_helper flag when the talk
    /// closes.
    /// </summary>
    private void TutorialFriendTalkEvent()
    {
        /* ヘルパー選択説明 */
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsHelperSelectTutorial() == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_helper") == false)
        {
            var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            var simpleOpenInfo = new UI_SimpleTalk.OpenInfo();

            {
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_0);
                pageInfo.SetCharacter(10400010);
                simpleOpenInfo.m_PageInfos.Add(pageInfo);
            }
            {
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_1);
                pageInfo.SetCharacter(10400010);
                simpleOpenInfo.m_PageInfos.Add(pageInfo);
            }

            Action callback = () =>
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("quest_helper");

                DestroySimpleTalk();
            };

            simpleTalk.Open(simpleOpenInfo, callback);
        }
    }

    private void TutorialDeckTalkEvent()
    {

    }

    /// <summary>
    /// During the quest tutorial, points at the last marker in m_AreaLocations. The finger is
    /// lifted by 100 units when that marker is in texture mode, and it billboards toward the map's
    /// 3D camera.
    /// </summary>
    private void TutorialMapFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true && m_AreaLocations.Count > 0)
        {
            UI_AreaLocation lastLocation = m_AreaLocations[m_AreaLocations.Count - 1];
            var finger = CreateFinger(lastLocation.gameObject, true, true, false, 0f, 0f, string.Empty);

            finger.transform.localScale = Vector3.one * 0.5f;
            finger.m_ConstOffset = (lastLocation.IsTextureMode == true ? 100f : 0f) * Vector3.up;
            finger.SetBillBoardCamera(m_MapInfo.m_3DCamera);
            finger.gameObject.layer = LayerMask.NameToLayer("TutorialFinger");
        }
    }

    /// <summary>
    /// Any previous location finger is destroyed before a new one is made. On the last location,
    /// the finger points at the first quest item; on any other location, it points at the back
    /// button.
    /// </summary>
    private void TutorialLocationFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true)
        {
            if (m_FingerObjLocation != null)
            {
                Destroy(m_FingerObjLocation);
                m_FingerObjLocation = null;
            }

            if (m_LocationInfo.m_QuestListItems.Count > 0)
            {
                if(m_CurrentLocationNo == m_AreaLocations.Count - 1)
                {
                    m_FingerObjLocation = CreateFinger(m_LocationInfo.m_QuestListItems[0].gameObject, true, false, false, 0f, 0f, string.Empty);
                }
                else
                {
                    m_FingerObjLocation = CreateFinger(m_LocationInfo.m_BtnBack.gameObject, true, true, false, 0f, 0f, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Points at the first friend entry only when the player is on the last location and the
    /// current quest is the first quest of the current location. Otherwise it points at the back
    /// button.
    /// </summary>
    private void TutorialFriendFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true)
        {
            if (m_FingerObjFriend != null)
            {
                Destroy(m_FingerObjFriend);
                m_FingerObjFriend = null;
            }

            if (m_FriendInfo.m_FriendListItems.Count > 0)
            {
                // The quests are filtered by the current location id, so reQuests[0] is that
                // location's first quest in m_Quests order.
                IEnumerable<QuestModel.Param> quests = from q in m_LocationInfo.m_Quests
                                  where q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId
                                  select q;

                List<QuestModel.Param> reQuests = quests.ToList();
                if (m_CurrentLocationNo == m_AreaLocations.Count - 1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == reQuests[0].questId)
                {
                    m_FingerObjFriend = CreateFinger(m_FriendInfo.m_FriendListItems[0].gameObject, true, true, false, 0f, 0f, string.Empty);
                }
                else
                {
                    m_FingerObjFriend = CreateFinger(m_FriendInfo.m_BtnBack.gameObject, true, true, false, 0f, 0f, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same last-location and first-quest test as the friend finger, choosing between the
    /// deck OK button and the back button.
    /// </summary>
    private void TutorialDeckFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() == true)
        {
            if (m_FingerObjDeck != null)
            {
                Destroy(m_FingerObjDeck);
                m_FingerObjDeck = null;
            }

            IEnumerable<QuestModel.Param> quests = from q in m_LocationInfo.m_Quests
                              where q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId
                              select q;

            List<QuestModel.Param> reQuests = quests.ToList();
            if (m_CurrentLocationNo == m_AreaLocations.Count - 1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == reQuests[0].questId)
            {
                m_FingerObjDeck = CreateFinger(m_DeckInfo.m_ButtonOK.gameObject, true, true, false, 0f, 0f, string.Empty);
            }
            else
            {
                m_FingerObjDeck = CreateFinger(m_DeckInfo.m_BtnBack.gameObject, true, true, false, 0f, 0f, string.Empty);
            }
        }
    }

    private void ChangeLocationDifficult(Difficult difficult)
    {
    }

    /// <summary>
    /// Keeps at most one talk alive by destroying the previous one before instantiating the prefab
    /// under the given parent. The result is stored in m_SimpleTalk for DestroySimpleTalk.
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

        return m_SimpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    private int ChangeQuestViewMode(int modeIndex)
    {
        // Folds the index onto two view modes, so 3 gives 1 and 4 gives 0. The folded value is
        // returned so the caller can keep it.
        UI_QuestListItem.ViewMode mode = (UI_QuestListItem.ViewMode)(modeIndex % 2);
        
        foreach(UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
        {
            item.ChangeViewMode(mode);
        }

        return (int)mode;
    }

    private void OnPinch(PinchInfo info)
    {
        float mag = info.magnitude;

        // A pinch past the positive threshold plays the map-out animation, and one past the
        // negative threshold plays the map-in animation. Magnitudes within the band do nothing.
        if (mag > m_MapInfo.m_PinchThreshold)
        {
            MapOutAnimation(1f, 0f, iTween.EaseType.linear);
        }
        else if (mag < -m_MapInfo.m_PinchThreshold)
        {
            MapInAnimation(1f, 0f, iTween.EaseType.linear, null);
        }
    }

    /// <summary>
    /// Arms the one-time map-in animation. It places the camera at z = -1000 with its x kept and no
    /// rotation, and raises the horizon to y = 128, as the starting pose for MapInAnimationFirst.
    /// </summary>
    private void SetupMapInAnimationFirst()
    {
        m_doesNeedMapInAnimation = true;

        Vector3 cameraPosition = new Vector3(m_MapInfo.m_3DCamera.transform.localPosition.x, 0f, -1000f);
        Quaternion cameraRotation = Quaternion.Euler(Vector3.zero);
        Vector3 horizonPosition = new Vector3(m_MapInfo.m_Holizon.transform.localPosition.x, 128f, m_MapInfo.m_Holizon.transform.localPosition.z);
        m_MapInfo.m_3DCamera.transform.localPosition = cameraPosition;
        m_MapInfo.m_3DCamera.transform.localRotation = cameraRotation;
        m_MapInfo.m_Holizon.transform.localPosition = horizonPosition;
    }

    /// <summary>
    /// Plays the map-in animation only once after SetupMapInAnimationFirst. The flag is cleared
    /// before animating, so later calls just invoke onComplete.
    /// </summary>
    private void MapInAnimationFirst(float sec = 3f, float delay = 0f, Action onComplete = null)
    {
        if (!m_doesNeedMapInAnimation)
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            m_doesNeedMapInAnimation = false;
            MapInAnimation(sec, delay, iTween.EaseType.easeInOutSine, onComplete);
        }
    }
}
