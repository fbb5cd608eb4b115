/*
 * Maps string keys to loaded asset models, starting with an empty dictionary.
 */
using System.Collections.Generic;

public class AssetsModel : BaseModel
{
	public Dictionary<string,AssetModel>	results	= new Dictionary<string, AssetModel>();
}
