/*
 * Static URL for the step log; Param has no fields, and result starts null.
 */
using UnityEngine;

public class TutorialStepLogModel : BaseModel
{
	public static string URL = "ajax/user/tutorialsteplog";

	public class Param
	{
	}
	public Param result;
}
