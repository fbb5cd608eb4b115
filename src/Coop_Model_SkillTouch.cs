/// <summary>
/// スキル中のタップの通信モデル. Version 1 carries no invalid time, version 2 does.
/// </summary>
public class Coop_Model_SkillTouch : Coop_Model_Base
{
	public int index;				//!< タップの番号
	public float invalidTime;		//!< 受付を延ばす時間 (秒)
	public int version;

	public Coop_Model_SkillTouch()
	{
		packet_type = PACKET_TYPE.SKILL_TOUCH;
	}
}
