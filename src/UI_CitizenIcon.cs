/*
 * Shows a floating icon over a town character. Setup fills in the name and love value and starts
 * an asynchronous face texture load. It also creates a separate event balloon under the town
 * manager and points that balloon's touch messages back at this object. Each LateUpdate projects
 * the character's world position through the 3D camera into the 2D UI camera. It places the face
 * icon and the balloon there, shrinking both when the camera is zoomed far out. Clicks reach the
 * character only in the Idle state.
 */
using UnityEngine;
using System.Collections;

public class UI_CitizenIcon : MonoBehaviour
{
    private enum State
    {
        Idle,
        Select,
    }

    [SerializeField]
    private GameObject faceIconObject;

    [SerializeField]
    private UITexture faceTexture;

    [SerializeField]
    private UILabel loveValueLabel;

    [SerializeField]
    private UISprite loveSprite;

    [SerializeField]
    private UISprite eventSprite;

    [SerializeField]
    protected GameObject loveStatusObject;

    [SerializeField]
    private UIProgressBar progressBar;

    [SerializeField]
    private GameObject eventLogoPrefab;

    [SerializeField]
    private UISprite bgSprite;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private GameObject iconPosObject;

    [SerializeField]
    private GameObject heartPrefab;

    [SerializeField]
    private UISprite shineSprite;

    [SerializeField]
    private GameObject shineBeginObject;

    [SerializeField]
    private GameObject shineEndObject;

    /// <summary>
    /// While this is null, LateUpdate does no positioning and clicks are not forwarded.
    /// </summary>
    private TownCharacter targetChara = null;

    private State state = State.Idle;

    /// <summary>
    /// The balloon is parented outside this object's hierarchy, so it is destroyed explicitly here
    /// in Setup and in OnDestroy.
    /// </summary>
    private GameObject eventLogoObject = null;
    private BoxCollider eventLogoCollider = null;

    public void Setup(TownCharacter target, CardModel.Param card)
    {
        targetChara = target;

        state = State.Idle;

        // ラブの増減ステータス表示も強制的に解除しておく
        loveStatusObject.SetActive(false);

        loveValueLabel.text = card.love.ToString();

        nameLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GREET_NAME_FORMAT), card.name);

        faceIconObject.gameObject.SetActive(false);
        loveSprite.gameObject.SetActive(false);
        eventSprite.gameObject.SetActive(false);

        gameObject.SetActive(true);

        // The face stays hidden until the load callback delivers a texture; a null asset leaves it
        // hidden.
        faceTexture.gameObject.SetActive(false);

        // 顔テクスチャの取得
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (asset) =>
        {
            if (asset == null)
            {
                return;
            }
            Texture2D texture = asset.asset as Texture2D;

            // 念のための対策。ダウンロード中に削除されることは基本的に無いが。。
            if (faceTexture != null)
            {
                faceTexture.mainTexture = texture;
                faceTexture.gameObject.SetActive(true);
            }
        }));

        // Touchイベント用ロゴ
        if (null != eventLogoObject)
        {
            Destroy(eventLogoObject);
        }
        eventLogoObject = Instantiate(eventLogoPrefab) as GameObject;
        eventLogoObject.transform.parent = Singleton<TownManager>.I.transform;
        eventLogoObject.transform.localScale = Vector3.one;
        // TouchEvent送信先の書き換え
        eventLogoObject.GetComponent<UIButtonMessage>().target = gameObject;
        eventLogoCollider = eventLogoObject.GetComponent<BoxCollider>();
        // The balloon is shown when any of talk events 0 to 4 is Open, or when love has reached
        // loveMax while event 5 is still Lock.
        if ((card.talkEventName0Status == (int)CardModel.Param.TalkEventStatus.Open) ||
            (card.talkEventName1Status == (int)CardModel.Param.TalkEventStatus.Open) ||
            (card.talkEventName2Status == (int)CardModel.Param.TalkEventStatus.Open) ||
            (card.talkEventName3Status == (int)CardModel.Param.TalkEventStatus.Open) ||
            (card.talkEventName4Status == (int)CardModel.Param.TalkEventStatus.Open) ||
            ((card.loveMax <= card.love) && (card.talkEventName5Status == (int)CardModel.Param.TalkEventStatus.Lock)))
        {
            ShowEventIcon(true);
        }
        else
        {
            ShowEventIcon(false);
        }
    }

    private void OnDestroy()
    {
        if (null != eventLogoObject)
        {
            Destroy(eventLogoObject);
        }
        eventLogoObject = null;
    }

    private void LateUpdate()
    {
        if (null == Singleton<CameraManager>.I.root3D)
        {
            return;
        }
        if (null == targetChara)
        {
            return;
        }

        // ズームの値によって座布団のスケールを調整
        TownCamera cameraCtrl = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

        Polar modePolar = cameraCtrl.GetCurrentModePolar();

        float scale = 1f;
        // Beyond half the camera's maximum distance, the scale falls off inversely with distance.
        // For example, if half the maximum is 50 and the distance is 80, the scale is 50 / 80 =
        // 0.625. At or below half, the scale stays 1.
        if ((TownCamera.kMaxDistance * 0.5f) < modePolar.d)
        {
            scale = (TownCamera.kMaxDistance * 0.5f) / modePolar.d;
            faceIconObject.transform.localScale = new Vector3(scale, scale);
            eventLogoObject.transform.localScale = new Vector3(scale, scale);
        }
        else
        {
            faceIconObject.transform.localScale = Vector3.one;
            eventLogoObject.transform.localScale = Vector3.one;
        }

        Vector3 positionFrom = targetChara.transform.position;
        //NOTE: カメラのY軸位置によらず座布団が表示されているオブジェクトの上に出てほしいので
        positionFrom.y += (Singleton<TownManager>.I.CharactorScale.y * 2f);
        // The point is converted to viewport coordinates in the 3D camera and back out through the
        // 2D camera. Zeroing z then keeps the icon on the UI plane.
        Vector3 vpFrom = Singleton<CameraManager>.I.root3D.WorldToViewportPoint(positionFrom);
        Vector3 posFrom = Singleton<CameraManager>.I.root2D.ViewportToWorldPoint(vpFrom);
        posFrom.z = 0f;

        faceIconObject.transform.position = posFrom;

        // バルーンを下から生やす
        posFrom.y += (eventLogoCollider.size.y * 0.5f) * scale;
        eventLogoObject.transform.position = posFrom;
    }

    private void OnClickIcon()
    {
        // Clicks are ignored unless the state is Idle, which Setup sets.
        if (State.Idle != state)
        {
            return;
        }

        if (null != targetChara)
        {
            targetChara.OnSelectPlayer();
        }
    }

    public void ShowEventIcon(bool bShow)
    {
        eventLogoObject.SetActive(bShow);
    }

    // LOVEが増えた時の演出
    public IEnumerator ProcessLoveUp(int nowValue, int nextValue, int maxValue)
    {
        // Plays the love-increase effect 1.5 units above the character's local position, or
        // nothing if no effect was created. The coroutine finishes on its first step.
        EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.ID.EFFECT_EFFORT_LOVE_INCREASE_MANIFEST_GREET, targetChara.transform);
        if (effect != null)
        {
            Vector3 pos = targetChara.transform.localPosition;
            pos.y += 1.5f;
            effect.LocalPosition = pos;
            effect.PlayDefault();
        }
        yield break;
    }
}
