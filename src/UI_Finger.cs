/*
 * Keeps a finger pointer over a target object that may be drawn by a different camera. Each frame
 * it projects the target's world position to the screen through the target's camera, then back
 * into the world through its own camera. Both cameras are found on demand by culling layer, and
 * the finger can destroy itself once its target is gone.
 */
using UnityEngine;

public class UI_Finger : MonoBehaviour {

	[SerializeField] private GameObject m_FingerTweenTarget;
	[SerializeField] private UISprite m_SpriteFinger;
	[SerializeField] private BillBoard m_BillBoard;		// ビルボード用コンポーネント

    /// <summary>
    /// If the target is null and this is false, the finger stays where it was last placed.
    /// </summary>
    public bool m_IsAutoDestroy = false;            // 参照先が消えたら自動的に破棄するか否かのフラグ

    public GameObject m_ConstTarget;                // プロダクション参照先のゲームオブジェクト
    public Vector3 m_ConstOffset;                   // プロダクション参照先とのオフセット
    public Vector3 m_ConstPrevOffset;               // 前回のオフセット
    public Camera m_ConstTargetCamera;              // 参照先のカメラ
    public Camera m_MyCamera;                       // 自身のカメラ

    public int Depth {
        get {
            return (m_SpriteFinger.depth);
        }
        set {
            m_SpriteFinger.depth = value;
        }
    }

	void OnEnable() {
	}

	// Use this for initialization
	void Start () {
		if (transform.parent != null) {
			// The finger takes the parent's layer before the first constraint pass, so the camera
			// search below matches on that layer.
			gameObject.layer = transform.parent.gameObject.layer;
		}
        // 毎フレームコンストレイン処理に入る
        UpdateCconstraint();
	}

	// Update is called once per frame
	void Update () {
        UpdateCconstraint();
	}

    public void SetBillBoardCamera(Camera targetCamera) {
        if (m_BillBoard == null) return;
        m_BillBoard.m_Camera = targetCamera;
    }

    private void UpdateCconstraint() {
        // オフセット移動
        m_FingerTweenTarget.transform.localPosition = m_ConstOffset;

        // 参照先が無いなら移動しない
        // 参照先が無い　＆＆　自動で破棄するを選択しているなら破棄する
        if (m_ConstTarget == null) {
            if (m_IsAutoDestroy) Destroy(gameObject);
            return;
        }

        // 情報不足なのでグローバルから探し出す
        if (m_ConstTargetCamera == null || m_MyCamera == null) {
            // Each camera slot takes the first camera whose culling mask includes that object's
            // layer. If no match is found, the search runs again next frame.
            var cameras = FindObjectsOfType<Camera>();
            if (cameras != null && cameras.Length > 0) {
                foreach (var targetcamera in cameras) {
                    if (m_ConstTargetCamera == null) {
                        if ((targetcamera.cullingMask & (1 << m_ConstTarget.gameObject.layer)) != 0) {
                            m_ConstTargetCamera = targetcamera;
                        }
                    }
                    if (m_MyCamera == null) {
                        if ((targetcamera.cullingMask & (1 << this.gameObject.layer)) != 0) {
                            m_MyCamera = targetcamera;
                        }
                    }
                }
            }
        }

        if (m_ConstTargetCamera == null || m_MyCamera == null) return;
        // スクリーン座標に変換してから今のカメラのワールド座標に反映する
        var screenPos = m_ConstTargetCamera.WorldToScreenPoint(m_ConstTarget.transform.position);
        transform.position = m_MyCamera.ScreenToWorldPoint(screenPos);
    }
}
