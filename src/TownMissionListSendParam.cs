/// <summary>
/// Request fields for page, log retrieval and reward type.
/// </summary>
public class TownMissionListSendParam
{
	public	int						page;			// 何ページ目か
	public	bool					isLog;			// ログ取得もするか
	public	int						type;			// 報酬の種類、0:なにもない、1:カード、2:金、3:エーテル、4:メイト、5:クリスタル、6:武器、7:建物
}
