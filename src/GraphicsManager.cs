/*
 * Pushes the light direction and a one-minute looping timer to all shaders each frame, swaps the
 * scene's baked lightmaps, and sorts materials by substrings in their names. OnChangeGraphicsMode
 * reapplies the current stage's environment and field materials, but only when a stage manager
 * exists. RecommendSetting chooses a graphics mode from the processor count and writes it into the
 * global config and save data.
 */
using UnityEngine;

public class GraphicsManager : Singleton<GraphicsManager>
{
	public enum ShaderType
	{
		Unlit,
		Diffuse,
		HalfLambert,
		Rim,
		Outline,
		Toon,
		OverRay,
		ToonOverRay,
		CharacterEffect,
		Max,
		None = -1,
	};
	
	/// シェーダ名(指定して変更をする)
	private const string SHADER_CHEF        = "chef";
	private const string SHADER_SHADOW      = "Shadow";

	public Cubemap defaultReflectCubeMap;
	public Cubemap defaultRefractCubeMap;

	//ライトの向き
	public Vector4 lightDirection = new Vector4 (-1, 0.2f, -0.5f, 0);

	public float timer;


	void Start()
	{
	}
	
	void Update () 
	{
		Shader.SetGlobalVector( "_LightDir", lightDirection );

		//1分で桁上がりする時間
		Shader.SetGlobalFloat( "_Timer", timer );
		// The timer grows by the 3D delta time and wraps by subtracting 60, which keeps the
		// overshoot: 59.98 + 0.05 gives 60.03, which becomes 0.03.
		timer += TimeManager.I.DeltaTime3D;
		if( timer >= 60 )
			timer -= 60;
	}

	/// ニアファー
	public void SetupLightMapTexture(Texture2D far, Texture2D near = null)
	{
		// If either texture is present, one combined directional entry is built, and a missing
		// texture stays null in it.
		if (far != null || near != null) 
		{
			LightmapSettings.bakedColorSpace = ColorSpace.Gamma;
			LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
			LightmapData data = new LightmapData ();
			data.lightmapFar = far;
			data.lightmapNear = near;

			LightmapSettings.lightmaps = new LightmapData[]{ data };

		} 
		else 
		{
			// With both textures null, the lightmaps are cleared and the mode and color space are
			// reset.
			LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
			LightmapSettings.lightmaps = new LightmapData[]{ };
			LightmapSettings.bakedColorSpace = ColorSpace.Uninitialized;
		}
	}

	/// エンバイロンメントを適用し直す
	public void OnChangeGraphicsMode()
	{
		//マップ
		if (Singleton<StageManager>.IsValid())
		{
			StageManager.I.ApplyEnvironment(StageManager.I.CurrentStage.map);
			StageManager.I.FieldModel.ApplyMaterial();
		}
	}

	///トゥーン描画用のマテリアルか
	public bool IsToonRenderesMaterial(Material material)
	{
	    if (null == material)
	    {
	        return false;
	    }
		// Any non-null material counts as toon unless its name contains the chef substring.
		if (IsCharacterEffectRenderesMaterial(material))
		{
			return false;
		}

	    return true;
	}


	///キャラクター着色のマテリアルか
	private bool IsCharacterEffectRenderesMaterial(Material material)
	{
		if( null == material )
		{
			return false;
		}

		if(material.name.Contains( SHADER_CHEF ) )
		{
			return true;
		}
		
		return false;
	}

	///シャドウのマテリアルか
	public bool IsShadowMaterial(Material material)
	{
		if( null == material )
		{
			return false;
		}
		
		// The name match is case-sensitive, so a name containing only "shadow" does not match.
		if(material.name.Contains( SHADER_SHADOW ) )
		{
			return true;
		}
		
		return false;
	}

	///推奨設定を適用させる
	public void RecommendSetting()
	{
		///高速デバイスかどうか
		bool is_fast_device = false;
		// Eight or more cores select Kawaii; anything fewer selects Natural.
		if (SystemInfo.processorCount >= 8)
		{
			is_fast_device = true;
		}

		Debug.Log("IsFastDevice:" + is_fast_device + "   ProcessorCount:" + SystemInfo.processorCount);

		ConfigModel.Param.GraphicsModeType  graphics_mode = is_fast_device ? ConfigModel.Param.GraphicsModeType.Kawaii : ConfigModel.Param.GraphicsModeType.Natural;
		Singleton<GlobalDataManager>.I.m_Config.graphicsMode = graphics_mode;
		Singleton<GlobalDataManager>.I.m_Config.qualityFPS = 1.0f;

		Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended = true;
	}
}
