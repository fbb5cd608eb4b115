/*
 * Collects present ids, kept as strings, for a receive request; the list starts empty.
 */
using System.Collections.Generic;

public class PresentReceiveSendParam
{
	public List<string> ids = new List<string>();
}
