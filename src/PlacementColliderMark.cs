/*
 * Minimap mark for one solid collider: sized from the collider once, then repositioned over the
 * collider's object on two frames out of every three.
 */
using UnityEngine;

public class PlacementColliderMark : MiniMapCursorBase
{
	public	GameObject		owner	= null;	// この配置物が持ってるコライダーのいずれか

	private float defaultSize = 16f;
	protected override uint updateInterval { get { return 3; } }

	public bool SetupBox( BoxCollider c )
	{
		this.owner = c.gameObject;
		// Box size is scaled by 8 per unit, so size.x 4 gives width 32; sphere and capsule use
		// radius*16, which is the same scale applied to the diameter.
		this.spr.width = (int)(c.size.x * defaultSize * 0.5f);
		this.spr.height = (int)(c.size.z * defaultSize * 0.5f);
		return true;
	}

	public bool SetupSphere( SphereCollider c )
	{
		this.owner = c.gameObject;
        this.spr.spriteName = "pl_circle";
		this.spr.width = this.spr.height = (int)(c.radius * defaultSize);
		return true;
	}

	public bool SetupCapsule( CapsuleCollider c )
	{
		this.owner = c.gameObject;
        this.spr.spriteName = "pl_circle";
		this.spr.width = this.spr.height = (int)(c.radius * defaultSize);
		return true;
	}

	// Update is called once per frame
	void Update()
	{
        if (!CheckCanUpdate())
        {
            return;
        }

        // Keeps the mark one depth above the map texture.
        this.spr.depth = parentMap.tex.depth + 1;

		UpdatePosture( owner );
	}
}
