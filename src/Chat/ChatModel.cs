/*
 * Wraps a list of chat entries under param as a BaseModel result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Chat
{
	public class ChatModel : BaseModel
	{
		public ChatModel.Param param;

		public class Param
		{
			public List<ChatInfo> chatInfo;
		}
	}
}
