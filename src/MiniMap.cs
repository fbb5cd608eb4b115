/*
 * Draws a map texture that rotates, scrolls and zooms, and keeps cursor objects on it for
 * characters, a goal and the solid colliders of placement objects. Each frame Update pushes
 * samplingRotation, the offset targetPosition/fieldSize and the scale 1/zoom into the texture's
 * draw-call materials, and cursors read the same public fields from their parentMap to place
 * themselves. Cursors are loaded from Resources, parented under the texture and tracked in a list,
 * a single goal field and a per-placement dictionary, so RemoveCharacter, RemovePlacement and
 * Cleanup can destroy them. Cursor visibility follows m_IsMapMasking.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniMap : MonoBehaviour
{
    /// <summary>
    /// Only one goal cursor is tracked; AddGoal overwrites this reference and Cleanup destroys
    /// whatever it holds.
    /// </summary>
    private GoalPosCursor miniMapGoalPosCursor = null;
    public enum CursorType
    {
        User,
        Friend,
        Enemy,
    }

    /// <summary>
    /// Character cursors in the order they were added; RemoveCharacter takes out the first one that
    /// matches a character.
    /// </summary>
    private List<CharaPosCursor> miniMapCharaCursors = new List<CharaPosCursor>();

    /// <summary>
    /// Marks grouped by the placement object they came from, so RemovePlacement can destroy one
    /// object's marks together; a key exists only once that object has yielded at least one mark.
    /// </summary>
    private Dictionary<PlacementObject, List<PlacementColliderMark>> marks = new Dictionary<PlacementObject, List<PlacementColliderMark>>();

    /// <summary>
    /// Replaced in Awake by the UITexture on this same object; cursors and marks are parented under
    /// its transform.
    /// </summary>
    public UITexture tex = null;
    public UISprite frame = null;
    public UISprite bg = null;
    public UISprite uiLight = null;
    public UISprite black = null;

    [SerializeField]
    protected UISprite maskIcon = null;

    public GameObject goalCursorRoot = null;

    /// <summary>
    /// World point shown at the map centre; only x and z are used, and x/fieldSize.x and
    /// z/fieldSize.y give the texture offset.
    /// </summary>
    public Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// World extent covered by the whole texture, with x matching world x and y matching world z.
    /// </summary>
    public Vector2 fieldSize = Vector2.one;
    /// <summary>
    /// Magnification: the texture scale is 1/zoom, so zoom 2 samples half the texture in each axis,
    /// and cursor offsets are multiplied by zoom to match.
    /// </summary>
    public float zoom = 1.0f;
    /// <summary>
    /// Angle in degrees, sent to the shader's _Rotate and also used by cursors to turn their
    /// offsets and sprites the same way.
    /// </summary>
    public float samplingRotation = 0.0f;

    /// <summary>
    /// The texture's material as taken in Awake; SetTexture writes _LineTex into it and OnDestroy
    /// resets its map properties.
    /// </summary>
    protected Material mat = null;
    protected bool m_IsMapMasking = false;

    void Awake()
    {
        // Must run before SetTexture or Update, since both dereference tex and mat.
        tex = this.GetComponent<UITexture>();
        mat = tex.material;
    }
    // Update is called once per frame
    void Update()
    {
        // 矩形エリアの回転方向をセットする
        SetRotation(samplingRotation);

        // オフセットを変更する
        SetOffset(targetPosition.x / fieldSize.x, targetPosition.z / fieldSize.y);

        // 縮尺を変更する
        SetScale(1.0f / zoom, 1.0f / zoom);

        // ゴールマークの回転方向をセットする
        goalCursorRoot.transform.localRotation = Quaternion.Euler(0, 0, samplingRotation);
    }

    /// <summary>
    /// map_tex becomes the visible texture, and map_line_tex goes into the material's _LineTex
    /// slot.
    /// </summary>
    public void SetTexture(Texture2D map_tex, Texture2D map_line_tex)
    {
        tex.mainTexture = map_tex;
        mat.SetTexture("_LineTex", map_line_tex);
    }

    /// <summary>
    /// SetRotation, SetOffset and SetScale each write to both the dynamic and the base material of
    /// the draw call when present, and do nothing until NGUI has created a draw call for the
    /// texture.
    /// </summary>
    public void SetRotation(float rot)
    {
        if (tex != null && tex.drawCall != null)
        {
            UIDrawCall draw_call = tex.drawCall;
            if (draw_call.dynamicMaterial != null)
            {
                draw_call.dynamicMaterial.SetFloat("_Rotate", rot);
            }

            if (draw_call.baseMaterial != null)
            {
                draw_call.baseMaterial.SetFloat("_Rotate", rot);
            }
        }
    }

    /// <summary>
    /// Example: targetPosition.x 50 with fieldSize.x 200 gives s = 0.25, a quarter of the texture
    /// across.
    /// </summary>
    public void SetOffset(float s, float t)
    {
        if (tex != null && tex.drawCall != null)
        {
            UIDrawCall draw_call = tex.drawCall;
            if (draw_call.dynamicMaterial != null)
            {
                draw_call.dynamicMaterial.SetTextureOffset("_MainTex", new Vector2(s, t));
            }

            if (draw_call.baseMaterial != null)
            {
                draw_call.baseMaterial.SetTextureOffset("_MainTex", new Vector2(s, t));
            }
        }
    }

    public void SetScale(float x, float y)
    {
        if (tex != null && tex.drawCall != null)
        {
            UIDrawCall draw_call = tex.drawCall;
            if (draw_call.dynamicMaterial != null)
            {
                draw_call.dynamicMaterial.SetTextureScale("_MainTex", new Vector2(x, y));
            }

            if (draw_call.baseMaterial != null)
            {
                draw_call.baseMaterial.SetTextureScale("_MainTex", new Vector2(x, y));
            }
        }
    }

    public void SetBlindEffect(bool enable)
    {
        // 0.8 で上手く行っているが、アルファを 1 にすると色味の差が 目立ったので
        // 0.8 で統一することにした。
        black.color = enable ? new Color(0, 0, 0, 0.8f) : new Color(0, 0, 0, 0);
    }

    public void AddChara(Character chara, CursorType type)
    {
        // Indexed by CursorType, so the order must follow the enum: User and Friend both use
        // UserPosCursor, and Enemy uses EnemyPosCursor.
        string[] paths = {
            "UserPosCursor",
            "UserPosCursor",
			"EnemyPosCursor"
			};
        CharaPosCursor cur = (Instantiate(Resources.Load("MiniMap/" + paths[(int)type])) as GameObject).GetComponent<CharaPosCursor>();

        cur.parentMap = this;
        cur.ParentCharacter = chara;
        // After reparenting under the texture, position and scale are reset so the prefab starts
        // at the map centre at unit scale.
        cur.transform.parent = tex.transform;
        cur.transform.localPosition = Vector3.zero;
        cur.transform.localScale = Vector3.one;

        miniMapCharaCursors.Add(cur);
        // A new cursor takes the current masking state at once instead of waiting for
        // ApplyAllCursorCurrentVisible.
        ApplyCurrentVisible(cur);
    }

    public void AddGoal(TouchWarpBox box)
    {
        GoalPosCursor cur = (Instantiate(Resources.Load("MiniMap/GoalPosCursor")) as GameObject).GetComponent<GoalPosCursor>();

        cur.parentMap = this;
        cur.ParentWarp = box;
        cur.transform.parent = tex.transform;
        cur.transform.localPosition = Vector3.zero;
        cur.transform.localScale = Vector3.one;

        this.miniMapGoalPosCursor = cur;
        ApplyCurrentVisible(cur);
    }

    public void AddPlacementObject(PlacementObject po)
    {
        // Includes colliders on child objects; each eligible collider gets its own mark.
        var cols = po.GetComponentsInChildren<Collider>();
        foreach (Collider col in cols)
        {
            PlacementColliderMark pm;
            if (col.isTrigger)
                continue; // トリガーは足場ではないので反映しない。

            // Only box, sphere and capsule colliders get a mark; any other collider kind is
            // skipped before anything is instantiated.
            if (col is BoxCollider)
            {
                pm = (Instantiate(Resources.Load("MiniMap/PlacementColliderMark")) as GameObject).GetComponent<PlacementColliderMark>();
                pm.parentMap = this;
                pm.SetupBox(col as BoxCollider);
            }
            else if (col is SphereCollider)
            {
                pm = (Instantiate(Resources.Load("MiniMap/PlacementColliderMark")) as GameObject).GetComponent<PlacementColliderMark>();
                pm.parentMap = this;
                pm.SetupSphere(col as SphereCollider);
            }
            else if (col is CapsuleCollider)
            {
                pm = (Instantiate(Resources.Load("MiniMap/PlacementColliderMark")) as GameObject).GetComponent<PlacementColliderMark>();
                pm.parentMap = this;
                pm.SetupCapsule(col as CapsuleCollider);
            }
            else
            {
                continue;
            }


            pm.transform.parent = tex.transform;
            pm.transform.localPosition = Vector3.zero;
            pm.transform.localScale = Vector3.one;

            if (!marks.ContainsKey(po))
            {
                marks.Add(po, new List<PlacementColliderMark>());
            }

            marks[po].Add(pm);
            ApplyCurrentVisible(pm);
        }
    }

    public void SetupMapMasking(bool isMask)
    {
    }

    /// <summary>
    /// Re-applies the masking state to every character cursor, the goal and every mark, for use
    /// after m_IsMapMasking changes; a null goal is ignored by ApplyCurrentVisible.
    /// </summary>
    public void ApplyAllCursorCurrentVisible()
    {
        foreach (CharaPosCursor cur in this.miniMapCharaCursors)
        {
            ApplyCurrentVisible(cur);
        }
        ApplyCurrentVisible(this.miniMapGoalPosCursor);
        foreach (List<PlacementColliderMark> curlist in this.marks.Values)
        {
            foreach (PlacementColliderMark cur in curlist)
            {
                ApplyCurrentVisible(cur);
            }
        }
    }

    /// <summary>
    /// Hides the cursor when m_IsMapMasking is true and shows it otherwise; null is ignored.
    /// </summary>
    public void ApplyCurrentVisible(MiniMapCursorBase cursor)
    {
        if (cursor == null)
        {
            return;
        }

        if (this.m_IsMapMasking)
        {
            cursor.SetVisible(false);
        }
        else
        {
            cursor.SetVisible(true);
        }
    }

    /// <summary>
    /// Applies the same rule to the goal cursor through its own SetVisible.
    /// </summary>
    public void ApplyCurrentVisible(GoalPosCursor cursor)
    {
        if (cursor == null)
        {
            return;
        }

        if (this.m_IsMapMasking)
        {
            cursor.SetVisible(false);
        }
        else
        {
            cursor.SetVisible(true);
        }
    }

    /// <summary>
    /// Size of the texture widget in its local units; MiniMapCursorBase uses it to turn world
    /// offsets into map offsets.
    /// </summary>
    public Vector2 GetSize()
    {
        Vector2 tex_size = this.tex.localSize;

        return new Vector2(tex_size.x, this.tex.localSize.y);
    }

    /// <summary>
    /// Destroys every cursor and mark and empties the collections; a second call finds nothing left
    /// and does nothing.
    /// </summary>
    public void Cleanup()
    {
        foreach (CharaPosCursor cur in this.miniMapCharaCursors)
        {
            Destroy(cur.gameObject);
        }

        this.miniMapCharaCursors.Clear();

        foreach (KeyValuePair<PlacementObject, List<PlacementColliderMark>> pm in marks)
        {
            foreach (PlacementColliderMark cur in pm.Value)
            {
                Destroy(cur.gameObject);
            }
            pm.Value.Clear();
        }

        marks.Clear();

        if (this.miniMapGoalPosCursor != null)
        {
            Destroy(this.miniMapGoalPosCursor.gameObject);
        }

        miniMapGoalPosCursor = null;
    }

    /// <summary>
    /// Removes only the first cursor whose ParentCharacter matches. The break right after Remove is
    /// required, because continuing a foreach over a list that has just been modified throws
    /// InvalidOperationException. Characters without a cursor are ignored.
    /// </summary>
    public void RemoveCharacter(Character chara)
    {
        foreach (CharaPosCursor cur in this.miniMapCharaCursors)
        {
            if (cur.ParentCharacter == chara)
            {
                this.miniMapCharaCursors.Remove(cur);
                Destroy(cur.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Unknown or already removed placement objects return without effect.
    /// </summary>
    public void RemovePlacement(PlacementObject pobj)
    {
        if (!marks.ContainsKey(pobj))
        {
            return;
        }
        foreach (PlacementColliderMark mark in marks[pobj])
        {
            Destroy(mark.gameObject);
        }
        marks.Remove(pobj);
    }

    /// <summary>
    /// Destroys all cursors, then returns mat to zero rotation, zero offset and unit scale.
    /// </summary>
    void OnDestroy()
    {
        Cleanup();
        if (mat != null)
        {
            mat.SetFloat("_Rotate", 0);
            mat.SetTextureOffset("_MainTex", Vector2.zero);
            mat.SetTextureScale("_MainTex", Vector2.one);
        }
    }

    /// <summary>
    /// Left places the map, goal root, background and black overlay at one shared point with
    /// positive x, and the light at its own point; right mirrors every x to negative and keeps y.
    /// </summary>
    public void SetupPosition(bool isLeft)
    {
        if (isLeft == true)
        {
            this.transform.localPosition = new Vector3((71.0f + 74.2109f), (32.0f + 95.0f), 0.0f);

            this.goalCursorRoot.transform.localPosition = new Vector3((71.0f + 74.2109f), (32.0f + 95.0f), 0.0f);

            this.bg.transform.localPosition = new Vector3((71.0f + 74.2109f), (32.0f + 95.0f), 0.0f);

            this.uiLight.transform.localPosition = new Vector3(142.5f, (56.1f + 95.0f), 0.0f);

            this.black.transform.localPosition = new Vector3((71.0f + 74.2109f), (32.0f + 95.0f), 0.0f);
        }
        else
        {
            this.transform.localPosition = new Vector3((-71.0f - 74.2109f), (32.0f + 95.0f), 0.0f);

            this.goalCursorRoot.transform.localPosition = new Vector3((-71.0f - 74.2109f), (32.0f + 95.0f), 0.0f);

            this.bg.transform.localPosition = new Vector3((-71.0f - 74.2109f), (32.0f + 95.0f), 0.0f);

            this.uiLight.transform.localPosition = new Vector3(-142.5f, (56.1f + 95.0f), 0.0f);

            this.black.transform.localPosition = new Vector3((-71.0f - 74.2109f), (32.0f + 95.0f), 0.0f);
        }
    }
}
