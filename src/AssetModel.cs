/*
 * Pairs a loaded Unity asset with the asset bundle it came from, and groups static helpers that
 * build asset path strings from ids or names. Each helper fills a format template, where D4 and D8
 * pad integers with zeros to four or eight digits. Many id-based paths also take their folder from
 * the id divided by 10000. The helpers hold no state and can be called in any order; only
 * UnloadAssetBundle touches the instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AssetModel : BaseModel
{
	/// <summary>Unity Asset</summary>
	public Object		asset		= null;

	/// <summary>Unity AssetBundle</summary>
	public AssetBundle	assetBundle	= null;

	/// <summary>Unload AssetBundle</summary>
	public void UnloadAssetBundle( bool unloadAllLoadedObjects )
	{
		// Does nothing when no bundle was attached, so it may be called on a model that holds only
		// an asset.
		if ( assetBundle != null )
		{
			// Passing true also destroys objects already loaded from the bundle, which can leave
			// the asset field referring to a destroyed object; false keeps them alive.
			assetBundle.Unload( unloadAllLoadedObjects );
		}
	}


	/// <summary>ステージデータ保存先パス取得処理</summary>
	public static class StageData
	{
		/// <summary>
		/// The stage index is padded to eight digits, so 42 gives Stage/00000042.asset.
		/// </summary>
		const string AssetPath = "Stage/{0:D8}.asset";
		public static string GetAssetPath( int stageDataIndex )
		{
			return string.Format( AssetPath, stageDataIndex );
		}
	}


	/// <summary>ステージ配置データ保存先パス取得処理</summary>
	public static class FieldTable
	{
		const string AssetPath = "FieldTable/{0:D8}.txt";
		public static string GetAssetPath( int stageDataIndex )
		{
			return string.Format( AssetPath, stageDataIndex );
		}
	}


	/// <summary>ステージマップチップ保存先パス取得処理</summary>
	public static class MapChip
	{
		/// <summary>
		/// The common index is padded to four digits, so 3 gives MapChip/3d/0003_common, with no
		/// file extension.
		/// </summary>
		const string CommonPrefabAssetPath = "MapChip/3d/{0:D4}_common";
		public static string GetCommonAssetPath( int mapchipCommonIndex )
		{
			return string.Format( CommonPrefabAssetPath, mapchipCommonIndex );
		}

		/// <summary>
		/// Derives a flat name by replacing every slash with an underscore, so 3 gives
		/// MapChip_3d_0003_common.
		/// </summary>
		public static string GetCommonAssetName( int mapchipCommonIndex )
		{
			return GetCommonAssetPath(mapchipCommonIndex).Replace("/","_");
		}

		const string PrefabAssetPath = "MapChip/3d/{0:D4}/Models/mdl_bg_{1:D8}.fbx";
		public static string GetPrefabAssetPath( int mapchipIndex )
		{
			// The folder is the index divided by 10000: 1230045 gives folder 0123 and file
			// mdl_bg_01230045.fbx.
			return string.Format( PrefabAssetPath, mapchipIndex / 10000, mapchipIndex );
		}

		const string AttributeTexturePath = "MapChip/3d/{0:D4}/AttributeTextures/tex_attr_{1:D8}.png";
		public static string GetAttributeTextureAssetPath( int mapchipIndex )
		{
			// Uses the same folder rule as the model path, so chip 1230045 looks in
			// MapChip/3d/0123/AttributeTextures.
			return string.Format( AttributeTexturePath, mapchipIndex / 10000, mapchipIndex );
		}

		const string MiniMapTexturePath = "MapChip/3d/{0:D4}/MiniMapTextures/tex_mini_{1:D8}.png";
		public static string GetMiniMapTextureAssetPath( int mapchipIndex )
		{
			return string.Format( MiniMapTexturePath, mapchipIndex / 10000, mapchipIndex );
		}

		const string MiniMapLineTexturePath = "MapChip/3d/{0:D4}/MiniMapTextures/tex_mini_{1:D8}_a.png";
		public static string GetMiniMapLineTextureAssetPath( int mapchipIndex )
		{
			// The _a suffix is the only difference from the minimap texture path.
			return string.Format( MiniMapLineTexturePath, mapchipIndex / 10000, mapchipIndex );
		}
	}


	/// <summary>フィールドテーブル用マップモデル保存先パス取得処理</summary>
	public static class MapModel
	{
		/// <summary>
		/// Map model names are inserted as given, with no padding or checking, so the caller must
		/// pass the exact file stem.
		/// </summary>
		const string PrefabAssetPath = "FieldTable/Model/Models/{0}.fbx";
		public static string GetPrefabAssetPath( string mapModelName )
		{
			return string.Format( PrefabAssetPath, mapModelName );
		}
		
		const string AttributeTexturePath = "FieldTable/Model/AttributeTextures/tex_attr_{0}.png";
		public static string GetAttributeTextureAssetPath( string mapModelName )
		{
			return string.Format( AttributeTexturePath, mapModelName );
		}
		
		const string MiniMapTexturePath = "FieldTable/Model/MiniMapTextures/tex_mini_{0}.png";
		public static string GetMiniMapTextureAssetPath( string mapModelName )
		{
			return string.Format( MiniMapTexturePath, mapModelName );
		}
		
		const string MiniMapLineTexturePath = "FieldTable/Model/MiniMapTextures/tex_mini_{0}_a.png";
		public static string GetMiniMapLineTextureAssetPath( string mapModelName )
		{
			return string.Format( MiniMapLineTexturePath, mapModelName );
		}
	}


	/// <summary>ステージ配置オブジェクト保存先パス取得処理</summary>
	public static class PlacementObject
	{
		const string PrefabAssetPath = "StagePlacementObject/{0:D4}/Prefabs/obj_{1:D8}.prefab";
		public static string GetPrefabAssetPath( int mapchipIndex )
		{
			// Uses the same folder-by-10000 rule as map chips: 20001 gives
			// StagePlacementObject/0002/Prefabs/obj_00020001.prefab.
			return string.Format( PrefabAssetPath, mapchipIndex / 10000, mapchipIndex );
		}
	}

	/// <summary>バイナリデータ保存先パス取得処理</summary>
	public static class Data
	{
		const string BytesPath = "Data/{0}.bytes";
		public static string GetBytesAssetPath( string name )
		{
			// Replace substitutes the name first, and the result is then run through
			// string.Format, so a plain name like config gives Data/config.bytes.
			return string.Format( BytesPath.Replace("{0}", name), name );
		}
	}


	/// <summary>Monster保存先パス取得処理</summary>
	public static class Monster
	{
		/// <summary>
		/// The prefab path uses the exact monster id, unlike the motion path below, which rounds
		/// it.
		/// </summary>
		const string PrefabAssetPath = "Character/Prefabs/Monster/mns_{0:D8}.prefab";
		public static string GetAssetPath( int monsterId )
		{
			return string.Format( PrefabAssetPath, monsterId );
		}
		
		const string MotionAssetPath = "Character/Models/Monster/{0:D8}/Animations/"+"{1}.anim";
		public static string GetMotionAssetPath( int monsterId, string animationName )
		{
			// Replace splices in the animation name first. Only {0} is left to format, and it gets
			// the id rounded down to a multiple of ten, so the trailing 1 fills no placeholder.
			// For example, id 10000123 with idle gives
			// Character/Models/Monster/10000120/Animations/idle.anim, so ids 10000120 to 10000129
			// share one animation folder.
			return string.Format( MotionAssetPath.Replace("{1}",animationName), monsterId/10*10, 1 );
		}
	}


	/// <summary>エフェクト(ef_########)保存先パス取得処理</summary>
	public static class Effect
	{
		const string PrefabAssetPath = "Effect/ef_{0:D8}.prefab";
		public static string GetAssetPath( int effectId )
		{
			return string.Format( PrefabAssetPath, effectId );
		}

		public static string GetUnionAssetPath()
		{
			// Returns the fixed folder name Effect, because formatting a literal with no
			// placeholders leaves it unchanged.
			return	string.Format( "Effect" );
		}
	}


	/// <summary>ソウルボード保存先パス取得処理</summary>
	public static class SoulBoard
	{
		const string PrefabAssetPath = "SoulBoard/Prefabs/{0}.prefab";
		public static string GetAssetPath( string assetName )
		{
			// Uses Replace instead of string.Format, so the asset name is inserted literally even
			// if it contains braces.
			return PrefabAssetPath.Replace("{0}",assetName);
		}
		
	}


	/// <summary>武器弾保存先パス取得処理</summary>
	public static class WeaponBullet
	{
		const string PrefabAssetPath = "WeaponBullet/Prefabs/wep_blt_{0:D8}.prefab";
		public static string GetAssetPath( int id )
		{
			// The id is padded to eight digits, so 7 gives
			// WeaponBullet/Prefabs/wep_blt_00000007.prefab.
			string path = string.Format( PrefabAssetPath, id );
			return path;
		}
		
		public static string GetUnionAssetPath()
		{
			return	string.Format( "WeaponBullet/Prefabs" );
		}
	}


	public static class List
	{
		public static class BulkDownload
		{
			public static string GetStartupAssetPath()
			{
				// A fixed path that takes no id or name.
				return	"List/BulkDownload/Startup_v3.txt";
			}
		}
	}
	

	/// <summary>エピックモンスター武器保存先パス取得処理</summary>
	public static class EpicMonster
	{
		const string PrefabAssetWeapon = "EpicMonster/Weapon/epic_wep_{0}.prefab";
		public static string GetWeaponAssetPath( int weaponId )
		{
			// Unlike most helpers here, this template has no padding, so weapon 5 gives
			// EpicMonster/Weapon/epic_wep_5.prefab.
			return string.Format( PrefabAssetWeapon, weaponId );
		}

		const string PrefabAssetMapEffect = "EpicMonster/MapEffect/epic_mapeff_{0}.prefab";
		public static string GetMapEffectAssetPath( int epicId )
		{
			// Also unpadded, so epic id 12 gives EpicMonster/MapEffect/epic_mapeff_12.prefab.
			return string.Format( PrefabAssetMapEffect, epicId );
		}
	}
}
