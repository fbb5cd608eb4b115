/*
 * Lists per-SNS login rewards and finds one by SNS type.
 */
using System;

public class UserSnsInfoModel : BaseModel {
	public enum SNS_TYPE {
		FACEBOOK = 1,
	}
	public class SnsLoginReward : EliteReward {}
	public class SnsInfo {
		public int snsType;
		public SNS_TYPE SnsType {
			get { return (SNS_TYPE)snsType; }
		}
		public SnsLoginReward[] rewards;
	}
	public class Param {
		public SnsInfo[] infoList;
		/// <summary>
		/// Array.Find returns null when no entry matches. A null infoList makes it throw
		/// ArgumentNullException.
		/// </summary>
		public SnsInfo GetSnsInfoForType(SNS_TYPE snsType) {
			return Array.Find(infoList, info => info.snsType == (int)snsType);
		}
	}
	public UserSnsInfoModel.Param result = new UserSnsInfoModel.Param();
	public static string URL = "ajax/user/snsinfo";
}
