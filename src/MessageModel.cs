/*
 * Carries one page of messages plus the highest page number; result and its list start empty, not
 * null.
 */
using System;
using System.Collections.Generic;

public class MessageModel : BaseModel
{
	public MessageModel.Param result = new MessageModel.Param();

	[Serializable]
	public class Param
	{
		public int pageNumMax;

		public List<MessageInfo> messageInfoList = new List<MessageInfo>();
	}
}
