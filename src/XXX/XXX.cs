/*
 * Declares an empty model and one holding a list of GachaInfo records, each a flat set of name,
 * skill and numeric stat fields.
 */
using System.Collections.Generic;

namespace XXX
{
	public class HogeModel : BaseModel
	{
	}

	// ガチャモデル仮データ
	public class GachaModel : BaseModel
	{
		//発生モンスター情報
		public List<GachaInfo> gacha_info;
	}

	public class GachaInfo
	{
		public string chara_name;
		public string skill;
		public int evolution;
		public int rank;
		public int level;
		public int hp;
		public int attack;
		public int chara_type;
		public int chara_id;
	};
}
