/*
 * Request fields: page, type and mission ids, with the id list starting empty.
 */
using System.Collections.Generic;

public class TownMissionCompleteSendParam
{
	public	int					page;
	public	int					type;
	public	List<string>		ids = new List<string>();
}
