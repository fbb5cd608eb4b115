/*
 * Holds a player's full state: profile, status, stock cards, weapons and items, decks, town and
 * crusade data. RefreshDecks links each deck unit to the stock card and weapon with matching ids.
 * GetHeroUnit depends on those links to find a unit by card id. CurrentDeck picks a deck through
 * the saved deck number in GlobalDataManager and repairs that number when it is out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerModel : BaseModel
{
	public PlayerModel.Param result;

	[Serializable]
	public class Param
	{
		public UserInfoModel.Param info = new UserInfoModel.Param();

		public UserStatusModel.Param status = new UserStatusModel.Param();

		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();

		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();

		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();

		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();

		public List<CardModel.Param> stockCards = new List<CardModel.Param>();

		public List<WeaponModel.Param> stockWeapons = new List<WeaponModel.Param>();

		public List<ItemModel.Param> stockItems = new List<ItemModel.Param>();

		public List<DeckModel.Param> decks = new List<DeckModel.Param>();

		public TownModel.Param town = new TownModel.Param();

		public List<CrusadeCardModel> crusadeCards = new List<CrusadeCardModel>();

		public List<CrusadeDeckModel> crusadeDeck = new List<CrusadeDeckModel>();

		public List<CrusadeWeaponModel> crusadeWeapons = new List<CrusadeWeaponModel>();

		public bool IsEnableWeaponSkill
		{
			get
			{
				return this.status.isWeaponSkillOpen;
			}
		}

		public bool IsEnableWeaponTrade
		{
			get
			{
				return this.status.isWeaponTradeOpen;
			}
		}

		/// <summary>
		/// Relinks every unit in every deck to card and weapon objects from stockCards and
		/// stockWeapons, matched by ucId and UwId. A unit with no match gets null, so running this
		/// before the stock lists are filled clears the links. Each lookup is a linear scan, so the
		/// cost grows with units times stock size.
		/// </summary>
		public void RefreshDecks()
		{
			List<DeckModel.Param>.Enumerator enumerator = this.decks.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DeckModel.Param current = enumerator.Current;
				List<UnitModel.Param>.Enumerator enumerator2 = current.units.GetEnumerator();
				try
				{
					while (enumerator2.MoveNext())
					{
						UnitModel.Param unit = enumerator2.Current;
						unit.Card = this.stockCards.Where((CardModel.Param c) => c.ucId == unit.ucId).FirstOrDefault<CardModel.Param>();
						unit.Weapon = this.stockWeapons.Where((WeaponModel.Param w) => w.uwId == unit.UwId).FirstOrDefault<WeaponModel.Param>();
						unit.TownParam = unit.TownParam;
					}
				}
				finally
				{
					((IDisposable)enumerator2).Dispose();
				}
			}
		}

		/// <summary>
		/// Returns null when decks is null or empty. An out-of-range saved deck number is written
		/// back as 0: with three decks and deckNo 5, deckNo becomes 0 and decks[0] is returned.
		/// </summary>
		public DeckModel.Param CurrentDeck
		{
			get
			{
				if (this.decks == null || this.decks.Count <= 0)
				{
					return null;
				}
				int deckIndex = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo;
				if (deckIndex < 0 || deckIndex >= this.decks.Count)
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = (deckIndex = 0);
				}
				return this.decks[deckIndex];
			}
		}

		/// <summary>
		/// Scans decks in list order and returns the first unit whose Card has the fixed card id,
		/// or null. A unit whose Card is still null, as before RefreshDecks, never matches.
		/// </summary>
		public UnitModel.Param GetHeroUnit()
		{
			List<DeckModel.Param>.Enumerator enumerator = this.decks.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DeckModel.Param current = enumerator.Current;
				UnitModel.Param param = current.units.Find((UnitModel.Param o) => o.Card != null && o.Card.cardId == 10100000);
				if (param != null)
				{
					return param;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns num from the first stock entry with this item id, or 0 when none matches; later
		/// duplicates are ignored. Each entry checked up to the match is written to the Unity log.
		/// </summary>
		public int GetStockItemNum(int iId)
		{
			int heldCount = 0;
			foreach (ItemModel.Param item in this.stockItems)
			{
				Debug.Log("!!!!!!!!!!!:" + item.iId);
				if (item.iId == iId)
				{
					heldCount = item.num;
					break;
				}
			}
			return heldCount;
		}
	}
}
