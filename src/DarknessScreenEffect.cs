/*
 * Darkens a UI panel everywhere except a circular window around the owner character. Each frame,
 * four rectangular sprites are sized and placed around a central circle sprite. Update projects
 * the owner's center, and a point sightDistance ahead of it, through the 3D camera to screen space
 * and back into the 2D camera's space, then scales both into panel units. The circle's diameter is
 * twice the projected distance between those two points. OnUpdateDarkness changes that distance,
 * SetAlpha fades all five sprites together, and OnCompleteRemove destroys the object. The panel
 * size is cached once in Start, so the layout does not follow a later panel resize.
 */
using UnityEngine;

public class DarknessScreenEffect: MonoBehaviour {

	public UIPanel parentPanel;	// 親パネル(サイズや座標を参照する)
	public Character owner;	// 視界を作る起点キャラクター
	[SerializeField]
	private UISprite blackTop;	// 上側の黒塗りスプライト
	[SerializeField]
	private UISprite blackBottom;	// 下側の黒塗りスプライト
	[SerializeField]
	private UISprite blackLeft;	// 左側の黒塗りスプライト
	[SerializeField]
	private UISprite blackRight;	// 右側の黒塗りスプライト
	[SerializeField]
	private UISprite blackCenter;	// 中央の黒塗り（円形）
	public float sightDistance = 1.5f;	// 視界の半径
	public float circleSize = 256f; // 中央の黒塗りスプライト内の円のサイズ
	float panelWidth = 600;	// 親パネルの幅
	float panelHeight = 800;	// 親パネルの高さ


	void Start () {
		if( parentPanel != null )
		{
			panelWidth = parentPanel.width;	// 親パネルの幅
			panelHeight = parentPanel.height;	// 親パネルの高さ
		}
	}

	void Update () {
		if( parentPanel == null )
			return;

		// With no owner, the window stays centered on the panel origin and keeps the current
		// circleSize.
		Vector3 screenPos = Vector3.zero;
		if( owner != null )
		{
			Vector3 basePos = owner.GetCenterPosition();
			Vector3 oneMPos = owner.GetCenterPosition() + Vector3.forward * sightDistance;
			// The 2D camera's world position is multiplied by half the panel size to give the
			// panel-local coordinates that the sprite positions below use.
			screenPos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint( Singleton<CameraManager>.I.root3D.WorldToScreenPoint(basePos) );
			screenPos.x = screenPos.x * (panelWidth * 0.5f);
			screenPos.y *= panelHeight * 0.5f;

			Vector3 oneMScreenPos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint( Singleton<CameraManager>.I.root3D.WorldToScreenPoint(oneMPos) );
			// This point is scaled the same way, and the distance is doubled so circleSize is the
			// diameter of the sight circle.
			oneMScreenPos.x *= panelWidth * 0.5f;
			oneMScreenPos.y *= panelHeight * 0.5f;
			// The z value is copied so the distance measures only the on-panel x/y separation.
			oneMScreenPos.z = screenPos.z;

			circleSize = Vector3.Distance( screenPos, oneMScreenPos ) * 2f;
		}

		// The circle sprite is 5% larger than the gap the four bands leave. For example, a
		// circleSize of 200 gives a 210-pixel sprite.
		blackCenter.width = (int)(circleSize * 1.05f);
		blackCenter.height = (int)(circleSize * 1.05f);
		blackCenter.transform.localPosition = new Vector3( screenPos.x, screenPos.y, 0f);

		// The top band fills from the panel's top edge down to the circle's top. With panelHeight
		// 800, circleSize 200 and screenPos.y 50, top is 250 and its center y is 400 - 250 + 125 =
		// 275, so it spans 150 to 400.
		float top = (panelHeight - circleSize) / 2f - screenPos.y;
		// The horizontal bands are made 2 pixels wider than the panel.
		blackTop.width = (int)panelWidth + 2;
		blackTop.height = (int)top;
		blackTop.transform.localPosition = new Vector3( 0, (panelHeight/2f) - top + (top/2f ), 0 );

		// This mirrors the top band. With the same numbers, bottom is 350 and spans -400 to -50,
		// ending at the circle's bottom edge (50 - 100).
		float bottom = (panelHeight - circleSize) / 2f + screenPos.y;
		blackBottom.width = (int)panelWidth + 2;
		blackBottom.height = (int)bottom;
		blackBottom.transform.localPosition = new Vector3( 0, -((panelHeight/2f) - bottom + (bottom/2f ) ), 0 );

		// With panelWidth 600, circleSize 200 and screenPos.x -100, left is 100, so the band spans
		// -300 to -200, which is the circle's left edge.
		float left = (panelWidth - circleSize) / 2f + screenPos.x;
		blackLeft.height = (int)panelHeight;
		blackLeft.width = (int)left + 2;
		blackLeft.transform.localPosition = new Vector3( -((panelWidth/2f) - left + (left/2f ) ), 0, 0 );

		// This mirrors the left band. In the same case, right is 300 and spans 0 to 300.
		float right = (panelWidth - circleSize) / 2f - screenPos.x;
		blackRight.height = (int)panelHeight;
		blackRight.width = (int)right + 2;
		blackRight.transform.localPosition = new Vector3( (panelWidth/2f) - right + (right/2f ), 0, 0 );
	}

	public void SetAlpha( float alpha )
	{
		blackTop.alpha = alpha;
		blackBottom.alpha = alpha;
		blackLeft.alpha = alpha;
		blackRight.alpha = alpha;
		blackCenter.alpha = alpha;
	}

	void OnUpdateDarkness(float value)
	{
		sightDistance = value;
	}

	void OnCompleteRemove()
	{
		GameObject.Destroy(gameObject);
	}
}
