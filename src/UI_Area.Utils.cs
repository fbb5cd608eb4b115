/*
 * Serialized settings for the chapter title sequence and the area map, plus the map's blur
 * transitions. ChapterTitleInfo supplies the widgets and default fade times that
 * ChapterTitleCoroutine reads. MapInfo.AnimateToForWard turns on blur on the render-texture camera
 * and raises blur spread and overlay alpha from 0 to 1, then swaps that camera for the blurred
 * backdrop. AnimateFromForWard runs the same values from 1 back to 0 and re-enables the 2D camera.
 * Both expect a BlurEffect component on the render-texture camera's object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area
{
	[Serializable]
	public class ChapterTitleInfo
	{
		public GameObject m_ChapterTitle;
		public UISprite m_SpriteBG;
		public UITexture m_TexTitle;
		public GameObject m_EventIcon;

		[SerializeField]
		public float m_EaseTimeTitleIn = 0.5f;
		[SerializeField]
		public iTween.EaseType m_EaseTypeTitleIn = iTween.EaseType.linear;
		[SerializeField]
		public float m_KeepTime = 1.2f;
		[SerializeField]
		public float m_EaseTimeTitleOut = 0.8f;
		[SerializeField]
		public iTween.EaseType m_EaseTypeTitleOut = iTween.EaseType.linear;
		[SerializeField]
		public float m_EaseTimeBGOut = 0.8f;
		[SerializeField]
		public iTween.EaseType m_EaseTypeBGOut = iTween.EaseType.linear;
	}

	[Serializable]
	public class MapInfo
	{
		public GameObject				m_Buttons;
		public UIButton					m_ButtonWorld;
		public UIButton					m_ButtonCoop;
		public UIButton					m_ButtonCrusade;
		public UI_EventBanner			m_EventBanner;
		public QuestListModel.Param.Banner m_Banner;
		public UIPanel					m_3DRoot;
		public Camera					m_3DCamera;
		public Camera					m_3DCameraRenderTexture;
		public Camera					m_2DCamera;
		public UITexture				m_BG;
		public UITexture				m_Map;
		public UITexture				m_Holizon;
		public UITexture				m_BlurRT;
		public UITexture				m_BlurBack;
		public GameObject				m_CharacterAdjust;

		public iTweenPath				m_TweenPath;
		public Player					m_Character;
		public Collider					m_FrontalCollider;

		public List<MapEvent>			m_Events				= new List<MapEvent>();

		public float					m_PinchThreshold		= 1.0f;

		public float					m_CharaSlantDefault		= -66.0f;
		public float					m_CharaSlantSpecify		= -45.0f;
		/// <summary>
		/// IsSpecifyArea compares the current area id with this value. Only that area, 7 by
		/// default, uses the -45 slant, and every other area uses -66.
		/// </summary>
		public int						m_SpecifyAreaID			= 7;

		public Vector3					m_TestCharaPosAdjust	= new Vector3(40.0f, -40.0f, 0.0f);

		public bool IsSpecifyArea
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == m_SpecifyAreaID;
			}
		}
		public float m_CharaSlant
		{
			get
			{
				return IsSpecifyArea
					? m_CharaSlantSpecify
					: m_CharaSlantDefault;
			}
		}

		[SerializeField]
		public float				m_EaseTimeBlurIn		= 0.3f;
		[SerializeField]
		public iTween.EaseType		m_EaseTypeBlurIn		= iTween.EaseType.linear;
		[SerializeField]
		public float				m_EaseTimeBlurOut		= 0.2f;
		[SerializeField]
		public iTween.EaseType		m_EaseTypeBlurOut		= iTween.EaseType.linear;


		/// <summary>
		/// Shader.Find looks this name up on each blur transition.
		/// </summary>
		private string mBlurShaderName					= "Hidden/BlurEffectConeTap";

		/// <summary>
		/// リセット.
		/// </summary>
		public void ResetTexture()
		{
			// Clears only the texture references of the background, map and horizon widgets.
			m_BG.mainTexture	= null;
			m_Map.mainTexture	= null;
			m_Holizon.mainTexture = null;
		}

		/// <summary>
		/// 前要素を消し、パラメーター開く.
		/// </summary>
		public void AnimateFromForWard(Action onComplete)
		{
			var duration		= m_EaseTimeBlurOut;

			var blur3d			= m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			// Starts at full blur with overlay alpha 1. ValueTo drives both down to 0 over
			// m_EaseTimeBlurOut, 0.2 s by default.
			m_3DCameraRenderTexture.gameObject.SetActive(true);
			m_BlurBack.gameObject.SetActive(false);

			blur3d.blurShader	= Shader.Find(mBlurShaderName);
			blur3d.blurSpread	= 1.0f;
			blur3d.iterations	= 3;
			m_BlurRT.alpha		= 1.0f;

			Action<float> onUpdate	= val =>
			{
				blur3d.blurSpread = val;
				m_BlurRT.alpha = val;
			};
			Action onOnComplete = () =>
			{
				// Undoes AnimateToForWard's setup: blur off, overlay hidden, 2D camera back on.
				blur3d.enabled = false;
				m_BlurRT.gameObject.SetActive(false);
				m_2DCamera.gameObject.SetActive(true);

				onComplete();
			};

			iTween.ValueTo(blur3d.gameObject, iTween.Hash("from", 1, "to", 0, "time", duration, "easeType", m_EaseTypeBlurOut, "oncomplete", onOnComplete, "onupdate", onUpdate));
		}


		/// <summary>
		/// パラメーター消し、後要素を開く.
		/// </summary>
		public void AnimateToForWard(Action onComplete)
		{
			var duration		= m_EaseTimeBlurIn;

			var blur3d			= m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			m_3DCameraRenderTexture.gameObject.SetActive(true);
			// The 2D camera is off while blur rises from 0 to 1 over m_EaseTimeBlurIn, 0.3 s by
			// default.
			blur3d.enabled		= true;
			m_BlurRT.gameObject.SetActive(true);
			m_BlurBack.gameObject.SetActive(false);
			m_2DCamera.gameObject.SetActive(false);

			blur3d.blurShader	= Shader.Find(mBlurShaderName);
			blur3d.blurSpread	= 0.0f;
			blur3d.iterations	= 3;
			m_BlurRT.alpha		= 0.0f;

			Action<float> onUpdate	= val =>
			{
				blur3d.blurSpread = val;
				m_BlurRT.alpha = val;
			};
			Action onOnComplete = () =>
			{
				// At full blur, the live render-texture camera is turned off and m_BlurBack is
				// shown in its place.
				m_3DCameraRenderTexture.gameObject.SetActive(false);
				m_BlurBack.gameObject.SetActive(true);

				onComplete();
			};

			iTween.ValueTo(blur3d.gameObject, iTween.Hash("from", 0, "to", 1, "time", duration, "easeType", m_EaseTypeBlurIn, "oncomplete", onOnComplete, "onupdate", onUpdate));
		}
		/// <summary>
		/// 後要素を消し、パラメーター開く.
		/// </summary>
		public void AnimateFromBackWard(Action onComplete)
		{
		}
		public void AnimateToBackWard(Action onComplete)
		{
		}

		/// <summary>
		/// Holds a location number, which stays 0 when the parameterless constructor is used.
		/// </summary>
		public class MapEvent
		{
			public int m_LocationNo;

			public MapEvent()
			{
			}
			public MapEvent(int locationNo)
			{
				m_LocationNo = locationNo;
			}
		}

	}
}
