/*
 * Holds a fixed list of asset paths and reports whether a given path is exactly one of them; the
 * match is an exact, case-sensitive string comparison, so an entry like Sound/SE matches only that
 * string, not paths beneath it.
 */
using UnityEngine;

public class LargeAssetFileDefine {

	public static string[] Files = {
		"OutGame/MyRoom/myroom.prefab",
		"Sound/SE",
		"Effect",
		"OutGame/Opening/Opening.prefab",
		"Area/001/map.png",
		"OutGame/WeaponGacha/Prefabs/bukigacha.prefab",
		"OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab",
		"CutScene/Prefabs/CutScene_0001.prefab",
		"Town/Prefabs/mdl_obj_9000_sky.prefab",
	};

	public static bool IsLargeFile(string path)
	{
		foreach (string file in Files) {
			if (file.Equals(path)) {
				return true;
			}
		}

		return false;
	}
}
