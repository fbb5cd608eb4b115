/*
 * Plays a two-stage region upgrade effect. Open hides the dialog and plays the "before" animation,
 * with a sound at 1.5 s and the callback at 3.5 s. Close switches to the "after" animation and,
 * after 2 s, plays a sound and grows the dialog in with a scale tween. Two seconds later it hides
 * everything and calls back.
 */
using System.Collections;
using UnityEngine;

public class UI_RegionUpgrade : MonoBehaviour
{
    [SerializeField]
    private Animator regionupBeforAnimator;
    [SerializeField]
    private Animator regionupAfterAnimation;

    [SerializeField]
    private GameObject dialogObject;

    /// <summary>
    /// モーダル演出をオープン
    /// </summary>
    public void Open(System.Action onComplete)
    {
        dialogObject.SetActive(false);
        gameObject.SetActive(true);

        StartCoroutine(OpenImp(onComplete));
    }

    private IEnumerator OpenImp(System.Action onComplete)
    {
        regionupBeforAnimator.gameObject.SetActive(true);
        regionupAfterAnimation.gameObject.SetActive(false);

        regionupBeforAnimator.Play("scale_before");

        yield return new WaitForSeconds(1.5f);

        Singleton<SoundManager>.I.Play(SoundManager.SE.get1, false);

        yield return new WaitForSeconds(2f);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// モーダル演出をクローズ
    /// </summary>
    public void Close(System.Action onComplete)
    {
        StartCoroutine(CloseImp(onComplete));
    }

    private IEnumerator CloseImp(System.Action onComplete)
    {
        regionupBeforAnimator.gameObject.SetActive(false);
        regionupAfterAnimation.gameObject.SetActive(true);

        regionupAfterAnimation.Play("scale_after");

        yield return new WaitForSeconds(2f);

        Singleton<SoundManager>.I.Play(SoundManager.SE.build, false);

        // The dialog starts at zero scale, so the tween grows it to full size over 0.5 s; its
        // panels are refreshed when the tween ends.
        dialogObject.transform.localScale = Vector3.zero;
        dialogObject.SetActive(true);
        iTween.ScaleTo(
            dialogObject,
            iTween.Hash(
                "scale", Vector3.one,
                "islocal", true,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutExpo,
                "oncomplete", new System.Action(() =>
                {
                    foreach (UIPanel panel in dialogObject.GetComponentsInChildren<UIPanel>())
                    {
                        panel.Refresh();
                    }
                })
            ));

        yield return new WaitForSeconds(2f);

        dialogObject.transform.localScale = Vector3.one;
        // Deactivating this object stops its coroutines, but this one still reaches the callback
        // because it does not yield again.
        dialogObject.SetActive(false);
        gameObject.SetActive(false);

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
