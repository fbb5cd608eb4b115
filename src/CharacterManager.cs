/*
 * Creates, registers, queries and tears down the game's characters: player models for battle and
 * for out-of-game screens, monster and human-type enemies, and a town character, all tracked in
 * the shared characters list. Pop* methods load a prefab through ResourceManager and instantiate
 * it. They then add the right Character component, apply shaders, parameters, team, layer and
 * legacy animation clips, and add the result to characters; most of them hand over DePopCharacter
 * so the character can remove itself later. Query methods filter that list by team, relationship,
 * life state or activity, and three of them cache their result per frame, rebuilt in Update. The
 * Load* coroutines gather asset paths for each screen and load them asynchronously with this
 * manager usually as owner, so OnDestroy can unload them along with the pool of pre-created
 * enemies. Init must run before in-game friends, enemies or town characters are popped, because
 * they are parented under FriendRoot and EnemyRoot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Refer;

/// <summary>
/// Singleton-held manager; other code, and this class itself in IsHelper, DestroyFriends and
/// LoadAnimationClipsFromSkillId, reaches it through Singleton&lt;CharacterManager&gt;.I.
/// </summary>
public class CharacterManager : Singleton<CharacterManager>
{
	/// <summary>
	/// Base scale for monsters: SetupMonster multiplies it by a positive per-enemy scale, so 1.25 ×
	/// 2 = 2.5, and PopTownCarpenter uses it as it is.
	/// </summary>
	const float monsterBaseScale = 1.25f;
    // キャラクターリスト
    public List<Character> characters = new List<Character>();
	
	/// <summary>
	/// Viewpoint for relationship queries: GetBossEnemies, GetFriends (when given no Character) and
	/// SearchValidFriends return empty lists while this is null.
	/// </summary>
	public Character myChara;
    /// <summary>
    /// Compared by reference in IsHelper; a null helper matches nothing.
    /// </summary>
    public Character helper;

    public List<Character> eventHelper = new List<Character>();

	// カスタムシェーダ
    public Shader outlineShader;
    public Shader stealthShader;
    /// <summary>
    /// Replaces the default shader for monsters with id 13 or 14 in SetupShaderToChara.
    /// </summary>
    public Shader metalicShader;
    public Shader stageObjectCutShader;

    /// <summary>
    /// Parent for in-game friends, the town carpenter and town characters; created by Init,
    /// destroyed and set to null by CleanupAllCharacter.
    /// </summary>
    public GameObject FriendRoot { get; private set; }
    /// <summary>
    /// Parent for monsters and human-type enemies, including the deactivated pre-created ones;
    /// rebuilt on every Init because Init starts with CleanupEnemy.
    /// </summary>
    public GameObject EnemyRoot { get; private set; }

    /// <summary>
    /// Shared first step for player-like models: loads the prefab for modelId in the given scene
    /// style, instantiates it, sets up a CharacterController, adds a Player with empty base and
    /// quest data, applies shaders, registers it and wires DePopCharacter. Returns null after
    /// logging when the prefab does not load; PopGachaPreviewPlayer and the equip variants check
    /// for that. Parent, team and root layer are left to the caller.
    /// </summary>
    public Player CreatePlayer(int modelId, Vector3 popPosition, Quaternion popRotation, CardModel.Param.JobStyleScene scene)
    {
        Debug.Log("[Player] Create player. modelId: " + modelId);

        Object prefab = LoadPlayerPrefab(modelId, scene);
        if (prefab == null)
        {
            Debug.LogError("Load Failed! : " + modelId);
            return null;
        }

        GameObject popObject = Instantiate(prefab, popPosition, popRotation) as GameObject;
		SetupPlayerCharacterController(popObject);

        // baseData and questData start as fresh empty objects, so the Player has them before any
        // parameter setup; callers fill the real values later.
        Player chara = popObject.AddComponent<Player>();
		chara.baseData = new InGameManager.Data();
		chara.baseData.questData = new StageObject.QuestData();
		
		chara.jobStyleScene = scene;
        
		SetupShaderToChara(chara);

        // Uncached queries such as GetPlayers and GetFriends see the new player at once; the
        // cached GetValidCharas, GetEnemies and GetUserPlayers see it only after Update clears
        // them, unless their list was empty when next queried.
        characters.Add(chara);

        // The character calls this back to remove itself from characters and, by default, destroy
        // its object.
        chara.DepopCharacter = DePopCharacter;
		
		chara.TargetRotate = popRotation;

        // After combining, each combined renderer is moved to the Player layer and given fixed
        // local bounds, a 0.1-unit box centred 0.5 up, in place of whatever bounds the combine
        // produced.
        SkinnedMeshCombiner combiner = popObject.AddComponent<SkinnedMeshCombiner>();
        combiner.Combine();
		int newLayer = LayerMask.NameToLayer("Player");
        for (int i = 0; i < combiner.CombinedRenderers.Length; ++i)
        {
            combiner.CombinedRenderers[i].gameObject.layer = newLayer;
            combiner.CombinedRenderers[i].localBounds = new Bounds(new Vector3(0.0f, 0.5f, 0.0f), new Vector3(0.1f, 0.1f, 0.1f));
        }

        return chara;
    }

	/// <summary>
	/// Reuses a CharacterController already on the prefab or adds one, then overwrites its shape
	/// every time, so prefab values never survive: slope limit 45 degrees, step offset 0.1, radius
	/// 0.32, height 3.
	/// </summary>
	public void SetupPlayerCharacterController(GameObject obj)
	{
        CharacterController cc = obj.GetComponent<CharacterController>();
		if( cc == null) {
        	cc = obj.AddComponent<CharacterController>();
		}
        cc.slopeLimit = 45f;
		cc.stepOffset = 0.1f;
        cc.radius = 0.32f;
		cc.height = 3f;
        // With height 3 the centre sits at y = 3 × 0.5 + 0.0001 = 1.5001, so the capsule spans
        // 0.0001 to 3.0001 above the object's pivot, a hair above its feet.
        cc.center = Vector3.up * (cc.height * 0.5f + 0.0001f);
		
	}
	
	/// <summary>
	/// Sets every material of the character's ToonRenderers to GetDefaultShader(), or to
	/// metalicShader for monsters with id 13 or 14, and gives each a fixed _OutlineColor. Particle
	/// renderers and materials named Shadow or AreaCircle are skipped so they keep their own
	/// shaders. Called after the character component exists, since it reads ToonRenderers and
	/// GetDefaultShader from it.
	/// </summary>
	private void SetupShaderToChara(Character target_chara) {
        Shader materialShader = target_chara.GetDefaultShader();
        Monster monster = target_chara as Monster;
        if (monster != null)
        {
            if (monster.MonsterId == 13 || monster.MonsterId == 14)
            {
                materialShader = metalicShader;
            }
        }
        foreach (Renderer renderer in target_chara.ToonRenderers)
        {
            if (renderer.GetType() == typeof(ParticleSystemRenderer))
            {
                continue;
            }
            // sharedMaterials are the material assets themselves in Unity, so the shader and
            // outline change reaches every object that uses the same material, not just this
            // character.
            foreach (Material material in renderer.sharedMaterials)
            {
                if (material.name == "Shadow")
                {
                    continue;
                }

                if (material.name == "AreaCircle")
                {
                    continue;
                }

                material.shader = materialShader;
                material.SetColor("_OutlineColor", new Color(0.25098040699958801f, 0.13333334028720856f, 0.066666670143604279f));
            }
        }
	}
	
    /// <summary>
    /// Adds a monster component chosen by class name from the monster id; a dedicated Monster_NNNN
    /// class wins, otherwise a generic class picked by size. Returns null only if the fallback
    /// component cannot be added either.
    /// </summary>
    public Monster AddMonsterComponent(GameObject obj, int monsterId)
    {
        // The id is split by digits: size is the ten-millions part and type is the tens through
        // hundred-thousands part. For 20012340: size 2, type 2001234 % 1000 = 234, typeId 2 × 1000
        // + 234 = 2234.
        Monster.SizeType size = (Monster.SizeType)(monsterId / 10000000);
        int type = monsterId / 10 % 1000;
        int typeId = (int)size * 1000 + type;

        // D4 pads to four digits, so size 0 and type 12 give Monster_0012, and the example above
        // gives Monster_2234.
        string componentName = string.Format("Monster_{0:D4}", typeId);
        
        // The string form of AddComponent gives no Monster when no class of that name exists,
        // which is what sends control to the size fallback below; Small and any unlisted size both
        // get LowMonster.
        Monster chara = obj.AddComponent(componentName) as Monster;
        //Mosterに専用コンポーネントが無い場合は基底クラスを
        if (null == chara)
        {
            switch (size)
            {
            case Monster.SizeType.Large:
                chara = obj.AddComponent("BossMonster") as Monster;
                break;
            case Monster.SizeType.Middle:
                chara = obj.AddComponent("MiddleMonster") as Monster;
                break;
            case Monster.SizeType.Small:
            default:
                chara = obj.AddComponent("LowMonster") as Monster;
                break;
            }
        }

        return chara;
    }

	// Legacy要
	public void SetupMonsterMotion(GameObject obj, int monsterId)
	{
		// Adds one legacy clip per motion name registered for this monster in
		// GlobalDataManager.monsterMotions, each loaded from the monster's "anm_" asset path and
		// keyed by the clip's own name; monsters without an entry get no clips here. obj needs a
		// legacy Animation component.
		if (Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(monsterId)) {
			foreach (string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterId]) {
				string path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + name);
				AnimationClip clip = Singleton<ResourceManager>.I.Load(path) as AnimationClip;
				obj.animation.AddClip(clip, clip.name);
			}
		}
	}

    /// <summary>
    /// Removes the character from characters and, by default, destroys its GameObject, which Unity
    /// does at the end of the frame. The per-frame lists from GetValidCharas, GetEnemies and
    /// GetUserPlayers can still hold it until the next Update clears them. Removing a character
    /// that is not registered leaves the list unchanged.
    /// </summary>
    public void DePopCharacter(Character character, bool isDestroyObject = true)
    {
        characters.Remove(character);
        if (isDestroyObject)
        {
            Destroy(character.gameObject);
        }
    }

    /// <summary>
    /// Per-frame caches for GetValidCharas, GetEnemies and GetUserPlayers. Update clears them every
    /// frame, and an empty list means "not built yet", so a query whose true answer is empty
    /// rebuilds on every call.
    /// </summary>
    private List<Character> validCharas = new List<Character>(30);
    private List<Character> enemies = new List<Character>(30);
    private List<Character> userPlayers = new List<Character>();
    /// <summary>
    /// Pool of pre-created monster objects, one queue per key: PreCreateMonster fills it with
    /// inactive objects keyed by the enemy's instanceId, PopMonsterPrefab takes from it,
    /// DestroyAllReserveMonsters empties it.
    /// </summary>
    private Dictionary<int, Queue<GameObject>> cachedEnemies = new Dictionary<int, Queue<GameObject>>();
    /// <summary>
    /// Pool of pre-created human-type enemy objects, filled by PreCreateHumanMonster, read by
    /// PopHumanPrefab and emptied by DestroyAllReserveMonsters.
    /// </summary>
    private Dictionary<int, Queue<GameObject>> cachedHumanEnemies = new Dictionary<int, Queue<GameObject>>();

    /// <summary>
    /// True as soon as one character from GetEnemies belongs to stage group groupId and IsAlive();
    /// characters without stageEnemyData never count, and an empty or fully dead group gives false.
    /// It reads the cached enemy list, so enemies registered after that list was built this frame
    /// are not considered.
    /// </summary>
    public bool IsAliveEnemyGroup(int groupId)
    {
        foreach (Character character in GetEnemies())
        {
            if (character.stageEnemyData == null)
            {
                continue;
            }

            if (character.stageEnemyData.data.group != groupId)
            {
                continue;
            }

            if (character.IsAlive() == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Prepares the roots for a stage: CleanupEnemy first destroys any old EnemyRoot so enemies
    /// never carry over, while an existing FriendRoot is kept. Both roots become children of this
    /// manager. Calling Init twice leaves one FriendRoot and a fresh EnemyRoot.
    /// </summary>
    public void Init()
    {
        CleanupEnemy();

        if (FriendRoot == null)
        {
            FriendRoot = new GameObject("Friends");
            FriendRoot.transform.parent = transform;
        }
        if (EnemyRoot == null)
        {
            EnemyRoot = new GameObject("Enemys");
            EnemyRoot.transform.parent = transform;
        }
    }

    // ステージ再読み込みやゲーム終了時に全キャラを消去
    public void CleanupAllCharacter()
    {
        // The registry is cleared first, so no query returns characters whose roots go below.
        // Characters parented elsewhere, such as those from PopOutGameCharacter under this
        // manager's own transform, lose their entry but keep their objects.
        characters.Clear();

        if (FriendRoot != null)
        {
            // Unity does not allow Destroy outside play mode, so edit-time cleanup uses
            // DestroyImmediate; in play mode the root goes at the end of the frame, and nulling
            // the property at once lets a following Init build a new root straight away.
            if (Application.isPlaying == false)
            {
                DestroyImmediate(FriendRoot);
            }
            else
            {
                Destroy(FriendRoot);
            }
            FriendRoot = null;
        }

        if (EnemyRoot != null)
        {
            if (Application.isPlaying == false)
            {
                DestroyImmediate(EnemyRoot);
            }
            else
            {
                Destroy(EnemyRoot);
            }
            EnemyRoot = null;
        }
    }

    /// <summary>
    /// Destroys EnemyRoot and everything under it with the same edit/play split, but leaves the
    /// characters list as it is; only CleanupAllCharacter clears that list.
    /// </summary>
    public void CleanupEnemy()
    {
        if (EnemyRoot != null)
        {
            if (Application.isPlaying == false)
            {
                DestroyImmediate(EnemyRoot);
            }
            else
            {
                Destroy(EnemyRoot);
            }
            EnemyRoot = null;
        }
    }

    /// <summary>
    /// Destroys enemy objects under EnemyRoot while keeping the root itself.
    /// GetComponentsInChildren without arguments skips inactive objects, so pooled enemies waiting
    /// deactivated under the root survive; the characters list and the caches are left unchanged
    /// here.
    /// </summary>
    public void DestroyAllEnemy()
    {
        if (EnemyRoot != null)
        {
            Character[] characters = EnemyRoot.GetComponentsInChildren<Character>();
            foreach (Character character in characters)
            {
                Destroy(character.gameObject);
            }
        }
    }
	
	/// <summary>
	/// Returns the cached list of team-1 characters, building it from characters when it is empty
	/// and an InGameManager exists. A build assigns a new list, so a list handed out earlier does
	/// not change on later rebuilds. Null entries are dropped; dead enemies stay in, unlike
	/// GetEnemiesFromGroup.
	/// </summary>
	public List<Character> GetEnemies() {
		if (enemies.Count != 0) {
			return enemies;
		}

		if (!Singleton<InGameManager>.IsValid()) {
			return enemies;
		}
		
		enemies = GetCharas(delegate(Character chara) {
			if (chara == null) {
				return false;
			}
			
			return (chara.TeamID == 1) ? true : false;
		});
		
		return enemies;
	}
	/// <summary>
	/// Builds a fresh list each call of characters that myChara regards as enemies by relationship
	/// and whose stageEnemyData marks them as a boss. Empty when no InGameManager exists or myChara
	/// is null. It goes by relationship rather than TeamID, so its members need not be in
	/// GetEnemies.
	/// </summary>
	public List<Character> GetBossEnemies() {
		List<Character> characters = new List<Character>();
		
		if (!Singleton<InGameManager>.IsValid()) {
			return characters;
		}
        
        if (myChara == null)
        {
            return characters;
        }
		
		return GetCharas(delegate(Character chara) {
			if (chara == null) {
				return false;
			}
			
			if( !myChara.IsMatchedRerationShip(chara, Relationship.Type.Enemy) ) {
				return false;
			}
			
			if( chara.stageEnemyData == null ) {
				return false;
			}
			
			if( false == chara.stageEnemyData.data.IsBoss() ) {
				return false;
			}
			
			return true;
		});
	}

    /// <summary>
    /// Walks EnemyRoot's active descendants rather than the characters list, keeping team-1
    /// characters that are not IsDeadComplete. EnemyRoot must exist. Returns a new list each call.
    /// </summary>
    public List<Character> GetEnemiesFromGroup(int groupId = -1)
    {
        List<Character> characters = new List<Character>();

        Character[] allChara = EnemyRoot.transform.GetComponentsInChildren<Character>();
        foreach (Character chara in allChara)
        {
            if (chara.TeamID != 1)
            {
                continue;
            }

            // groupId -1, the default, takes every group and also keeps enemies without
            // stageEnemyData; any other value needs stageEnemyData whose group equals it, so
            // groupId 3 keeps only group-3 enemies.
            if (groupId != -1)
            {
                if (chara.stageEnemyData == null)
                {
                    continue;
                }

                if (chara.stageEnemyData.data.group != groupId)
                {
                    continue;
                }
            }

            if (chara.IsDeadComplete())
            {
                continue;
            }

            characters.Add(chara);
        }
        return characters;
    }

	
	/// <summary>
	/// Returns the live registry itself, not a copy; adding or removing through it changes what
	/// every other query sees.
	/// </summary>
	public List<Character> GetCharas()
	{
		return characters;
	}
	/// <summary>
	/// Returns a new list of the registered characters the predicate accepts, in registration
	/// order. Null entries reach the predicate, so the predicates in this class test for null
	/// first.
	/// </summary>
	public List<Character> GetCharas(System.Func<Character, bool> validater) {
		List<Character> list = new List<Character>();
		foreach(Character chara in this.characters ) {
			if( validater (chara) ) {
				list.Add(chara);
			}
		}
		return list;
	}
	/// <summary>
	/// Appends matches to the caller's list without clearing it; GetValidCharas uses this to refill
	/// its cached list object in place.
	/// </summary>
	public void GetCharas(System.Func<Character, bool> validater, ref List<Character> list) {
		foreach(Character chara in this.characters) {
			if( validater(chara) ) {
				list.Add(chara);
			}
		}
	}
	
    /// <summary>
    /// Clears the three frame caches and rebuilds them once per frame. Order among the three
    /// rebuilds does not matter, since each reads characters directly. GetEnemies and
    /// GetUserPlayers leave their list empty while no InGameManager exists.
    /// </summary>
    private void Update()
    {
        validCharas.Clear();
        enemies.Clear();
        userPlayers.Clear();
        GetValidCharas();
        GetEnemies();
        GetUserPlayers();
    }
    
	/// <summary>
	/// Cached list of registered characters that are non-null, not IsDead and active in the
	/// hierarchy, filled in place into validCharas so the same list object is kept across frames. A
	/// character killed or deactivated mid-frame stays listed until Update clears the cache.
	/// </summary>
	public List<Character> GetValidCharas() {
		if (validCharas.Count == 0) {
	        GetCharas(delegate(Character chara) {
	            if (chara == null) {
	                return false;
	            }
	
	            if (chara.IsDead() == true) {
	                return false;
	            }
	
	            if (chara.gameObject == null) {
	                return false;
	            }
	
	            if (chara.gameObject.activeInHierarchy == false) {
	                return false;
	            }
	
	            return true;
	        }, ref validCharas);
		}
		
		return validCharas;
	}
	/// <summary>
	/// Fresh list of every registered Player component, whatever its team. Human-type enemies from
	/// SetupHumanMonster and preview or equip models from CreatePlayer are Player components in
	/// characters too, so they appear here next to user and AI players. Empty without
	/// InGameManager.
	/// </summary>
	public List<Character> GetPlayers() {
		List<Character> characters = new List<Character>();
		
		if (!Singleton<InGameManager>.IsValid()) {
			return characters;
		}
		
		return GetCharas(delegate(Character chara) {
			if (chara == null) {
				return false;
			}
			
			return (chara is Player) ? true : false;
		});
	}
	
	/// <summary>
	/// Cached list of characters that StageObject.IsMatchedRerationShip counts as friends of the
	/// user's team id. Without an InGameManager the current list is returned untouched, which after
	/// Update is empty.
	/// </summary>
	public List<Character> GetUserPlayers() {
		if (!Singleton<InGameManager>.IsValid()) {
			return userPlayers;
		}
		
		if (userPlayers.Count == 0) {
			userPlayers = GetCharas(delegate(Character chara) {
				if (chara == null) {
					return false;
				}
				
				return StageObject.IsMatchedRerationShip(chara, Relationship.Type.Friend, InGameManager.GetUserTeamId());
			});
		}
		
		return userPlayers;
	}
	
	/// <summary>
	/// Filters GetUserPlayers to those IsAlive; outside co-op it also drops Player components in
	/// slot 4. Returns a new list, so callers may change it.
	/// </summary>
	public List<Character> SearchAliveUserPlayers()
	{
		List<Character> characters = new List<Character>();
		foreach (Character chara in GetUserPlayers()) {
			if (!Singleton<CoopManager>.I.IsCoop) {
				Player player = chara as Player;
				if (player != null && player.PlayerSlotNo == 4) {
					continue;
				}
			}
			
			if (chara.IsAlive() == false) {
				continue;
			}
			
			characters.Add(chara);
		}
		
		return characters;
	}

	/// <summary>
	/// Friends of so when it is a Character, otherwise of myChara; a StageObject that is not a
	/// Character also falls back to myChara. Empty when no InGameManager exists or neither gives a
	/// character. Fresh list each call.
	/// </summary>
	public List<Character> GetFriends(StageObject so = null)
	{
		List<Character> characters = new List<Character>();
		
		Character check = so as Character;
		if (check == null) {
			check = myChara;
		}
		
		if (!Singleton<InGameManager>.IsValid()) {
			return characters;
		}
        
        if (check == null)
        {
            return characters;
        }
		
		return GetCharas(delegate(Character chara)
		{
            if (chara == null)
            {
                return false;
            }
			
            return check.IsMatchedRerationShip(chara, Relationship.Type.Friend);
		});
	}
	
	/// <summary>
	/// Narrows GetFriends() of myChara to characters whose object is active in the hierarchy; dead
	/// ones still count while active.
	/// </summary>
	public List<Character> GetActiveFriends() {
		List<Character> characters = new List<Character>();
		
		foreach (Character chara in GetFriends()) {
            if (chara.gameObject.activeInHierarchy) {
				characters.Add(chara);
			}
		}
		return characters;
	}
	
	/// <summary>
	/// Applies the same slot-4 exclusion outside co-op as SearchAliveUserPlayers, but to myChara's
	/// friends, keeping those IsAlive.
	/// </summary>
	public List<Character> SearchAliveFriends()
	{
		List<Character> characters = new List<Character>();
		foreach (Character chara in GetFriends()) {
			if (!Singleton<CoopManager>.I.IsCoop) {
				Player player = chara as Player;
				if (player != null && player.PlayerSlotNo == 4) {
					continue;
				}
			}
			
            if (chara.IsAlive() == false)
            {
                continue;
            }
            characters.Add(chara);
			
		}
		return characters;
	}

    /// <summary>
    /// Intersects the cached GetValidCharas with myChara's friends, so each result is friendly, not
    /// IsDead and active; empty when myChara is null.
    /// </summary>
    public List<Character> SearchValidFriends()
    {
        List<Character> characters = new List<Character>();
        if (myChara == null)
        {
            return characters;
        }
        foreach (Character chara in GetValidCharas())
        {
            if( chara != null && myChara.IsMatchedRerationShip(chara, Relationship.Type.Friend) ) {
				characters.Add(chara);
			}
        }
        return characters;
    }
	
	/// <summary>
	/// Sets Hp to 0 and calls Death(-1, null) on each cached enemy that has stageEnemyData; other
	/// team-1 characters are left alone. The loop runs over the cached enemies list, so removals
	/// from characters during Death do not disturb it.
	/// </summary>
	public void KillAllEnemies()
	{
		List<Character> enemies = GetEnemies();
		
		foreach (Character enemy in enemies) {
			if (enemy.stageEnemyData == null) {
				continue;
			}
            enemy.Hp = 0;
            enemy.Death(-1, null);
		}
	}

    /// <summary>
    /// Calls Death(-1, null) on every Player among myChara's friends; non-Player friends are
    /// skipped, and no object is destroyed here directly.
    /// </summary>
    public void DestroyFriends()
    {
        List<Character> characters = Singleton<CharacterManager>.I.GetFriends();
        foreach (Character chara in characters)
        {
            Player player = chara as Player;
			if (player != null)
			{
                player.Death(-1, null);
			}
        }
    }

	/// <summary>
	/// Loads Action/&lt;name&gt;.asset either straight through ResourceManager.Load or, when asset
	/// bundles are in use, from the bundle of the "Action" asset model. In the bundle case the "as"
	/// cast returns null for a missing asset or another type; LoadAnimationClipsFromSkillId logs
	/// and skips on null.
	/// </summary>
	public Object LoadAction(string name)
	{
	    string actionPath = "Action";
	    string actionAssetPath = actionPath + "/" + name + ".asset";
        if (!NetworkManager.UseAssetBundle)
        {
            return Singleton<ResourceManager>.I.Load(actionAssetPath);
        }
        else
        {
            AssetModel action = Singleton<ResourceManager>.I.GetAssetModel(actionPath);
            return action.assetBundle.Load(actionAssetPath) as ActionObjectTable;
        }
	}

	/// <summary>
	/// Decides who simulates a co-op boss. The host keeps it ORIGINAL with a BossStateContext and
	/// adds emitters with EmissionInterval 3.0 for position and 10.0 for hate; other clients make
	/// it a MIRROR driven by a NetworkController with a plain StateContext. Either way the state
	/// machine starts in CharacterStateIdle. Called from SetupMonster and again from
	/// TakeOverBosses.
	/// </summary>
	private void SetupBossCoopParameters(Monster monster)
	{
		if (Singleton<CoopManager>.I.IsHostPlayer()) {
			monster.StateContext = new BossStateContext();
			monster.CoopMode = StageObject.CoopModeType.ORIGINAL;
			
			SyncPositionEventEmitter syncPositionEmitter = monster.gameObject.AddComponent<SyncPositionEventEmitter>();
			syncPositionEmitter.EmissionInterval = 3.0f;
			
			SyncHateEventEmitter syncHateEmitter = monster.gameObject.AddComponent<SyncHateEventEmitter>();
			syncHateEmitter.EmissionInterval = 10.0f;
		} else {
			monster.gameObject.AddComponent<NetworkController>();
			monster.StateContext = new StateContext<Monster>();
			monster.CoopMode = StageObject.CoopModeType.MIRROR;
		}
		
		monster.StateContext.SetState(new CharacterStateIdle(monster), true);
	}

	// シングルトンインスタンスがキャラクターのお助けキャラクターか否か
	public bool IsHelper(Character chara)
	{
		// Reads helper from the singleton instance rather than from this object. False when no
		// manager instance exists, when helper is null, or when chara is any other object,
		// including null.
		if (!Singleton<CharacterManager>.IsValid()) {
			return false;
		}
		
		if (Singleton<CharacterManager>.I.helper != null && Singleton<CharacterManager>.I.helper == chara) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Unloads the assets ResourceManager holds for this manager, the owner most Load* coroutines
	/// here pass, then destroys the pooled inactive enemies, before the singleton's own teardown.
	/// </summary>
	protected override void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(this);
		}
		
		DestroyAllReserveMonsters();
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Leaves the player with an Animation component free of its tracked clips: an existing
	/// component loses every clip named in animationNames and that list is emptied; otherwise a new
	/// component is added. Clips on the component that were never listed in animationNames stay.
	/// </summary>
	private void AddAnimationComponent(Player p)
	{
        Animation myAnim = p.gameObject.GetComponent<Animation>();
        if (myAnim != null)
		{
			foreach (string name in p.animationNames)
			{
				myAnim.RemoveClip(name);
			}
			p.animationNames.Clear();
        }
		else
		{
            myAnim = p.gameObject.AddComponent<Animation>();
        }
    }

	// 使用武器のタイプに応じて必要なアニメーションを読み込む
	// Legacy要
	public void AttachPlayerAnimation(Player player, int comboNum)
	{
		// Full clip set for a player: resets the Animation component, then loads common motions,
		// motion-type clips, combo attacks, weapon-specific charge clips, a few extra types, the
		// equipped card and weapon skill clips and finally the emotion clips. Each name comes from
		// Motion.GetAnimationNameBy*, each clip from LoadCharacterAnimation. The reset happens
		// even when EquipWeapon is null; in that case the method logs and returns with no clips
		// loaded.
		AddAnimationComponent(player);
			
		if (player.EquipWeapon == null)
		{
			Debug.LogError("EquipWeapon is null !!! : " + player.name);
			return;
		}
		
        // The WeaponType enum value serves as the weapon id in every clip name lookup below.
        int weaponId = (int)player.EquipWeapon.type;

        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(0, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(1, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(2, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(3, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(9, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(10, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(5, 0, weaponId, player.jobStyleScene)));
        
        // Combo clips are types 100 upward: comboNum 3 loads 100, 101 and 102, and 0 loads none.
        for (int i = 0; i < comboNum; ++i)
        {
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(100 + i, 0, weaponId, player.jobStyleScene)));
		}
        
		switch (player.EquipWeapon.type)
		{
		// Bow charge clips use chargeTime entry 4. With n charge steps it loads 180 and 181, then
		// 190 to 190+n-1, and one more at 190+n when chargeBestTime entry 4 is positive; n = 2
		// with a best time gives 180, 181, 190, 191, 192. Nothing is loaded when chargeTime has
		// too few entries.
		case WeaponType.Bow:
            {
				int id = 0;
				int chargeParamId = 4;
				if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > chargeParamId) {
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(180, 0, weaponId, player.jobStyleScene)));
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(181, 0, weaponId, player.jobStyleScene)));
					
					id = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count;
					
					for (int j = 0; j < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count; j++) {
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + j, 0, weaponId, player.jobStyleScene)));
					}
					
					if (Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > chargeParamId && 0f < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[chargeParamId].ct) {
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + id, 0, weaponId, player.jobStyleScene)));
						++id;
					}
				}
            }
			break;
		// DoubleSword gets a single extra clip, type 190; weapon types not listed in this switch
		// get none.
		case WeaponType.DoubleSword:
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190, 0, weaponId, player.jobStyleScene)));
			break;
		// Sword follows the bow pattern with entry 0 and then always loads one clip past the last:
		// n = 3 with a best time gives 190 to 193 and then 194. With no chargeTime entries id
		// stays 0 and only 190 is loaded.
		case WeaponType.Sword:
            {
				int id = 0;
				int chargeParamId = 0;
				
				if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > chargeParamId) {
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(180, 0, weaponId, player.jobStyleScene)));
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(181, 0, weaponId, player.jobStyleScene)));
					
					id = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count;
					
					for (int j = 0; j < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count; j++) {
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + j, 0, weaponId, player.jobStyleScene)));
					}
					
					if (Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > chargeParamId && 0f < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[chargeParamId].ct) {
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + id, 0, weaponId, player.jobStyleScene)));
						++id;
					}
				}
				
				player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + id, 0, weaponId, player.jobStyleScene)));
            }
			break;
		}
		
		// The type-1 clip name with _s and _l suffixes, then types 200, 201 and 220.
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, 0, weaponId, player.jobStyleScene) + "_s"));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, 0, weaponId, player.jobStyleScene) + "_l"));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(200, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(201, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(220, 0, weaponId, player.jobStyleScene)));
		
        // スキル
        if (player.unit != null)
        {
            // Card action skills asId1, asId2 and asExtId1 load only when the id is 0 or more; a
            // negative id means no skill.
            if (player.unit.Card != null)
            {
                if (player.unit.Card.asId1 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Card.asId1);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Card.asId2 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Card.asId2);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Card.asExtId1 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Card.asExtId1);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
            }
            
            // Weapon skills load only when their wsType is 1 and their id is 0 or more; this
            // method checks all four slots.
            if (player.unit.Weapon != null)
            {
                if (player.unit.Weapon.wsType1 == 1 && player.unit.Weapon.wsId1 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Weapon.wsId1);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Weapon.wsType2 == 1 && player.unit.Weapon.wsId2 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Weapon.wsId2);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Weapon.wsType3 == 1 && player.unit.Weapon.wsId3 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Weapon.wsId3);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Weapon.wsType4 == 1 && player.unit.Weapon.wsId4 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Weapon.wsId4);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
            }
        }

		// Emotion clips need player.unit and its Card; without them AttachPlayerEmotionAnime adds
		// nothing.
		AttachPlayerEmotionAnime(player);
	}

	// Legacy要
	public void AttachPlayerAnimationInGame(Player player, int comboNum)
	{
		// In-game clip set. It differs from AttachPlayerAnimation by loading the common-13 clip
		// with _s, _l and _e suffixes, leaving out the type-2 clip with motion 0 and type 200,
		// checking only weapon skill slots 1 and 2, and adding no emotion clips; PopUserPlayer and
		// PopAIPlayer add those separately in co-op. Used for user, AI and human-type enemy
		// players.
		AddAnimationComponent(player);
			
		if (player.EquipWeapon == null)
		{
			Debug.LogError("EquipWeapon is null !!! : " + player.name);
			return;
		}

        int weaponId = (int)player.EquipWeapon.type;
		
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(0, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(1, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(2, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(3, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(9, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(10, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(5, 0, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(13, 0, weaponId, player.jobStyleScene) + "_s"));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(13, 0, weaponId, player.jobStyleScene) + "_l"));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(13, 0, weaponId, player.jobStyleScene) + "_e"));
		
        for (int i = 0; i < comboNum; ++i)
        {
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(100 + i, 0, weaponId, player.jobStyleScene)));
		}
		
		if (player.EquipWeapon != null) {
			switch (player.EquipWeapon.type)
			{
			case WeaponType.Bow:
                {
					int id = 0;
					int chargeParamId = 4;
					if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > chargeParamId) {
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(180, 0, weaponId, player.jobStyleScene)));
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(181, 0, weaponId, player.jobStyleScene)));
						
						id = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count;
						
						for (int j = 0; j < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count; j++) {
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + j, 0, weaponId, player.jobStyleScene)));
						}
						
						if (Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > chargeParamId && 0f < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[chargeParamId].ct) {
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + id, 0, weaponId, player.jobStyleScene)));
							++id;
						}
					}
                }
				break;
			case WeaponType.DoubleSword:
				player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190, 0, weaponId, player.jobStyleScene)));
				break;
			case WeaponType.Sword:
                {
					int id = 0;
					int chargeParamId = 0;
					
					if (Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > chargeParamId) {
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(180, 0, weaponId, player.jobStyleScene)));
						player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(181, 0, weaponId, player.jobStyleScene)));
						
						id = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count;
						
						for (int j = 0; j < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[chargeParamId].ct.Count; j++) {
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + j, 0, weaponId, player.jobStyleScene)));
						}
						
						if (Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > chargeParamId && 0f < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[chargeParamId].ct) {
							player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + id, 0, weaponId, player.jobStyleScene)));
							++id;
						}
					}
					
					player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(190 + id, 0, weaponId, player.jobStyleScene)));
                }
				break;
			}
			
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, 0, weaponId, player.jobStyleScene) + "_s"));
			player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, 0, weaponId, player.jobStyleScene) + "_l"));
            player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(201, 0, weaponId, player.jobStyleScene)));
            player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(220, 0, weaponId, player.jobStyleScene)));
		}

        // スキル
        if (player.unit != null)
        {
            if (player.unit.Card != null)
            {
                if (player.unit.Card.asId1 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Card.asId1);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Card.asId2 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Card.asId2);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Card.asExtId1 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Card.asExtId1);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
            }
            
            if (player.unit.Weapon != null)
            {
                if (player.unit.Weapon.wsType1 == 1 && player.unit.Weapon.wsId1 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Weapon.wsId1);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
                if (player.unit.Weapon.wsType2 == 1 && player.unit.Weapon.wsId2 >= 0)
                {
                    List<AnimationClip> clips = LoadAnimationClipsFromSkillId(player, player.unit.Weapon.wsId2);
                    foreach (AnimationClip clip in clips) {
                        player.AddAnimationClip(clip);
                    }
                }
            }
        }
	}
	
	//エリア用：パーティメンバー配置用
	public void AttachPlayerAnimationArea(Player player)
	{
		// Area screen: only the three motion-type clips 0, 1 and 2. EquipWeapon must be set, as
		// for every screen variant below except AttachPlayerAnimationTown.
		AddAnimationComponent(player);

        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, weaponId, player.jobStyleScene)));
	}

	//はたごや用：パーティメンバー配置用
	public void AttachPlayerAnimationInn(Player player)
	{
		// Inn adds type 10 and the common 0, 1 and 2 clips with the player's motionType to the
		// three motion-type clips.
		AddAnimationComponent(player);
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(10, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(0, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(1, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(2, player.motionType, weaponId, player.jobStyleScene)));
	}

	public void AttachPlayerAnimationTeamEdit(Player player)
	{
		// Team edit loads the same three motion-type clips as the area variant.
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(1, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(2, player.motionType, weaponId, player.jobStyleScene)));
	}

	// ソウルボード用
	public void AttachPlayerAnimationSoulBoard(Player player)
	{
		// The soul board, gacha, gacha result, equip weapon and join variants each load just the
		// type-0 clip with the player's motionType.
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
	}

	// ガチャプレビュー用
	public void AttachPlayerAnimationGachaPreview(Player player)
	{
		// Gacha preview adds common clips 9 and 10 to the type-0 clip.
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(9, 0, weaponId, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(10, 0, weaponId, player.jobStyleScene)));
	}

	// ガチャ用
	public void AttachPlayerAnimationGacha(Player player)
	{
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
	}
	
	// ガチャ結果用
	public void AttachPlayerAnimationGachaResult(Player player)
	{
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
	}
	
	// ポータルロビー用
	public void AttachPlayerAnimationPortalLobby(Player player)
	{
		// Portal lobby adds the emotion clips, when unit and Card are set, to the type-0 clip.
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
		
		AttachPlayerEmotionAnime(player);
	}
	
	// 武器装備用
	public void AttachPlayerAnimationEquipWeapon(Player player)
	{
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
	}
	
	// ソウルボード用
	public void AttachPlayerAnimationForSoulBoard(Player player)
	{
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
	}
	
	// 仲間になった時に最初に表示する時用
	public void AttachPlayerAnimationForJoin(Player player)
	{
		AddAnimationComponent(player);
		
        int weaponId = (int)player.EquipWeapon.type;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByType(0, player.motionType, weaponId, player.jobStyleScene)));
	}

	public void AttachPlayerAnimationTown(Player player)
	{
		// Emotion clips come first, then common clips 4, 5 and 6 with the player's motionType. The
		// weapon id is taken from unit.Card.WeaponType rather than EquipWeapon, so unit and Card
		// must be set.
		AddAnimationComponent(player);
		
		// 各街でのキャラクター表示に表情アニメを
		AttachPlayerEmotionAnime(player);
        int weaponId = (int)player.unit.Card.WeaponType;
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(4, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(5, player.motionType, weaponId, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(6, player.motionType, weaponId, player.jobStyleScene)));
	}
	
	// 表情アニメLegacyの部分はプレハブ化後に整理
	public void AttachPlayerEmotionAnime(Player player)
	{
		// Returns quietly without unit or Card. It uses the card's motionType and weapon type, not
		// player.motionType or EquipWeapon, and loads common clips 30 to 35.
		if (player.unit == null)
		{
			return;
		}
		if (player.unit.Card == null)
		{
			return;
		}

        int motionType = (int)player.unit.Card.motionType;
		int weaponId = (int)player.unit.Card.WeaponType;

		// 挨拶
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(30, motionType, weaponId, player.jobStyleScene)));
		// 喜び
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(31, motionType, weaponId, player.jobStyleScene)));
		// 悲しみ
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(32, motionType, weaponId, player.jobStyleScene)));
		// 何かに気付いた
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(33, motionType, weaponId, player.jobStyleScene)));
		// 照れた
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(34, motionType, weaponId, player.jobStyleScene)));
		// いぶかしんでいる
		player.AddAnimationClip(LoadCharacterAnimation(Motion.GetAnimationNameByCommon(35, motionType, weaponId, player.jobStyleScene)));
	}
	
	/// <summary>
	/// Collects every clip a skill plays: skill, then its attackIds, then each AttackTable entry,
	/// then that attack's ActionObjectTable from LoadAction, then each ActionObject's animeName. A
	/// missing skill table or skill id returns an empty list, so callers can add the result without
	/// checks; a missing action table or clip is logged and skipped.
	/// </summary>
	public List<AnimationClip> LoadAnimationClipsFromSkillId(Character chara, int skillId) {
		List<AnimationClip> clips = new List<AnimationClip>();
		
		if (ActionSkillTable.Datas == null) {
			Debug.LogWarning("Invalid ActionSkillTable! Failed ActionSkil AnimatonClips!");
			return clips;
		}
		
		if (!ActionSkillTable.Datas.ContainsKey(skillId)) {
			Debug.LogWarning("Not Found ActionSKill Data! : " + skillId + " Failed ActionSkil AnimatonClips!");
			return clips;
		}
		
		ActionSkillTable.Data data = ActionSkillTable.Datas[skillId];
		// Attack ids absent from AttackTable and action objects with empty anime names are skipped
		// without a log.
		foreach (int attackId in data.attackIds) {
			if (!AttackTable.Datas.ContainsKey(attackId)) {
				continue;
			}
			
			AttackTable.Data attackData = AttackTable.Datas[attackId];
			
			// AOT
			ActionObjectTable aot = (ActionObjectTable)Singleton<CharacterManager>.I.LoadAction(attackData.actionId);
			if (aot == null) {
				Debug.LogError("Not Found AOT! : " + attackData.actionId);
				continue;
			}
			
			foreach (ActionObject ao in aot.actionObjects) {
                if (string.IsNullOrEmpty(ao.animeName)) {
					continue;
				}
				
				AnimationClip clip = Singleton<CharacterManager>.I.LoadCharacterAnimation(ao.animeName);
				if (clip == null) {
					Debug.LogError("Load Failed! : " + ao.animeName);
					continue;
				}
				
				clips.Add(clip);
				
				// Touch
				if (data.Touchable) {
					// Touch skills add TouchActionLength variants after each base clip, named
					// <anime>_tap_0 upward; length 2 adds _tap_0 and _tap_1.
					for (int i = 0; i < data.TouchActionLength; ++i) {
						string animationName = ao.animeName + "_tap_" + i;
						AnimationClip touchClip = Singleton<CharacterManager>.I.LoadCharacterAnimation(animationName);
						if (touchClip == null) {
							Debug.LogError("Load Failed! : " + animationName);
							continue;
						}
						clips.Add(touchClip);
					}
				}
			}
		}
		
		return clips;
	}
	
	// キャラクターのAnimationClipを取得
	// Legacy要
	public AnimationClip LoadCharacterAnimation(string name)
	{
		// Synchronous load from Character/Animations/Player/<name>.anim, so a name "foo" becomes
		// Character/Animations/Player/foo.anim. The result is null when ResourceManager returns
		// nothing or an object that is not an AnimationClip.
		string animPath = "Character/Animations/Player";
		string path = animPath + "/" + name;
	
		AnimationClip clip = null;
	
		path += ".anim";
		clip = Singleton<ResourceManager>.I.Load(path) as AnimationClip;
	
		return clip;
	}
	
	// 宿キャラアセット非同期読み込み
	public IEnumerator LoadAsyncHandUnits()
	{
        // Inn asset set for the current deck's hand units; this coroutine ends when
        // ResourceManager.LoadAsync ends.
        yield return StartCoroutine(LoadUnitsForInn(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
    }
	
	// ゲーム中キャラアセット非同期読み込み
	public IEnumerator LoadAsyncHandUnitsForInGame()
	{
        // In-game asset set for the current deck's hand units.
        yield return StartCoroutine(LoadUnitsForInGame(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
	}
	
	// エリアで表示するリーダーキャラアセット読み込み
	public IEnumerator LoadLeaderUnitArea() {
        // Area asset set for the current deck's leader unit only.
        yield return StartCoroutine(LoadUnitForArea(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
	}
	
	// エリアで表示するキャラアセット読み込み
	public IEnumerator LoadUnitForArea(UnitModel.Param unit) {
		// Area assets for one unit: the Area-style model, the weapon model, the second weapon
		// model (the true flag) for DoubleSword, and the card's area motions, all owned by this
		// manager.
		List<string> paths = new List<string>();
		
		// Model
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Area));
		
		// Weapon
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		
		if (unit.Card.WeaponType == WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		
		// Motion
		List<string> mpa = unit.Card.GetMotionPathArea();
		paths.AddRange(mpa);
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
    /// 宿キャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitsInn()
    {
        // Loads the leader unit's area asset set, the same request as LoadLeaderUnitArea.
        yield return StartCoroutine(LoadUnitForArea(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
    }
	
	/// <summary>
    /// 宿キャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitsForInn(List<UnitModel.Param> units)
    {
        // Inn assets per unit: icon and mask, Inn-style model, weapon models, join and attack
        // voices, and inn motions. Weapon and motion paths are added only once, since several
        // units can share them; icon, model and voice paths are added per unit.
        List<string> paths = new List<string>();

        foreach (UnitModel.Param unit in units)
        {
            // Icon & Mask
            paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
            paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));

            // Model
            paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Inn));

            // Weapon
            string wp1 = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
            if (!paths.Contains(wp1)) {
				paths.Add(wp1);
			}
            if (unit.Card.WeaponType == WeaponType.DoubleSword)
            {
                string wp2 = WeaponModel.GetModelPath(unit.Weapon.weaponId, true);
				if (!paths.Contains(wp2)) {
                	paths.Add(wp2);
				}
            }

            // Voice
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Join));

            // Motion
            List<string> motions = unit.Card.GetMotionPathInn();
            foreach (string m in motions)
            {
                if (paths.Contains(m))
                {
                    continue;
                }

                paths.Add(m);
            }

            // Voice
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack1));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack2));
        }
        
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
    /// キャラ装備画面でキャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitForEquip(UnitModel.Param unit)
    {
		// Equip screen: Equip-style model, weapon models and equip motions for one unit.
		List<string> paths = new List<string>();
		
		// Model
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Equip));
		
		// Weapon
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		
		if (unit.Card.WeaponType == WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		
		// Motion
		paths.AddRange(unit.Card.GetMotionPathEquip());
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
    /// パーティ編成キャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitsTeamEdit(List<UnitModel.Param> units, Object owner = null)
    {
        // Team edit assets per unit, with the same once-only weapon and motion paths as the inn
        // loader. owner defaults to this manager; another owner registers the assets under that
        // object instead.
        List<string> paths = new List<string>();

        foreach (UnitModel.Param unit in units)
        {
            // Icon & Mask
            paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
            paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));

            // Model
            paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.TeamEdit));

            // Weapon
            string wp1 = WeaponModel.GetModelPath(unit.Weapon.weaponId, false);
            if (!paths.Contains(wp1)) {
				paths.Add(wp1);
			}
            if (unit.Card.WeaponType == WeaponType.DoubleSword)
            {
                string wp2 = WeaponModel.GetModelPath(unit.Weapon.weaponId, true);
				if (!paths.Contains(wp2)) {
                	paths.Add(wp2);
				}
            }

            // Motion
            List<string> pt = unit.Card.GetMotionPathsTeamEdit();
            foreach (string p in pt)
            {
                if (paths.Contains(p))
                {
                    continue;
                }

                paths.Add(p);
            }
        }

        if (owner == null)
        {
            owner = this;
        }
        
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, owner));
	}
	
	/// <summary>
    /// ソウルボード画面でキャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitForSoulBoard(UnitModel.Param unit)
    {
		// Soul board: SoulBoard-style model, weapon models and soul board motions for one unit.
		List<string> paths = new List<string>();
		
		// Model
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.SoulBoard));
		
		// Weapon
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		
		if (unit.Card.WeaponType == WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		
		// Motion
		paths.AddRange(unit.Card.GetMotionPathsSoulBoard());
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
    /// ガチャ画面でキャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitsCharaGacha(List<UnitModel.Param> units, bool isMulti)
    {
        // Per unit: bust image, Gacha-style model, weapon models, join voice and gacha motions
        // chosen by isMulti; motion paths are added once.
        List<string> paths = new List<string>();

        foreach (UnitModel.Param unit in units)
        {
            // Icon & Mask
            paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));

            // Model
            paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Gacha));

            // Weapon
            paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
			
			if (unit.Card.WeaponType == WeaponType.DoubleSword) {
            	paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
			}
            // Voice
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Join));

            // Motion
            List<string> motions = unit.Card.GetMotionPathsCharaGacha(isMulti);
            foreach (string m in motions)
            {
                if (paths.Contains(m))
                {
                    continue;
                }

                paths.Add(m);
            }
        }

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
    /// ガチャ結果画面でキャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitsForGachaResult(List<UnitModel.Param> units)
    {
        // Uses each card's default weapon for its weapon type instead of the unit's own weapon;
        // weapon and motion paths are added once, and no images or voices are loaded.
        List<string> paths = new List<string>();

        foreach (UnitModel.Param unit in units)
        {
            // Model
            paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Gacha));

            // Weapon
			string wp = WeaponModel.GetModelPath(WeaponModel.GetDefaultWeapon(unit.Card.WeaponType).weaponId, false);
            if (!paths.Contains(wp)) {
				paths.Add(wp);
			}
			
            if (unit.Card.WeaponType == WeaponType.DoubleSword)
            {
                wp = WeaponModel.GetModelPath(WeaponModel.GetDefaultWeapon(unit.Card.WeaponType).weaponId, true);
				if (!paths.Contains(wp)) {
                	paths.Add(wp);
				}
            }

            // Motion
            List<string> motions = unit.Card.GetMotionPathsGachaResult();
            foreach (string m in motions)
            {
                if (paths.Contains(m))
                {
                    continue;
                }

                paths.Add(m);
            }
        }

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

    /// <summary>
    /// ゲーム中キャラアセット非同期読み込み
    /// </summary>
    /// <returns>resourceManager</returns>
    public IEnumerator LoadUnitsForInGame(List<UnitModel.Param> units)
    {
        // Full in-game set per unit: icon, mask and bust images, InGame model, weapon models, card
        // and weapon motions and twelve voice types. Paths are not checked for repeats here, so
        // units sharing an asset put its path in the request more than once.
        List<string> paths = new List<string>();

        foreach (UnitModel.Param unit in units)
        {
            // Icon & Mask
            paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
            paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));
            paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));

            // Model
            paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.InGame));

            // Weapon
            paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
            if (unit.Card.WeaponType == WeaponType.DoubleSword)
            {
                paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
            }

            // Motion
            paths.AddRange(unit.Card.GetMotionPathInGame());
            paths.AddRange(unit.Weapon.GetMotionPathInGame());
            
            // Voice
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack1));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Attack2));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Appear));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Damage1));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Damage2));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Damage3));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Die));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Rest));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Return));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Skill));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Start));
            paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Win));
        }

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
    }

    // ゲーム中の味方キャラアセット非同期読み込み
	public IEnumerator LoadAsyncFriendUnit()
	{
		// Ends at once when there is no helper; otherwise requests the helper's card and weapon
		// assets much as LoadUnitsForInGame does, without the bust image, taking the DoubleSword
		// check from the helper's weapon.
		if (Singleton<GlobalDataManager>.I.m_Helper == null)
		{
			yield break;
		}

		CardModel.Param card = Singleton<GlobalDataManager>.I.m_Helper.Card;

        List<string> paths = new List<string>();

        // Icon & Mask
        paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
        paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

        // Model
        paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));

        // Weapon
        paths.Add(WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, false));
        if (Singleton<GlobalDataManager>.I.m_Helper.Weapon.WeaponType == WeaponType.DoubleSword)
        {
            paths.Add(WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, true));
        }

        // Motion
        paths.AddRange(card.GetMotionPathInGame());
		
		WeaponModel.Param weapon = Singleton<GlobalDataManager>.I.m_Helper.Weapon;
        paths.AddRange(weapon.GetMotionPathInGame());
        
        // Voice
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	// ゲーム中のイベントキャラアセット非同期読み込み
	public IEnumerator LoadAsyncEventUnit()
	{
		// Concatenates GetEventUnitPaths for each event NPC of the current quest into a single
		// request.
		List<string> paths = new List<string>();
		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_CurrentQuest.eventNpc.Count; ++i) {
			paths.AddRange(GetEventUnitPaths(Singleton<GlobalDataManager>.I.m_CurrentQuest.eventNpc[i]));
		}
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	private List<string> GetEventUnitPaths(HelperInfo helper)
	{
        // In-game paths for one event NPC from its card and weapon: icon, mask, InGame model,
        // weapon models, motions and the twelve in-game voices. A null helper yields an empty
        // list.
        List<string> paths = new List<string>();

		if (helper == null) {
			return paths;
		}
		
		CardModel.Param card = helper.card;
		WeaponModel.Param weapon = helper.weapon;
		
        // Icon & Mask
       	paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
        paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

        // Model
        paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));

        // Weapon
        paths.Add(WeaponModel.GetModelPath(weapon.weaponId, false));
        if (weapon.WeaponType == WeaponType.DoubleSword)
        {
            paths.Add(WeaponModel.GetModelPath(weapon.weaponId, true));
        }

        // Motion
        paths.AddRange(weapon.GetMotionPathInGame());
        paths.AddRange(card.GetMotionPathInGame());
        paths.AddRange(weapon.GetMotionPathInGame());
        
        // Voice
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
		
        return paths;
	}
	
	// ポータルロビーで表示するキャラアセット読み込み
	public IEnumerator LoadUnitForPortalLobby(UnitModel.Param unit) {
		// Portal-style model, weapon models, the five greeting voices plus the happy voice, and
		// lobby motions for one unit.
		List<string> paths = new List<string>();
		
		// Model
		paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.Portal));
		
		// Weapon
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
		
		if (unit.Card.WeaponType == WeaponType.DoubleSword) {
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
		}
		
		// Voice
        paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet1));
        paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet2));
        paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet3));
        paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet4));
        paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet5));
        paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Happy));
		
		// Motion
		paths.AddRange(unit.Card.GetMotionPathsPortalLobby());
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

    // パーティアセットの非同期読み込み
	public IEnumerator LoadAsyncPortalUnit() {
		// One InGame-style set for each connected co-op client's unit, skipping null client slots,
		// with emotion motions and greet, happy and sad voices added to the twelve in-game voices.
		List<string> paths = new List<string>();
		foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList) {
			if( info == null ) {
				continue;
			}
			CardModel.Param card = info.UnitParam.Card;
			
			// Icon & Mask
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

			// Model
			paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
			
			// Weapon
			paths.Add(WeaponModel.GetModelPath(info.UnitParam.Weapon.weaponId, false));
	        if (info.UnitParam.Weapon.WeaponType == WeaponType.DoubleSword)
	        {
	            paths.Add(WeaponModel.GetModelPath(info.UnitParam.Weapon.weaponId, true));
	        }
			
	        // Motion
	        paths.AddRange(card.GetMotionPathInGame());
			
			WeaponModel.Param weapon = info.UnitParam.Weapon;
	        paths.AddRange(weapon.GetMotionPathInGame());
	        paths.AddRange(card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame));
	        
	        // Voice
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
		}
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

    // 2Pパーティアセットの非同期読み込み
	public IEnumerator LoadAsyncCoop2pUnit() {
		// Like LoadAsyncPortalUnit but walks every unit in each client's UnitParams instead of a
		// single UnitParam; the DoubleSword check reads the card's weapon type.
		List<string> paths = new List<string>();
		foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList) {
			if( info == null ) {
				continue;
			}
            
            foreach (UnitModel.Param unit in info.UnitParams)
            {
                CardModel.Param card = unit.Card;
                
                // Icon & Mask
                paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
                paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
    
                // Model
                paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.InGame));
                
                // Weapon
                paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
                if (unit.Card.WeaponType == WeaponType.DoubleSword)
                {
                    paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
                }
    
                // Motion
                paths.AddRange(card.GetMotionPathInGame());
                
                WeaponModel.Param weapon = unit.Weapon;
                paths.AddRange(weapon.GetMotionPathInGame());
                paths.AddRange(card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame));
                
                // Voice
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
                paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
            }
		}
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
    /// <summary>
    /// 加入画面で使うキャラアセットの読み込み
    /// </summary>
    public IEnumerator LoadJoinCardModels(List<CardModel.Param> cards, System.Action onComplete)
    {
		// Per card: icon, mask, Portal-style model, the default weapon for the card's weapon type,
		// and join motions. onComplete runs from LoadAsync's callback, and only when it is not
		// null.
		List<string> paths = new List<string>();
		
		foreach (CardModel.Param card in cards) {
			// Icon & Mask
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
	        paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
	
	        // Model
	        paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Portal));
	
	        // Weapon
	        WeaponModel.Param weapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
	        paths.Add(WeaponModel.GetModelPath(weapon.weaponId, false));
	        if (weapon.WeaponType == WeaponType.DoubleSword) {
	            paths.Add(WeaponModel.GetModelPath(weapon.weaponId, true));
	        }
	
	        // Motion
	        paths.AddRange(card.GetMotionPathsJoin());
		}
        
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel r) {
			if (onComplete != null) {
				onComplete();
			}
		}));
    }
	
	public IEnumerator LoadEvolCardModels(List<CardModel.Param> cards, System.Action onComplete)
	{
		// Evolution set per card: Evolu-style model, default weapon and every voice path
		// SoundManager lists for the card; no motions.
		List<string> paths = new List<string>();
		
		foreach (CardModel.Param card in cards) {
			// Icon & Mask
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
	        paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
	
	        // Model
	        paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Evolu));
	
	        // Weapon
	        WeaponModel.Param weapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
	        paths.Add(WeaponModel.GetModelPath(weapon.weaponId, false));
	        if (weapon.WeaponType == WeaponType.DoubleSword) {
	            paths.Add(WeaponModel.GetModelPath(weapon.weaponId, true));
	        }
	
	        // Voice
			paths.AddRange(SoundManager.GetAssetVoicePaths(card.cardId));
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel r) {
			if (onComplete != null) {
				onComplete();
			}
		}));
	}
	
    /// <summary>
    /// 街画面で使うキャラアセットの読み込み
    /// </summary>
    public IEnumerator LoadTownCardModels(List<CardModel.Param> cards, System.Action onComplete)
    {
		// Town set per card: icon, mask, Town-style model, town motions and town emotion motions
		// added once each, and the greet and happy voices.
		List<string> paths = new List<string>();
		
		foreach (CardModel.Param card in cards) {
			// Icon & Mask
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
	        paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
	
	        // Model
	        paths.Add(CardModel.Param.GetModelPath(card.modelId, CardModel.Param.JobStyleScene.Town));
	
	        // Motion
			List<string> motions = card.GetMotionPathsForTown();
			foreach (string m in motions) {
				if (paths.Contains(m)) {
					continue;
				}
				
				paths.Add(m);
			}
			
			// 表情モーション
	        motions = card.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.Town);
			foreach (string m in motions) {
				if (paths.Contains(m)) {
					continue;
				}
				
				paths.Add(m);
			}
	
			// 挨拶ボイス
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
	        paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
		}
        
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel r) {
			if (onComplete != null) {
				onComplete();
			}
		}));
    }
	
	/// <summary>
    /// 進化演出で使うモーションのみ読み込み（ガチャと共有しているのでロードを分ける必要）
    /// </summary>
    public IEnumerator LoadEvolutionMotion(CardModel.Param player, CardModel.Param evolution_card)
    {
        // Motions only: the player card's evolution-player motions followed by the evolution
        // card's evolution motions, in one request.
        List<string> paths = new List<string>();
        paths.AddRange(player.GetMotionPathsForEvolutionPlayer());
        paths.AddRange(evolution_card.GetMotionPathsForEvolution());
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
    }
	
	// 二回目の進化演出用 ソウルボードのキャラのアセットを読み込む
	public IEnumerator LoadSecondEvolvMotion(CardModel.Param evolCard)
	{
		// Motions only, from the card's second-evolution motion list.
		List<string> paths = new List<string>();
		paths.AddRange(evolCard.GetMotionPathsForSecondEvolution());
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	// ガチャプレビュー : 出現キャラの同期読み込み（メインスレッドで実行）
	public void RequestLoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine on this manager and returns at once; completion is reported only
		// through onComplete.
		StartCoroutine(LoadGachaAllChara(gacha, onComplete));
	}
	
	// ガチャプレビュー : 出現キャラの非同期読み込み
    public IEnumerator LoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// For every card ad in every gacha master the bust image path is the repeat check: the
		// first time a card id appears, its model, default weapon and preview motions are added,
		// while its Appear voice is added on every occurrence.
		List<string> paths = new List<string>();
        foreach (GachaMaster gm in gacha.gachaMasterList) {
			foreach (GachaMaster.CardAd c in gm.cardAds) {
				// Icon & Mask
				string p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				if (!paths.Contains(p)) {
					paths.Add(p);
					
		            // Model
		            paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
					
		            // Weapon
		            WeaponModel.Param weapon = WeaponModel.GetDefaultWeapon(c.WeaponType());
		            paths.Add(WeaponModel.GetModelPath(weapon.weaponId, false));
		            if (weapon.WeaponType == WeaponType.DoubleSword) {
		                paths.Add(WeaponModel.GetModelPath(weapon.weaponId, true));
		            }
					
		            // Motion
		            CardModel.Param cmp = new CardModel.Param();
					cmp.cardId = c.cId;
					// Motion paths come from a temporary CardModel.Param whose motionType is the
					// card id's ten-millions digit: 31234567 / 10000000 % 10 = 3.
					cmp.motionType = (cmp.cardId / 10000000 % 10);
		            paths.AddRange(cmp.GetMotionPathsGachaPreview());
				}
				
		        // Voice
		        paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));
			}
		}
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, onComplete));
	}
	
	// ガチャプレビュー : 最初のキャラのみの同期読み込み（メインスレッドで実行）
	public void RequestLoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine and returns at once; completion comes through onComplete.
		StartCoroutine(LoadGachaFirstChara(gacha, onComplete));
	}
	
	// ガチャプレビュー : 最初のキャラの非同期読み込み
    public IEnumerator LoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// Takes only the first card ad of each master that has any: bust image and model once per
		// card, Appear voice every time; no weapons or motions.
		List<string> paths = new List<string>();
		
        foreach (GachaMaster gm in gacha.gachaMasterList) {
			if (0 < gm.cardAds.Count) {
				GachaMaster.CardAd c = gm.cardAds[0];
				
				// Icon & Mask
				string p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				if (!paths.Contains(p)) {
					paths.Add(p);
					
		            // Model
		            paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
				}
				
		        // Voice
		        paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));
			}
		}
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, onComplete));
	}
	
	// ガチャプレビュー : キャラ表示用の同期読み込み（メインスレッドで実行）
	public void RequestLoadGachaChara(int cardId, System.Action<AssetsModel> onComplete)
	{
		// Starts the coroutine and returns at once; completion comes through onComplete.
		StartCoroutine(LoadGachaChara(cardId, onComplete));
	}

	// ガチャプレビュー : キャラ表示用の非同期読み込み
    public IEnumerator LoadGachaChara(int cardId, System.Action<AssetsModel> onComplete)
	{
		// Bust image, Gacha-style model and Appear voice for one card id.
		List<string> paths = new List<string>();
		
		// Image & Mask
		paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, cardId));
		
        // Model
        paths.Add(CardModel.Param.GetModelPath(cardId, CardModel.Param.JobStyleScene.Gacha));
		
        // Voice
        paths.Add(SoundManager.GetAssetVoicePath(cardId, SoundManager.VoiceType.Appear));
		
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, onComplete));
	}

    // 大工アセット読み込み
    public IEnumerator LoadCarpenter()
    {
        // Loads monster 80's motions first and waits for them, then its prefab; both requests are
        // owned by this manager, and PopTownCarpenter builds from the same id.
        List<string> paths = new List<string>();

        int monsterId = 80;

        // Prefab
        paths.Add(AssetModel.Monster.GetAssetPath(monsterId));
        yield return StartCoroutine(LoadAsyncMonsterAnimations(monsterId));

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
    }

    // モンスターアニメーション非同期読み込み
    public IEnumerator LoadMotionsEnemyHuman(int monsterId)
    {
        // Preloads the in-game motions a human-type enemy needs by building a temporary card much
        // as SetupHumanMonster does: card id set to the monster's modelId, comboNum 1, motionType
        // from the ten-millions digit, and up to two skills from the monster table. monsterId must
        // be a key of MonsterTable.Datas. Model 20600000 also gets the event sitting motion.
        List<string> paths = new List<string>();

        MonsterTable.Data monsterData = MonsterTable.Datas[monsterId];
        int modelId = monsterData.modelId;

        CardModel.Param card = new CardModel.Param();

        card.cardId = modelId;
        card.comboNum = 1;
        // The ten-millions digit of the id: 31234567 gives 3.
        card.motionType = card.cardId / 10000000 % 10;
        if (monsterData.skills.Count > 0)
        {
            card.asId1 = monsterData.skills[0];
        }
        if (monsterData.skills.Count > 1)
        {
            card.asId2 = monsterData.skills[1];
        }

        paths.AddRange(card.GetMotionPathInGame());

        // イベント固有用
        if (modelId == 20600000)
        {
            paths.Add(card.GetMotionPathEventSitting());
        }

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
    }

	// モンスターアニメーション非同期読み込み
	// Legacy要
	public IEnumerator LoadAsyncMonsterAnimations(int monsterId) {
		// Async counterpart of SetupMonsterMotion that queues each "anm_" motion path once. It
		// indexes monsterMotions directly, so the monster id must be present there.
		List<string> paths = new List<string>();
		foreach (string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterId]) {
			string path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + name);
			
			// 既に含まれていればスキップ
			if (paths.Contains(path)) {
				continue;
			}
			paths.Add(path);
		}
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	public Object LoadPlayerPrefab(int modelId, CardModel.Param.JobStyleScene scene)
	{
        // Synchronous load of the model for modelId in the given scene style; the result can be
        // null, which CreatePlayer and PopTownCharacter test.
        string path = CardModel.Param.GetModelPath(modelId, scene);
		Object loaded = Singleton<ResourceManager>.I.Load(path);
		return loaded;
	}

	/// <summary>
	/// Spawns a user player under FriendRoot: CreatePlayer, then parameters from the unit, the
	/// InGameManager's user team (0 without one), an HP bar, an extra component of type T, in-game
	/// clips and, in co-op, emotion clips; it ends by starting the idle motion and setting motion
	/// speed from AttackSpeedRate. A null unit gives null. Init must have created FriendRoot.
	/// </summary>
	public Character PopUserPlayer<T>(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation) where T : Component
    {
        if (unit == null)
        {
            return null;
        }

        Player chara = null;
        chara = CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		
		chara.myTransform.parent = FriendRoot.transform;
        chara.gameObject.name = "Player";
		// CreatePlayer put only the combined renderers on the Player layer; here the root object
		// joins them.
		chara.gameObject.layer = LayerMask.NameToLayer("Player");

        chara.SetupParameterFromUnitModel(unit);
		
		if (Singleton<InGameManager>.IsValid()) {
			chara.TeamID = Singleton<InGameManager>.I.UserTeamId;
		} else {
			chara.TeamID = 0;
		}
		
		chara.SetupHpBar();
		chara.gameObject.AddComponent<T>();

        // motionType must be set before AttachPlayerAnimationInGame, which builds its clip names
        // from it.
        if (unit != null && unit.Card != null)
        {
            chara.motionType = unit.Card.motionType;
        }

		//AnimationClips setup.
		// Legacy要
		AttachPlayerAnimationInGame(chara, chara.ComboNum);

		// Emotion clips are added only in co-op, when a CoopManager exists and IsCoop is set.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			AttachPlayerEmotionAnime(chara);
		}
		
		chara.PlayMotionIdle();
		chara.SetupMotionSpeed(chara.AttackSpeedRate);
		
        return chara;
    }
	
	
	/// <summary>
	/// Same sequence as PopUserPlayer without the extra component, on the Friend layer and always
	/// on the InGameManager's user team, so an InGameManager must exist.
	/// </summary>
	public Character PopAIPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation) {
		Player chara = CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		
		chara.myTransform.parent = FriendRoot.transform;
        chara.gameObject.name = "Player";
		chara.gameObject.layer = LayerMask.NameToLayer("Friend");   // 2013/12/01 暫定修正

        chara.SetupParameterFromUnitModel(unit);
		
		chara.TeamID = Singleton<InGameManager>.I.UserTeamId;
		
		chara.SetupHpBar();

        // Animationで活用
        if (unit != null && unit.Card != null)
        {
            chara.motionType = unit.Card.motionType;
        }

		//AnimationClips setup.
		// Legacy要
		AttachPlayerAnimationInGame(chara, chara.ComboNum);

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			AttachPlayerEmotionAnime(chara);
		}
		
		chara.PlayMotionIdle();
		chara.SetupMotionSpeed(chara.AttackSpeedRate);
		
		return chara;
	}
	
	/// <summary>
	/// Preview model from a card id: the default weapon for the card's weapon type, preview clips
	/// and idle motion, then gravity and shadow off, empty base data, 100 HP and team 0. Returns
	/// null when the prefab does not load; the model is registered in characters through
	/// CreatePlayer.
	/// </summary>
	public Player PopGachaPreviewPlayer(int cardId, int motionType) {
		WeaponType weaponType = CardModel.Param.cIdToWeaponType(cardId);
		
		// キャラクター
		Player chara = CreatePlayer(cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Gacha);
		if (chara != null) {
			chara.gameObject.name = "Player";
			chara.gameObject.layer = LayerMask.NameToLayer("Player");
			
			chara.SetupWeapon(WeaponModel.GetDefaultWeapon(weaponType));
	        chara.motionType = motionType;
	
			//AnimationClips setup.
			AttachPlayerAnimationGachaPreview(chara);

			chara.PlayMotionIdle();
			
		    // 重力を切る
		    chara.IsGravity = false;
		    // 影を消す
		    chara.SetShadowVisible(false);
		    
		    chara.baseData = new InGameManager.Data();
		    chara.baseData.questData = new StageObject.QuestData();
			chara.MaxHp = chara.Hp = 100;
			
			chara.TeamID = 0;
		}
			
	    return chara;
	}
	
	/// <summary>
	/// Like the gacha preview but with the given weapon, the card's motionType and equip clips, and
	/// the shadow left visible.
	/// </summary>
	public Player PopWeaponEquipPlayer(CardModel.Param card, WeaponModel.Param weapon) {
		// キャラクター
		Player chara = CreatePlayer(card.cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Equip);
		if (chara != null) {
			chara.gameObject.name = "Player";
			chara.gameObject.layer = LayerMask.NameToLayer("Player");
			
			chara.SetupWeapon(weapon);
	        chara.motionType = card.motionType;
	
			//AnimationClips setup.
			AttachPlayerAnimationEquipWeapon(chara);

			chara.PlayMotionIdle();
			
		    // 重力を切る
		    chara.IsGravity = false;
		    
		    chara.baseData = new InGameManager.Data();
		    chara.baseData.questData = new StageObject.QuestData();
			chara.MaxHp = chara.Hp = 100;
			
			chara.TeamID = 0;
		}
			
	    return chara;
	}

    /// <summary>
    /// クルセイド用ミニフレームキャラクター読み込み
    /// </summary>
    public Player PopWeaponEquipPlayerCrusade(int cardId, int motionType, WeaponModel.Param weapon = null)
    {
        // キャラクター
        Player chara = CreatePlayer(cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Equip);

        // Sets weapon, motionType, equip clips and idle, and switches gravity and shadow off;
        // unlike PopWeaponEquipPlayer it sets no base data, HP or team.
        if (chara != null)
        {
            // 引数ないなら取る
            if( weapon == null ) {
		    	// Without a weapon, the default one comes from the card id's hundred-thousands
		    	// digit: 31234567 / 100000 % 10 = 2.
		    	chara.SetupWeapon(WeaponModel.GetDefaultWeapon((WeaponType)(cardId / 100000 % 10)));		// cIdToWeaponType
			} else {
            	chara.SetupWeapon(weapon);
			}
            chara.motionType = motionType;

            //AnimationClips setup.
            AttachPlayerAnimationEquipWeapon(chara);

            chara.PlayMotionIdle();

            // 重力を切る
            chara.IsGravity = false;
        	chara.SetShadowVisible(false);
        }

        return chara;
    }
	
	/// <summary>
	/// Builds town monster 80 straight from its prefab: monster component by id, legacy motions, id
	/// and type fields, 100 HP, base scale 1.25, shaders, registration and depop callback, then
	/// placement under FriendRoot on the Friend layer. Returns null when no monster component can
	/// be added.
	/// </summary>
	public Character PopTownCarpenter(Vector3 popPosition, Quaternion popRotation) {
		int monsterId = 80;
		string path = AssetModel.Monster.GetAssetPath(monsterId);
		GameObject prefab = Singleton<ResourceManager>.I.Load(path) as GameObject;
		GameObject popObject = Instantiate(prefab, popPosition, popRotation) as GameObject;
		
		Monster chara = AddMonsterComponent(popObject, monsterId);
        
		if (null == chara)
		{
			return null;
		}

		SetupMonsterMotion(popObject, monsterId);
		
        chara.IsTargetable = true;
        chara.MonsterId = monsterId;
		// Same id / 10 % 1000 rule as AddMonsterComponent; 80 gives 8.
		chara.MonsterType = monsterId / 10 % 1000;
		chara.Hp = chara.MaxHp = 100;

		chara.baseScale = monsterBaseScale;
		
        chara.TargetRotate = popRotation;

		SetupShaderToChara(chara);

        characters.Add(chara);

        chara.DepopCharacter = DePopCharacter;

        //親子設定
        chara.myTransform.parent = FriendRoot.transform;
		// The scale is set after parenting, so 1.25 is relative to FriendRoot.
		chara.myTransform.localScale = Vector3.one * monsterBaseScale;

        //レイヤ設定
		int newLayer = LayerMask.NameToLayer("Friend");
        chara.gameObject.layer = newLayer;

		return chara;
	}
	
	/// <summary>
	/// Town counterpart of CreatePlayer with a TownCharacter component: no mesh combining, empty
	/// base data, 100 HP, team 0, Town style, placed under FriendRoot on the Friend layer and
	/// registered, then unit parameters, motionType and town clips before idle. Logs and returns
	/// null when the prefab does not load.
	/// </summary>
	public TownCharacter PopTownCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation) {
		Object prefab = LoadPlayerPrefab(unit.Card.modelId, CardModel.Param.JobStyleScene.Town);
		if (null == prefab)
		{
			Debug.LogError("Failed load player prefab ModelID:" + unit.Card.modelId);
			return null;
		}

		// prefabを使って生成
		GameObject popObject = Instantiate(prefab, popPosition, popRotation) as GameObject;
		SetupPlayerCharacterController(popObject);

		TownCharacter chara = popObject.AddComponent<TownCharacter>();
			
		SetupShaderToChara(chara);

        chara.IsTargetable = true;
		
		chara.baseData = new InGameManager.Data();
		chara.baseData.questData = new StageObject.QuestData();
		
		chara.MaxHp = chara.Hp = 100;
			
		chara.TeamID = 0;

        chara.jobStyleScene = CardModel.Param.JobStyleScene.Town;    
        
        chara.myTransform.parent = FriendRoot.transform;
        popObject.transform.localScale = Vector3.one;

		int layer = LayerMask.NameToLayer("Friend");
        popObject.layer = layer;

        characters.Add(chara);

        chara.DepopCharacter = DePopCharacter;
		
		// Parameters are applied after registration and before the clips, which read motionType
		// from the unit's card.
		chara.SetupParameterFromUnitModel(unit);
		
        if (unit != null && unit.Card != null)
        {
            chara.motionType = unit.Card.motionType;
        }

		//AnimationClips setup.
		// Legacy要
		AttachPlayerAnimationTown(chara);

		chara.PlayMotionIdle();
	
	    return chara;
	}
	
	// 各シーンの表示は初期化時に飛んできたタグを無視し新しいレイヤーを設定する
	public Player PopAreaCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer) {
		// Thin wrappers around PopOutGameCharacter, each pairing a scene style with the clip setup
		// for that screen; the layer argument replaces the prefab's own layers.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationArea, CardModel.Param.JobStyleScene.Area);
	}
	
	// 各シーンの表示は初期化時に飛んできたタグを無視し新しいレイヤーを設定する
	public Player PopInnCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer) {
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationInn, CardModel.Param.JobStyleScene.Inn);
	}
	
	public Player PopTeamEditCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer) {
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationTeamEdit, CardModel.Param.JobStyleScene.TeamEdit);
	}

    public Player PopSoulBoardPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
    {
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationSoulBoard, CardModel.Param.JobStyleScene.SoulBoard);
    }

	public Player PopGachaCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// No clip setup is passed, so the gacha character gets neither clips nor idle motion here.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, null, CardModel.Param.JobStyleScene.Gacha);
	}

    public Player PopGachaResultCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
    {
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationGachaResult, CardModel.Param.JobStyleScene.Gacha);
    }

	public Player PopPotalLobbyCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationPortalLobby, CardModel.Param.JobStyleScene.Portal);
	}
	
	public Player PopJoinCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationForJoin, CardModel.Param.JobStyleScene.Portal);
	}
	
	/// <summary>
	/// HUD外で使うキャラの生成
	/// </summary>
	private Player PopOutGameCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer, System.Action<Player> setupAnime, CardModel.Param.JobStyleScene scene)
	{
		// prefabをロードして
		Object prefab = LoadPlayerPrefab(unit.Card.modelId, scene);
		// Builds a display-only player: the layer goes on the whole hierarchy first, the object
		// becomes a child of this manager rather than FriendRoot, and shadow, the HitForOtherChara
		// child and the character controller are switched off. It is registered in characters but
		// gets no depop callback, team or HP. The prefab must load and contain a HitForOtherChara
		// child.
		GameObject popObject = Instantiate(prefab, popPosition, popRotation) as GameObject;
		
		// レイヤー設定
		Util.SetLayerInChildren(popObject.transform, layer);
		
		// ヒエラルキー設定
		popObject.transform.parent = base.transform;
		popObject.transform.localScale = Vector3.one;
		
		Player chara = popObject.AddComponent<Player>();
		
		SetupShaderToChara(chara);
		
		chara.SetupParameterFromUnitModel(unit);
		
		// The shadow is built at the character's radius and hidden straight away.
		chara.SetupShadow(chara.GetRadius());
		chara.ShadowRoot.SetActive(false);

		(chara.transform.FindChild("HitForOtherChara") as Transform).gameObject.SetActive(false);
		
		chara.jobStyleScene = scene;
        
        if (unit != null && unit.Card != null)
        {
            chara.motionType = unit.Card.motionType;
        }
		
        // Idle motion starts only when a clip setup was given, since otherwise no clips were
        // attached.
        if (setupAnime != null) {
			setupAnime(chara);
			chara.PlayMotionIdle();
		}

		chara.characterController.enabled = false;

		characters.Add(chara);
		
		return chara;
	}

    /// <summary>
    /// Takes a queued object from cachedHumanEnemies under the modelId key when one is there,
    /// moving it to pos and rot and reactivating it; otherwise loads the InGame model and
    /// instantiates a new one, passing its name through Util.GetWithoutClone.
    /// </summary>
    private GameObject PopHumanPrefab(InGameManager.Enemy enemy, int modelId, Vector3 pos, Quaternion rot, CardModel.Param.JobStyleScene scene)
    {
        if (cachedHumanEnemies.ContainsKey(modelId) && cachedHumanEnemies[modelId].Count > 0)
        {
            GameObject cachedEnemy = cachedHumanEnemies[modelId].Dequeue();
            cachedEnemy.transform.position = pos;
            cachedEnemy.transform.rotation = rot;
            cachedEnemy.SetActive(true);
            return cachedEnemy;
        }

        string path = CardModel.Param.GetModelPath(modelId, scene);
        GameObject prefab = Singleton<ResourceManager>.I.Load(path) as GameObject;
        GameObject result = Instantiate(prefab, pos, rot) as GameObject;
        result.name = Util.GetWithoutClone(result.name);
        return result;
    }

	/// <summary>
	/// Rejects monster ids missing from MonsterTable with a log and null. A reused object already
	/// carries its Player from pre-creation, so SetupHumanMonster returns it unchanged; a new one
	/// is set up in full. The result is then registered and starts idle.
	/// </summary>
	public Character PopEnemyHumanCharacter(InGameManager.Enemy enemy, Vector3 popPosition, Quaternion popRotation) {
		if (!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			Debug.LogError("Invalid Key!:" + enemy.param.monsterId);
			return null;
		}
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];

		int modelId = monsterData.modelId;
        GameObject popObject = PopHumanPrefab(enemy, modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);

        Player chara = SetupHumanMonster(enemy, popObject);

        chara.TargetRotate = popRotation;

		characters.Add(chara);
		
        chara.PlayMotionIdle();
		return chara;
	}

    /// <summary>
    /// Builds a monster ahead of time at the origin with SetupMonster but no HP bar, records its
    /// instance id on the enemy and queues it, deactivated, under that id. PopMonsterPrefab later
    /// finds it through the same enemy.instanceId, and SetupMonster then adds only the co-op AI and
    /// the HP bar. A failed prefab load just returns, so the enemy is built at pop time. The object
    /// joins characters only when popped.
    /// </summary>
    public void PreCreateMonster(InGameManager.Enemy enemy)
    {
        int monsterId = (int)enemy.param.monsterId;
        string path = AssetModel.Monster.GetAssetPath(monsterId);
        Object prefab = Singleton<ResourceManager>.I.Load(path);
        
        if (prefab == null)
        {
            return;
        }

        GameObject popObject = Instantiate(prefab) as GameObject;
        popObject.name = Util.GetWithoutClone(popObject.name);

        SetupMonster(enemy, popObject, false);

        // Instance ids differ per object, so the queue created here receives just this object.
        enemy.instanceId = popObject.GetInstanceID();
        if (!cachedEnemies.ContainsKey(enemy.instanceId))
        {
            cachedEnemies.Add(enemy.instanceId, new Queue<GameObject>());
        }

        popObject.SetActive(false);
        cachedEnemies[enemy.instanceId].Enqueue(popObject);
    }

    /// <summary>
    /// Human-type counterpart: loads the monster's InGame card model, runs SetupHumanMonster, which
    /// also decides the boss HP bar now, records the instance id on the enemy and stores the object
    /// deactivated in cachedHumanEnemies. monsterId must be a key of MonsterTable.Datas.
    /// </summary>
    public void PreCreateHumanMonster(InGameManager.Enemy enemy)
    {
        int monsterId = (int)enemy.param.monsterId;
        MonsterTable.Data monsterData = MonsterTable.Datas[monsterId];

        int modelId = monsterData.modelId;
        string path = CardModel.Param.GetModelPath(modelId, CardModel.Param.JobStyleScene.InGame);
        Object prefab = Singleton<ResourceManager>.I.Load(path);

        if (prefab == null)
        {
            return;
        }

        GameObject popObject = Instantiate(prefab) as GameObject;
        popObject.name = Util.GetWithoutClone(popObject.name);

        SetupHumanMonster(enemy, popObject);

        enemy.instanceId = popObject.GetInstanceID();
        if (!cachedHumanEnemies.ContainsKey(enemy.instanceId))
        {
            cachedHumanEnemies.Add(enemy.instanceId, new Queue<GameObject>());
        }
        
        popObject.SetActive(false);
        cachedHumanEnemies[enemy.instanceId].Enqueue(popObject);
    }

    /// <summary>
    /// Destroys every pooled object still queued and empties both pools. The null check skips
    /// objects Unity has already destroyed, which compare equal to null; objects already popped
    /// have left their queue and are untouched.
    /// </summary>
    public void DestroyAllReserveMonsters()
    {
        foreach (Queue<GameObject> queue in cachedEnemies.Values)
        {
            while (queue.Count > 0)
            {
                GameObject obj = queue.Dequeue();
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }

        foreach (Queue<GameObject> queue in cachedHumanEnemies.Values)
        {
            while (queue.Count > 0)
            {
                GameObject obj = queue.Dequeue();
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }

        cachedEnemies.Clear();
        cachedHumanEnemies.Clear();
    }

    /// <summary>
    /// Returns the object pre-created for this enemy when its queue holds one, moved to pos and rot
    /// and reactivated; otherwise loads the monster prefab by id and instantiates a fresh one.
    /// </summary>
    private GameObject PopMonsterPrefab(InGameManager.Enemy enemy, Vector3 pos, Quaternion rot)
    {
        int monsterId = (int)enemy.param.monsterId;

        if (cachedEnemies.ContainsKey(enemy.instanceId) && cachedEnemies[enemy.instanceId].Count > 0)
        {
            GameObject cachedEnemy = cachedEnemies[enemy.instanceId].Dequeue();
            cachedEnemy.transform.position = pos;
            cachedEnemy.transform.rotation = rot;
            cachedEnemy.SetActive(true);
            return cachedEnemy;
        }

        string path = AssetModel.Monster.GetAssetPath(monsterId);
        Debug.Log("PopMonsterPrefab path : " + path);
        GameObject prefab = Singleton<ResourceManager>.I.Load(path) as GameObject;
        GameObject result = Instantiate(prefab, pos, rot) as GameObject;
        result.name = Util.GetWithoutClone(result.name);
        return result;
    }
	
	/// <summary>
	/// Lets CoopManager attach an AI controller on demand; does nothing without a CoopManager.
	/// </summary>
	private void SetupCharacterCoopAI(Character character)
	{
		if (!Singleton<CoopManager>.IsValid()) {
			return;
		}
		
		Singleton<CoopManager>.I.SetCharacterAIControllerOnDemand(character);
	}
	
	/// <summary>
	/// Has two paths. An object that already has a Monster, such as one pooled by PreCreateMonster,
	/// gets only co-op AI and, if asked, the HP bar. A new object gets its monster component,
	/// motions, id, type and AI number, shaders, enemy parameters, depop callback and EnemyRoot as
	/// parent, then co-op boss roles, AI, scale, base data and team 1. Returns null after logging
	/// when no monster component can be added.
	/// </summary>
	private Monster SetupMonster(InGameManager.Enemy enemy, GameObject obj, bool setupHpBar)
	{
		Monster monster = obj.GetComponent<Monster>();
		if (monster != null) {
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
				SetupCharacterCoopAI(monster);
			}
			if (setupHpBar)
			{
				setupBossHpBar(enemy, monster);
			}
			return monster;
		}

		monster = AddMonsterComponent(obj, (int)enemy.param.monsterId);
        if (null == monster)
        {
            Debug.LogError("Failed! Create Monster!!!");
            return null;
        }
		SetupMonsterMotion(obj, (int)enemy.param.monsterId);

		monster.IsTargetable = true;
		monster.MonsterId = (int)enemy.param.monsterId;
		monster.MonsterType = (int)enemy.param.monsterId / 10 % 1000;
		monster.MonsterAi = enemy.param.ai;
        
		SetupShaderToChara(monster);

		monster.SetupParameterFromEnemyData(enemy);

        monster.DepopCharacter = DePopCharacter;

        monster.myTransform.parent = EnemyRoot.transform;

        bool useAIControll = true;
		// A co-op boss is simulated only on the host: guests mirror it and skip SetupMonsterAI, so
		// only the host runs its AI; non-bosses and non-co-op monsters always get AI setup.
		if(enemy.data.IsBoss() && Singleton<CoopManager>.I.IsCoop) {
			SetupBossCoopParameters(monster);
            useAIControll = Singleton<CoopManager>.I.IsHostPlayer();
		}

		if (useAIControll)
		{
			SetupMonsterAI(monster, enemy);
		}

		monster.baseScale = monsterBaseScale;
		// A scale of 0 or less keeps 1.25; scale 2 gives 2.5.
		if (enemy.param.scale > 0.0f)
		{
            monster.baseScale *= enemy.param.scale;
        }
		monster.myTransform.localScale = Vector3.one * monster.baseScale;
		
		monster.baseData = enemy;
		
		// Team 1 is what GetEnemies, IsAliveEnemyGroup and GetEnemiesFromGroup select on.
		monster.TeamID = 1;

		if (setupHpBar)
		{
			setupBossHpBar(enemy, monster);
		}

		return monster;
	}

	/// <summary>
	/// The monster thinks by the AI file of its type and the enemy's ai (AISystem/Monster/AI...).
	/// </summary>
	private void SetupMonsterAI(Monster monster, InGameManager.Enemy enemy)
	{
        // A negative ai means no AI. Otherwise the existing EnemyAIController is reused or one is
        // added, which matters when TakeOverBosses calls this again, and it loads
        // AISystem/Monster/AI followed by the size digit, the three-digit type and the two-digit
        // ai.
        if ((int)enemy.param.ai >= 0)
        {
            string aiFile = string.Empty;
			EnemyAIController enemyAIController = monster.GetComponent<EnemyAIController>();
			if (enemyAIController == null)
			{
            	enemyAIController = monster.gameObject.AddComponent<EnemyAIController>();
			}

            Monster.SizeType sizeType =  (Monster.SizeType)( (int)enemy.param.monsterId / 10000000 );
            // Size 2, type 34 and ai 5 give "2" + "034" + "05", so the file
            // AISystem/Monster/AI203405.
            aiFile = "AISystem/Monster/AI" + ((int)sizeType).ToString("0") + monster.MonsterType.ToString("000") + enemy.param.ai.ToString("00");
			enemyAIController.SetupAIController(aiFile);
        }
	}

	/// <summary>
	/// 協力プレイ: this client hosts now (the one before left). The bosses it mirrored become
	/// originals, as on the host: their hits and AI run here from now on.
	/// </summary>
	public void TakeOverBosses()
	{
		// Only active mirrored monsters under EnemyRoot change. Each loses its NetworkController,
		// whose removal Unity defers to the end of the frame, is set up again by
		// SetupBossCoopParameters, which picks the ORIGINAL role when this client is now the host,
		// and gets its AI from the enemy data SetupMonster stored in baseData.
		if (EnemyRoot == null) {
			return;
		}
		foreach (Monster monster in EnemyRoot.GetComponentsInChildren<Monster>()) {
			if (!monster.IsMirror) {
				continue;
			}
			Destroy(monster.GetComponent<NetworkController>());
			SetupBossCoopParameters(monster);
			SetupMonsterAI(monster, (InGameManager.Enemy)monster.baseData);
		}
	}

    /// <summary>
    /// Shows a boss HP bar under the UI's top-right anchor when the UI allows one and the enemy is
    /// a boss, or the map is a boss map whose current stage holds exactly one enemy; hpBarNum and
    /// the UI's current offset and index are passed through.
    /// </summary>
    private void setupBossHpBar(InGameManager.Enemy enemy, Monster monster)
    {
        bool isBoss = enemy.data.IsBoss();
        bool isMapBoss = Singleton<StageManager>.I.Map.IsBoss && Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].enemies.Count == 1;
        if (Singleton<InGameManager>.I.InGameUI.CanShowBossHpBar)
        {
            if (isBoss || isMapBoss)
            {
                monster.SetupBossHpBar(Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject, enemy.param.hpBarNum, Singleton<InGameManager>.I.InGameUI.CurrentBossHpBarOffset, Singleton<InGameManager>.I.InGameUI.CurrentBossHpIndex);
            }
        }
    }
	
	// ゲーム用モンスターを生成する
	public Character PopEnemyMonsterCharacter(InGameManager.Enemy enemy, Vector3 popPosition, Quaternion popRotation) {
		// Validates the id, takes a pooled or new object, runs SetupMonster with the HP bar,
		// registers the monster and starts idle.
		if (!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			Debug.LogError("Invalid Key!:" + enemy.param.monsterId);
			return null;
		}

        Debug.Log("[Monster] pop monster id: " + enemy.param.monsterId);

        GameObject popObject = null;
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		
		int modelId = monsterData.modelId;
        popObject = PopMonsterPrefab(enemy, popPosition, popRotation);

        Monster chara = SetupMonster(enemy, popObject, true);

        chara.TargetRotate = popRotation;

		characters.Add(chara);

        chara.PlayMotionIdle();
        return chara;
    }
	
	// クエストのギミックとして使われる人間型エネミーの処理を使う
	private Player SetupHumanMonster(InGameManager.Enemy enemy, GameObject obj) {
		// Turns a card model into an enemy Player. A pooled object that already has a Player is
		// returned as is. Otherwise it gets the Monster layer throughout, a CharacterController, a
		// Player, shaders and a synthetic unit built from the monster table, then enemy
		// parameters, in-game clips, depop callback, EnemyRoot parent, AI, base data, team 1 and
		// the boss HP bar check. It is not added to characters here.
		Player monster = obj.GetComponent<Player>();
		if (monster != null) {
			return monster;
		}
		
		Util.SetLayerInChildren(obj.transform, "Monster");

        SetupPlayerCharacterController(obj);

		
		monster = obj.AddComponent<Player>();
		
		SetupShaderToChara(monster);

        monster.IsTargetable = true;
        
        monster.jobStyleScene = CardModel.Param.JobStyleScene.InGame;
		MonsterTable.Data monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = monsterData.modelId;
        monster.unit = new UnitModel.Param();
        monster.unit.Card = new CardModel.Param();
        monster.unit.Card.cardId = modelId;
        monster.unit.Card.level = (int)enemy.param.level;
        // Ten-millions digit of the card id, which is the monster's modelId: 31234567 gives 3.
        monster.unit.Card.motionType = (monster.unit.Card.cardId / 10000000 % 10);
        monster.Sp = monster.MaxSp = 100;
        monster.motionType = monster.unit.Card.motionType;
        if (monsterData.skills.Count > 0)
        {
            monster.unit.Card.asId1 = monsterData.skills[0];
        }
        if (monsterData.skills.Count > 1)
        {
		    monster.unit.Card.asId2 = monsterData.skills[1];
        }
		
		monster.SetupParameterFromEnemyData(enemy);
		
		// Animation
		int comboNum = 1;
		// Model 20600000 gets no combo clips; every other model gets one.
		if( modelId == 20600000 ) {
			comboNum = 0;
		}
		
		AttachPlayerAnimationInGame(monster, comboNum);

        // モンスター削除コールバックを設定
        monster.DepopCharacter = DePopCharacter;

        //親子設定
        monster.myTransform.parent = EnemyRoot.transform;
		
		
        // A negative ai means no AI. The file is AISystem/Player/EnemyAI_ plus the four-digit
        // weapon type and the two-digit ai, so weapon type 3 and ai 1 give EnemyAI_000301. A new
        // controller is added each time this runs.
        if ((int)enemy.param.ai >= 0)
        {
            string aiFile = string.Empty;
			EnemyAIController enemyAIController = monster.gameObject.AddComponent<EnemyAIController>();
            aiFile = "AISystem/Player/EnemyAI_" + ((int)monster.EquipWeapon.type).ToString("0000") + enemy.param.ai.ToString("00");

			enemyAIController.SetupAIController(aiFile);
        }
		
		monster.baseData = enemy;

		monster.TeamID = 1;
		
		
		// Same boss-bar rule as setupBossHpBar; for pooled human enemies it runs at pre-creation,
		// not when they are popped.
		bool isBoss = enemy.data.IsBoss();
        bool isMapBoss = Singleton<StageManager>.I.Map.IsBoss && Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].enemies.Count == 1;
        if (Singleton<InGameManager>.I.InGameUI.CanShowBossHpBar)
        {
            if (isBoss || isMapBoss)
            {
                monster.SetupBossHpBar(Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject, enemy.param.hpBarNum, Singleton<InGameManager>.I.InGameUI.CurrentBossHpBarOffset, Singleton<InGameManager>.I.InGameUI.CurrentBossHpIndex);
            }
        }

        return monster;
	}
}
