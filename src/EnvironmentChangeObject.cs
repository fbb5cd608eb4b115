/*
 * At start, reads the current stage's time zone and, for evening, night, dark or Fushigi,
 * activates an env_night child when one exists.
 */
using UnityEngine;

public class EnvironmentChangeObject : PlacementObject
{
	[SerializeField]
	private Refer.TimeZone timeZone;

	protected override void Start()
	{
		base.Start();

		timeZone = Singleton<StageManager>.I.CurrentStage.map.TimeZone1;
		if(Singleton<InGameManager>.I.IsHardMode()) {
			timeZone = Singleton<StageManager>.I.CurrentStage.map.TimeZone1;
		}

		// All other time zones leave the object as placed.
		switch (timeZone) {
		case Refer.TimeZone.Evening:
		case Refer.TimeZone.Night:
		case Refer.TimeZone.Dark:
		case Refer.TimeZone.Fushigi:
			Transform night = myTransform.Find ("env_night");
			if (night != null) {
				night.gameObject.SetActive(true);
			}
			break;
		default:
			break;
		}

	}
}
