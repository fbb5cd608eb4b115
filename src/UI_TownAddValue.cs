/*
 * Shows a floating "+N" or "-N" label that follows an owner object on screen. Show sets the text,
 * colour and base height, then starts a coroutine. The coroutine raises the label by up to 2 units
 * over 1.2 s, fades it out over 0.2 s starting at 1 s, then hides it. Each LateUpdate projects the
 * owner's position plus both offsets from the 3D camera to the 2D camera. It also shrinks the
 * label when the camera is zoomed far out.
 */
using UnityEngine;
using System.Collections;

public class UI_TownAddValue : MonoBehaviour
{
    [SerializeField]
    private UILabel labelAddValue;

    private GameObject ownerObject;

    private float moveOffsetY = 0f;

    private float staticOffsetY = 0f;

    public void Show(GameObject owner, int value, Color valueColor, float offsetY = 4f)
    {
        // Stops any earlier run, so calling Show again restarts the timing.
        StopAllCoroutines();

        ownerObject = owner;

        // Writes the sign and then the absolute value: -5 gives "-5" and 0 gives "+0". The cast to
        // long keeps Math.Abs from overflowing on int.MinValue.
        labelAddValue.text = ((0 <= value ? "+" : "-") + System.Math.Abs((long)value));
        labelAddValue.color = valueColor;

        staticOffsetY = offsetY;
        moveOffsetY = 0f;

        gameObject.SetActive(true);
        StartCoroutine(ShowImp());
    }
    
    private IEnumerator ShowImp()
    {
        // Stops earlier tweens on the label, so two rises do not both write moveOffsetY.
        iTween.Stop(labelAddValue.gameObject);
        iTween.ValueTo(labelAddValue.gameObject, iTween.Hash(
            "from", 0,
            "to", 2,
            "time", 1.2f,
            "onupdate", new System.Action<float>((v) => { moveOffsetY = v; })
        ));

        yield return new WaitForSeconds(1f);

        // The fade starts at 1 s, while the rise still runs until 1.2 s.
        iTween.ValueTo(labelAddValue.gameObject, iTween.Hash(
            "from", 1,
            "to", 0,
            "time", 0.2f,
            "onupdate", new System.Action<float>((v) =>
            {
                Color col = labelAddValue.color;
                col.a = v;
                labelAddValue.color = col;

            })
        ));

        yield return new WaitForSeconds(0.2f);

        Hide();
    }

    public void Hide()
    {
        StopAllCoroutines();

        gameObject.SetActive(false);
        // Clearing the owner stops LateUpdate from repositioning the label.
        ownerObject = null;
    }

    private void LateUpdate()
    {
        if (null == ownerObject)
        {
            return;
        }

        TownCamera cameraCtrl = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

        Polar modePolar = cameraCtrl.GetCurrentModePolar();
        float scale = 1f;
        // Beyond half the maximum camera distance, the scale is that half divided by the current
        // distance; otherwise it is 1.
        if ((TownCamera.kMaxDistance * 0.5f) < modePolar.d)
        {
            scale = (TownCamera.kMaxDistance * 0.5f) / modePolar.d;
            transform.localScale = new Vector3(scale, scale);
        }
        else
        {
            transform.localScale = Vector3.one;
        }

        Vector3 positionFrom = ownerObject.transform.position;
        positionFrom.y += staticOffsetY + moveOffsetY;
        Vector3 vpFrom = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(positionFrom);
        Vector3 posFrom = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(vpFrom);
        posFrom.z = 0f;

        transform.position = posFrom;
    }
}
