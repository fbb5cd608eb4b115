/*
 * Drives the weapon-shop scene through two kinds of work: camera In/Out transitions, and an
 * enhance or evolution sequence. That sequence loads the old and new weapon models, plays effect
 * and camera animations, opens a result panel and then tears the scene down. PlayEnhance and
 * PlayEvolution share PlayWeaponEvent, which differs only by a flag that picks effects, sounds and
 * which result panel is built. Each stage is a completion callback run through PlayAnimation, so
 * it starts only after the previous Animation stops. The two spawned models are held in fields so
 * that a rerun, disabling or destroying the object removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_WeaponShop : MonoBehaviour
{
	public enum Anim
	{
		In,
		Out,
		Enhance_In,
		Enhance_Out,
		Evolution_In,
		Evolution_Out,
		Sell_In,
		Sell_Out
	}

	[SerializeField]
	private Camera m_Camera;

	[SerializeField]
	private Animation m_AnimationCamera;

	[SerializeField]
	private Animation m_AnimationItem;

	[SerializeField]
	private Animation m_AnimationWeapon;

	[SerializeField]
	private Animation m_AnimationStaff;

	[SerializeField]
	private GameObject m_ParentInputWeapon;

	[SerializeField]
	private List<GameObject> m_ObjectInputRunes;

	[SerializeField]
	private Animator m_AnimatorInputEnhanceEffect;

	[SerializeField]
	private Animator m_AnimatorInputEvolutionEffect;

	[SerializeField]
	private Animator m_AnimatorOutputBackEffect;

	[SerializeField]
	private exSpriteAnimation m_SpriteAnimationOutputBackEffect;

	[SerializeField]
	private List<GameObject> m_ParentOutputWeapons;

	/// <summary>
	/// Model instance placed under m_ParentInputWeapon; it is replaced on each successful load and
	/// destroyed on disable or destroy.
	/// </summary>
	private GameObject m_WeaponObjectOld;

	/// <summary>
	/// Model instance placed under the output parent that matches the new weapon's type.
	/// </summary>
	private GameObject m_WeaponObjectNew;

	/// <summary>
	/// Clearing the models here means the shop starts without leftover models when it is shown
	/// again.
	/// </summary>
	private void OnDisable()
	{
		if (m_WeaponObjectOld != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObjectOld);
			m_WeaponObjectOld = null;
		}
		if (m_WeaponObjectNew != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObjectNew);
			m_WeaponObjectNew = null;
		}
	}

	private void OnDestroy()
	{
		if (m_WeaponObjectOld != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObjectOld);
			m_WeaponObjectOld = null;
		}
		if (m_WeaponObjectNew != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObjectNew);
			m_WeaponObjectNew = null;
		}
	}

	public void SetCameraActive(bool active)
	{
		m_Camera.enabled = active;
	}

	public void PlayEnhance(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null)
	{
		PlayWeaponEvent(isEnhanceMode: true, weaponOld, weaponNew, onComplete, onContinue);
	}

	public void PlayEvolution(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null)
	{
		PlayWeaponEvent(isEnhanceMode: false, weaponOld, weaponNew, onComplete, onContinue);
	}

	private void PlayWeaponEvent(bool isEnhanceMode, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null)
	{
		// Switches every input rune object back on before the sequence starts.
		foreach (tk<GameObject, int> item in m_ObjectInputRunes.Select((GameObject v, int i) => new tk<GameObject, int>(v, i)))
		{
			item.v.gameObject.SetActive(value: true);
		}
		// WeaponType is 1-based against this list, so type 1 selects element 0. Only that output
		// parent stays active below.
		GameObject parentOutputWeapon = m_ParentOutputWeapons[(int)weaponNew.WeaponType - 1];
		using (List<GameObject>.Enumerator enumerator = m_ParentOutputWeapons.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				current.gameObject.SetActive(current == parentOutputWeapon);
			}
		}
		// Resets the effects to idle; the enhance or evolution input effect is chosen only after
		// the models finish loading.
		m_AnimationWeapon.gameObject.SetActive(value: false);
		m_AnimationItem.gameObject.SetActive(value: true);
		m_AnimatorInputEnhanceEffect.gameObject.SetActive(value: false);
		m_AnimatorInputEvolutionEffect.gameObject.SetActive(value: false);
		m_AnimatorOutputBackEffect.gameObject.SetActive(value: false);
		List<string> list = new List<string>();
		string oldModelPath = weaponOld.GetModelPath(false);
		string newModelPath = weaponNew.GetModelPath(false);
		list.Add(oldModelPath);
		list.Add(newModelPath);
		// Both model paths go in one request, and the callback reads each result back by the same
		// path keys.
		Singleton<ResourceManager>.I.LoadAsyncRequest(list, this, delegate(AssetsModel assets)
		{
			if (assets.Error != 0)
			{
				// On a load error the user chooses: Yes reruns the whole event with the same
				// arguments, and any other answer leaves for the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						PlayWeaponEvent(isEnhanceMode, weaponOld, weaponNew, onComplete, onContinue);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				UnityEngine.Object oldAsset = assets.results[oldModelPath].asset;
				if (oldAsset != null)
				{
					if (m_WeaponObjectOld != null)
					{
						UnityEngine.Object.Destroy(m_WeaponObjectOld);
						m_WeaponObjectOld = null;
					}
					// Any earlier old-model instance is destroyed first, so repeated runs don't
					// stack copies. The new instance is reset to the parent's origin, unit scale
					// and identity rotation, and takes the parent's layer on its root object only.
					m_WeaponObjectOld = (UnityEngine.Object.Instantiate(oldAsset) as GameObject);
					m_WeaponObjectOld.transform.parent = m_ParentInputWeapon.transform;
					m_WeaponObjectOld.transform.localScale = Vector3.one;
					m_WeaponObjectOld.transform.localRotation = Quaternion.identity;
					m_WeaponObjectOld.transform.localPosition = Vector3.zero;
					m_WeaponObjectOld.layer = m_ParentInputWeapon.layer;
				}
				UnityEngine.Object newAsset = assets.results[newModelPath].asset;
				if (newAsset != null)
				{
					if (m_WeaponObjectNew != null)
					{
						UnityEngine.Object.Destroy(m_WeaponObjectNew);
						m_WeaponObjectNew = null;
					}
					m_WeaponObjectNew = (UnityEngine.Object.Instantiate(newAsset) as GameObject);
					m_WeaponObjectNew.transform.parent = parentOutputWeapon.transform;
					m_WeaponObjectNew.transform.localScale = Vector3.one;
					m_WeaponObjectNew.transform.localRotation = Quaternion.identity;
					m_WeaponObjectNew.transform.localPosition = Vector3.zero;
					m_WeaponObjectNew.layer = parentOutputWeapon.layer;
				}
				m_AnimatorInputEnhanceEffect.gameObject.SetActive(isEnhanceMode);
				m_AnimatorInputEvolutionEffect.gameObject.SetActive(!isEnhanceMode);
				Singleton<SoundManager>.I.Play(isEnhanceMode ? SoundManager.SE.ev_strengthen : SoundManager.SE.ev_evolution, false, 0f);
				PlayAnimation(m_AnimationCamera, "IN_enshutu_create");
				PlayAnimation(m_AnimationWeapon, "appear");
				// The later stages run only after the item's create clip has finished, because
				// PlayAnimation with a callback waits for the Animation to stop.
				PlayAnimation(m_AnimationItem, "IN_enshutu_create", delegate
				{
					m_AnimationWeapon.gameObject.SetActive(value: true);
					m_AnimatorOutputBackEffect.gameObject.SetActive(value: true);
					m_SpriteAnimationOutputBackEffect.Play("lightsprite_ani");
					// CloseProc is the teardown chain. It hides the back effect, plays the weapon
					// disappear clip, then the camera and item out clips, then destroys the
					// spawned models and calls onComplete. It runs only when the result panel
					// reports back.
					Action CloseProc = delegate
					{
						m_AnimatorOutputBackEffect.gameObject.SetActive(value: false);
						PlayAnimation(m_AnimationWeapon, "disappear", delegate
						{
							m_AnimationWeapon.gameObject.SetActive(value: false);
							m_AnimatorInputEnhanceEffect.gameObject.SetActive(value: false);
							PlayAnimation(m_AnimationCamera, "OUT_enshutu_create");
							PlayAnimation(m_AnimationItem, "OUT_enshutu_create", delegate
							{
								m_AnimationItem.gameObject.SetActive(value: false);
								// Destroy is deferred to the end of the frame, so the child count
								// and indices stay stable while these loops walk them.
								for (int j = 0; j < m_ParentInputWeapon.transform.childCount; j++)
								{
									UnityEngine.Object.Destroy(m_ParentInputWeapon.transform.GetChild(j).gameObject);
								}
								for (int k = 0; k < parentOutputWeapon.transform.childCount; k++)
								{
									UnityEngine.Object.Destroy(parentOutputWeapon.transform.GetChild(k).gameObject);
								}
								if (onComplete != null)
								{
									onComplete();
								}
							});
						});
					};
					if (isEnhanceMode)
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.evolution, false, 0f);
					}
					else
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.strengthen, false, 0f);
					}
					if (isEnhanceMode)
					{
						GameObject enhanceResultObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceResult")) as GameObject;
						enhanceResultObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
						enhanceResultObject.transform.localScale = Vector3.one;
						enhanceResultObject.transform.localPosition = Vector3.zero;
						UI_WeaponEnhanceResult enhanceResult = enhanceResultObject.GetComponent<UI_WeaponEnhanceResult>();
						enhanceResult.m_WeaponBefore = weaponOld;
						enhanceResult.m_WeaponAfter = weaponNew;
						// If bDecide is true and onContinue is set, control passes to onContinue
						// with an empty callback, so CloseProc and onComplete are not run from
						// here. Every other case destroys the panel and runs CloseProc.
						enhanceResult.m_OnButton = delegate(bool bDecide)
						{
							if (bDecide)
							{
								if (onContinue != null)
								{
									UnityEngine.Object.Destroy(enhanceResult.gameObject);
									onContinue(delegate
									{
									});
								}
								else
								{
									UnityEngine.Object.Destroy(enhanceResult.gameObject);
									CloseProc();
								}
							}
							else
							{
								UnityEngine.Object.Destroy(enhanceResult.gameObject);
								CloseProc();
							}
						};
					}
					else
					{
						GameObject evolutionResultObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionResult")) as GameObject;
						evolutionResultObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
						evolutionResultObject.transform.localScale = Vector3.one;
						evolutionResultObject.transform.localPosition = Vector3.zero;
						UI_WeaponEvolutionResult evolutionResult = evolutionResultObject.GetComponent<UI_WeaponEvolutionResult>();
						// Assigning m_WeaponAfter fills the panel's view immediately.
						evolutionResult.m_WeaponAfter = weaponNew;
						evolutionResult.m_OnButton = delegate
						{
							UnityEngine.Object.Destroy(evolutionResult.gameObject);
							CloseProc();
						};
					}
				});
			}
		}, true, false, true);
	}

	/// <summary>
	/// Maps each Anim value to a camera clip; enhance and evolution share the same create clips.
	/// </summary>
	public void Play(Anim anim, Action onComplete = null)
	{
		switch (anim)
		{
		case Anim.In:
			PlayAnimation(m_AnimationCamera, "IN", onComplete);
			break;
		case Anim.Out:
			PlayAnimation(m_AnimationCamera, "OUT", onComplete);
			break;
		case Anim.Enhance_In:
		case Anim.Evolution_In:
			PlayAnimation(m_AnimationCamera, "IN_create", onComplete);
			break;
		case Anim.Enhance_Out:
		case Anim.Evolution_Out:
			PlayAnimation(m_AnimationCamera, "OUT_create", onComplete);
			break;
		case Anim.Sell_In:
			PlayAnimation(m_AnimationCamera, "IN_kyouka", onComplete);
			break;
		case Anim.Sell_Out:
			PlayAnimation(m_AnimationCamera, "OUT_kyouka", onComplete);
			break;
		}
	}

	/// <summary>
	/// With no callback the clip starts directly. With a callback, a coroutine polls until playback
	/// ends and then calls it.
	/// </summary>
	private void PlayAnimation(Animation anim, string index, Action onComplete = null)
	{
		if (onComplete != null)
		{
			StartCoroutine(PlayAnimation_Impl(anim, index, onComplete));
		}
		else
		{
			anim.Play(index);
		}
	}

	private IEnumerator PlayAnimation_Impl(Animation anim, string index, Action onComplete)
	{
		anim.Play(index);
		// Stops waiting if the Animation is destroyed, and still calls onComplete in that case.
		while (anim != null && anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
}
