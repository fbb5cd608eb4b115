using UnityEngine;

/// <summary>
/// The weapon a character holds in a quest: its parameters, its model (two for double swords and
/// gloves, the second for the left hand) and the trail shown while attacking. The owner parents
/// the models to its hands.
/// </summary>
public class Weapon
{
	const string TrailName = "Trail";

	public WeaponModel.Param param;
	public Refer.WeaponType type;
	public int weaponId;
	public Character user;

	public GameObject model;
	public GameObject model2;
	public Renderer renderer;
	public Renderer renderer2;
	public GraphicsManager.ShaderType shaderType1;
	public GraphicsManager.ShaderType shaderType2;

	private bool m_TrailActive = false;

	public Refer.ElementType Element
	{
		get { return param != null ? (Refer.ElementType)param.elem : Refer.ElementType.None; }
	}

	public int ElementAttack
	{
		get { return param != null ? param.elemAtk : 0; }
	}

	/// <summary>
	/// 武器種ごとの攻撃属性
	/// </summary>
	public Refer.WeaponAttribute WeaponAttribute
	{
		get
		{
			switch ( type )
			{
			case Refer.WeaponType.Sword:
			case Refer.WeaponType.DoubleSword:
				return Refer.WeaponAttribute.Slash;
			case Refer.WeaponType.Axe:
			case Refer.WeaponType.Glove:
				return Refer.WeaponAttribute.Beat;
			case Refer.WeaponType.Bow:
			case Refer.WeaponType.Spear:
			case Refer.WeaponType.RiderLance:
				return Refer.WeaponAttribute.Stab;
			case Refer.WeaponType.Rod:
				return Refer.WeaponAttribute.Magic;
			}
			return Refer.WeaponAttribute.None;
		}
	}

	/// <summary>
	/// Takes the parameters and loads the model of the weapon they name.
	/// </summary>
	public void SetupParameter( WeaponModel.Param sourceParam )
	{
		param = sourceParam;
		type = sourceParam.WeaponType;
		SetupModel( sourceParam.weaponId );
	}

	/// <summary>
	/// Creates the weapon model, and for double swords and gloves the left-hand model too.
	/// </summary>
	public void SetupModel( int id )
	{
		CleanupModel();
		weaponId = id;
		model = CreateModel( WeaponModel.GetModelPath( id, false ), out renderer, out shaderType1 );
		Refer.WeaponType weaponType = (Refer.WeaponType)( id / 10000 );
		if ( weaponType == Refer.WeaponType.DoubleSword || weaponType == Refer.WeaponType.Glove )
		{
			model2 = CreateModel( WeaponModel.GetModelPath( id, true ), out renderer2, out shaderType2 );
		}
		SetTrailActive( false );
	}

	private static GameObject CreateModel( string path, out Renderer modelRenderer, out GraphicsManager.ShaderType shaderType )
	{
		modelRenderer = null;
		shaderType = GraphicsManager.ShaderType.Diffuse;
		Object asset = Singleton<ResourceManager>.I.Load( path );
		if ( asset == null )
		{
			return null;
		}
		GameObject obj = Object.Instantiate( asset ) as GameObject;
		if ( obj == null )
		{
			return null;
		}
		modelRenderer = obj.GetComponentInChildren<Renderer>();
		if ( modelRenderer != null && Singleton<GraphicsManager>.I.IsToonRenderesMaterial( modelRenderer.sharedMaterial ) )
		{
			shaderType = GraphicsManager.ShaderType.Toon;
		}
		return obj;
	}

	public void CleanupModel()
	{
		if ( model != null )
		{
			Object.Destroy( model );
		}
		if ( model2 != null )
		{
			Object.Destroy( model2 );
		}
		model = null;
		model2 = null;
		renderer = null;
		renderer2 = null;
	}

	public void SetTrailActive( bool isActive )
	{
		m_TrailActive = isActive;
		UpdateTrail();
	}

	/// <summary>
	/// Keeps the trail objects of both models shown while the trail is on and hidden otherwise.
	/// </summary>
	public void UpdateTrail()
	{
		SetTrailObjectActive( model, m_TrailActive );
		SetTrailObjectActive( model2, m_TrailActive );
	}

	private static void SetTrailObjectActive( GameObject obj, bool isActive )
	{
		if ( obj == null )
		{
			return;
		}
		Transform trail = obj.transform.Find( TrailName );
		if ( trail != null && trail.gameObject.activeSelf != isActive )
		{
			trail.gameObject.SetActive( isActive );
		}
	}
}
