/*
 * Base for map cursors: UpdatePosture turns a world object's position and yaw into a sprite
 * position and rotation on parentMap, and SetVisible toggles that sprite. A static counter
 * staggers which frames each instance skips.
 */
using UnityEngine;

public class MiniMapCursorBase : MonoBehaviour
{
	public MiniMap parentMap = null;

	public MiniMap ParentMap {
		get { return this.parentMap; }
		set { this.parentMap = value; }
	}
	
	protected UISprite	spr	= null;
	private uint id;
	protected static uint counter;
	protected bool 		isHide		= false;

	protected virtual uint updateInterval { get { return 1; } }
	
	
	static MiniMapCursorBase ()
	{
	}
	private void Awake()
	{
		// Awake reads the virtual updateInterval, so a subclass override applies here; with
		// interval 3 and counter 7, id is 1.
		this.id = counter % updateInterval;
		++counter;
		this.spr = this.GetComponent<UISprite>();
	}
	
	protected bool CheckCanUpdate()
	{
		// True except on frames where frameCount % updateInterval equals id; for example, id 1
		// with interval 3 skips frames 1, 4, 7 and so on.
		return id != Time.frameCount % updateInterval;
	}

	protected void UpdatePosture(GameObject parent)
	{
		// マップを回す
		float y_euler = parent.transform.rotation.eulerAngles.y;	
		spr.cachedTransform.rotation = Quaternion.Euler(0f, 0f, -y_euler + parentMap.samplingRotation);
		
		// 目標位置から差を求める
		Vector3 offset = parent.transform.position - parentMap.targetPosition;
		
		// 3d -> 2d に置き換え
		Vector3 map_offset = new Vector3(offset.x, offset.z, 0);

		// フィールドサイズから、実描画サイズに変更
		Vector2 tex_size = parentMap.GetSize();
		map_offset.x = map_offset.x * ((tex_size.x / parentMap.fieldSize.x) * parentMap.zoom);
		map_offset.y = map_offset.y * ((tex_size.y / parentMap.fieldSize.y) * parentMap.zoom);
		
		map_offset = Quaternion.Euler(0, 0, parentMap.samplingRotation) * map_offset;

        // Cursors stay within 40% of the texture width from the centre: width 200 gives radius 80,
        // so an offset of 100 is pulled back to 80 along its direction.
        float radius = tex_size.x * 0.5f * 0.8f;
        
        if( map_offset.sqrMagnitude > radius * radius ){
            map_offset = map_offset.normalized * radius;
        }

		// 最終的な位置を代入
		spr.cachedTransform.localPosition = new Vector3( Mathf.Clamp(map_offset.x, -radius, radius ), Mathf.Clamp(map_offset.y, -radius, radius ), -0.1f );
	}

	public void SetVisible(bool isShow)
	{

		this.isHide = !isShow;

		if( this.spr != null )
		{
			this.spr.enabled = isShow;
		}
	}
}
