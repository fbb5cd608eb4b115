/// <summary>
/// クエスト失敗の通知 (the room owner tells everyone, dest_object_id 1000).
/// </summary>
public class Coop_Model_FailQuest : Coop_Model_Base
{
	public Coop_Model_FailQuest()
	{
		packet_type = PACKET_TYPE.FAIL_QUEST;
	}
}
