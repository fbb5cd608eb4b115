/*
 * Holds one chat entry: speaker fields, message text and int date and talking values.
 */
using UnityEngine;

namespace Chat
{
	[SerializeField]
	public class ChatInfo
	{
		public int LeaderChara;

		public string Name;

		public string Message;

		public int Level;

		public int Date;

		public int Talking;
	}
}
