using UnityEngine;

/// <summary>
/// ステージのフィールド (地形) のモデル.
/// Its attribute texture covers the field (fieldSize, centred on the origin); a pixel's colour
/// gives the ground's attribute there (swamp, ice, ...).
/// </summary>
public class FieldModel : MonoBehaviour
{
	public Texture2D attributeTexture;				//!< 地面の属性
	public Vector2 fieldSize = new Vector2(50.0f, 50.0f);

	/// <summary>
	/// フィールドを作る: the map model of the stage under parent, with its attribute texture.
	/// </summary>
	public static FieldModel Create(StageData map, Transform parent)
	{
		GameObject obj = null;
		if (!string.IsNullOrEmpty(map.mapModelName))
		{
			Object prefab = Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetPrefabAssetPath(map.mapModelName));
			if (prefab != null)
			{
				obj = Object.Instantiate(prefab) as GameObject;
			}
		}
		if (obj == null)
		{
			obj = new GameObject("Field");
		}
		obj.transform.parent = parent;
		obj.layer = LayerMask.NameToLayer("Stage");
		FieldModel field = obj.GetComponent<FieldModel>();
		if (field == null)
		{
			field = obj.AddComponent<FieldModel>();
		}
		field.fieldSize = map.fieldSize;
		if (!string.IsNullOrEmpty(map.mapModelName))
		{
			field.attributeTexture = Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetAttributeTextureAssetPath(map.mapModelName)) as Texture2D;
		}
		return field;
	}

	/// <summary>
	/// その位置の地面の属性の色. White where there is no attribute texture.
	/// </summary>
	public Color32 GetAttributeColor(float x, float z)
	{
		if (attributeTexture == null || fieldSize.x <= 0.0f || fieldSize.y <= 0.0f)
		{
			return new Color32(255, 255, 255, 255);
		}
		float u = Mathf.Clamp01(x / fieldSize.x + 0.5f);
		float v = Mathf.Clamp01(z / fieldSize.y + 0.5f);
		int px = Mathf.Min((int)(u * attributeTexture.width), attributeTexture.width - 1);
		int py = Mathf.Min((int)(v * attributeTexture.height), attributeTexture.height - 1);
		return attributeTexture.GetPixel(px, py);
	}

	/// <summary>
	/// 今の環境の色をフィールドの材質に反映する
	/// </summary>
	public void ApplyMaterial()
	{
		Color color = Color.white;
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.Environment != null)
		{
			color = Singleton<StageManager>.I.Environment.mulColor;
		}
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			renderer.material.SetColor("_Color", color);
		}
	}
}
