/// <summary>
/// スキルBAN状態異常
/// </summary>
public class CharacterStatusSkillBan : CharacterStatus
{



    public override void Setup(Character owner, AttackTable.HitData hit)
    {   
        // Effect 636; the owner is sent to idle as soon as the ban is applied.
        base.Setup(owner, hit, 636);
        statusId = Refer.Status.SkillBan;

        owner.Idle();
    }

    protected override void Start()
	{
		base.Start ();

        // The controller UI is refreshed both when the ban starts and when it is destroyed, so it
        // reflects the ban turning on and off; non-user controllers are skipped.
        UserController controller = owner.controller as UserController;
        if (null != controller)
        {
            controller.UpdatePunicon();
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UserController controller = owner.controller as UserController;
        if (null != controller)
        {
            controller.UpdatePunicon();
        }
    }
}
