/*
 * Describes one present as a type code plus a comma-separated val string whose layout depends on
 * the type. Each getter splits val again on every read and takes the field for its type. It
 * returns -1, 1 or an empty string when the type does not apply or parsing fails. Card getters
 * read the id first and the rarity second. Weapon getters read the id, then the level, then the
 * rarity. Item getters read the id, then the count.
 */
using System;

public class PresentModel : BaseModel
{
	public class Param : IPresentItemInfo
	{
		public enum TypeIndex
		{
			Card = 1,
			Gold,
			Eather,
			Mate,
			Crystal,
			Weapon,
			Building,
			Item,
			Soul,
			Exp,
			Sum,
			Elite = 100
		}

		public string id = 0.ToString();

		public int type;

		public string name = string.Empty;

		public string comment = string.Empty;

		public string timeInfo = string.Empty;

		public string expire = string.Empty;

		public string val = 0.ToString();

		/// <summary>
		/// Parses id on every read, so a non-numeric or negative id makes ulong.Parse throw; the
		/// default "0" gives 0.
		/// </summary>
		public ulong Id
		{
			get
			{
				return ulong.Parse(this.id);
			}
			set
			{
				this.id = value.ToString();
			}
		}

		public PresentModel.Param.TypeIndex PresentType
		{
			get
			{
				return (PresentModel.Param.TypeIndex)this.type;
			}
			set
			{
				this.type = (int)value;
			}
		}

		/// <summary>
		/// Card, Weapon and Building presents count as 1. Item reads the second field, so val
		/// "40,3" gives 3. Other types parse the whole of val, so Gold with val "500" gives 500.
		/// Any parse failure or missing field falls through to 1.
		/// </summary>
		public int Num
		{
			get
			{
				switch (this.PresentType)
				{
				case PresentModel.Param.TypeIndex.Card:
				case PresentModel.Param.TypeIndex.Weapon:
				case PresentModel.Param.TypeIndex.Building:
					break;
				case PresentModel.Param.TypeIndex.Item:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (fields.Length > 1 && int.TryParse(fields[1], out result))
					{
						return result;
					}
					break;
				}
				default:
				{
					int result2 = 0;
					if (int.TryParse(this.val, out result2))
					{
						return result2;
					}
					break;
				}
				}
				return 1;
			}
		}

		/// <summary>
		/// Card reads the second field and Weapon the third, so weapon val "12,5,4" gives rarity 4.
		/// Other types, or a field that does not parse, give -1.
		/// </summary>
		public int Rarity
		{
			get
			{
				switch (this.PresentType)
				{
				case PresentModel.Param.TypeIndex.Card:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (int.TryParse(fields[1], out result))
					{
						return result;
					}
					break;
				}
				case PresentModel.Param.TypeIndex.Weapon:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result2 = 0;
					if (int.TryParse(fields[2], out result2))
					{
						return result2;
					}
					break;
				}
				}
				return -1;
			}
		}

		/// <summary>
		/// cId, wId and iId each parse the first field only when the type matches, and otherwise
		/// give -1. For example, card val "12,5" gives cId 12 and wId -1.
		/// </summary>
		public int cId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Card)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (int.TryParse(fields[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		public int wId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Weapon)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (int.TryParse(fields[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		public int iId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Item)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (int.TryParse(fields[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Returns the second field unparsed for a Building present; gives empty when the type
		/// differs or val has no comma.
		/// </summary>
		public string buildingModelId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Building)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					if (fields.Length > 1)
					{
						return fields[1];
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Weapon level is the second field, so val "12,5,4" gives 5; any other type, or a missing
		/// or unparsable field, gives -1.
		/// </summary>
		public int Level
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Weapon)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (fields.Length > 1 && int.TryParse(fields[1], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}
	}

	public PresentModel.Param result = new PresentModel.Param();
}
