// Stand-in for the Unity engine (UnityEngine.LayerMask): layer bits, and the layer names of the game's project settings.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Index = layer number. 0..5 are the engine's own layers; from 8 on, the layers the game names.
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Friend", "Monster", "PlayerAction", "MonsterAction", "Stage", "StageObject", "BreakableStageObject",
			"StageAction", "StageCharaHit", "HitStageOnly", "CharacterPusher", "SystemGUI", "WCAT_UI", "TutorialFinger", "",
			"", "", "", "", "", "", "", "",
		};

		int mask;

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }

		// -1 for a name that is no layer.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return System.Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= names.Length) return string.Empty;
			return names[layer];
		}
	}
}
