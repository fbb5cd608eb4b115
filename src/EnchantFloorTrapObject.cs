/*
 * Enchant floor variant that counts each hit on the local player into the result's
 * placement-object damage total.
 */
using UnityEngine;

public class EnchantFloorTrapObject : EnchantFloorObject
{
	protected override void OnHitPlayer(Player player) {
		if (player == Singleton<CharacterManager>.I.myChara) {
			InGameManager.Result result = Singleton<InGameManager>.I.result;
			++result.TotalDamageNumFromPlacementObject;
		}
	}
}
