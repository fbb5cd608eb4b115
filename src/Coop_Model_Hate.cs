using System.Collections.Generic;

/// <summary>
/// ヘイトの通信モデル: a character's whole hate list. Each entry travels as the stage object id of
/// the hated object with its two amounts; reading HateMap finds the objects again on the
/// receiver (entries whose object is not there are left out).
/// </summary>
public class Coop_Model_Hate : Coop_Model_Base
{
	public class Entry
	{
		public int id;				//!< ステージオブジェクトID
		public float v;				//!< Volatilization
		public float a;				//!< Accumulation
	}

	public List<Entry> hm = new List<Entry>();

	public Coop_Model_Hate()
	{
		packet_type = PACKET_TYPE.HATE;
	}

	public List<Character.HateWrapper> HateMap
	{
		get
		{
			List<Character.HateWrapper> map = new List<Character.HateWrapper>();
			foreach (Entry e in hm)
			{
				StageObject key = Singleton<StageManager>.IsValid() ? Singleton<StageManager>.I.GetStageObject(e.id) : null;
				if (key == null)
				{
					continue;
				}
				Hate hate = new Hate();
				hate.Volatilization = e.v;
				hate.Accumulation = e.a;
				map.Add(new Character.HateWrapper(key, hate));
			}
			return map;
		}
		set
		{
			hm.Clear();
			foreach (Character.HateWrapper w in value)
			{
				if (w.Key == null || !Singleton<StageManager>.IsValid())
				{
					continue;
				}
				Entry e = new Entry();
				e.id = Singleton<StageManager>.I.GetStageObjectId(w.Key);
				e.v = w.Value.Volatilization;
				e.a = w.Value.Accumulation;
				hm.Add(e);
			}
		}
	}
}
