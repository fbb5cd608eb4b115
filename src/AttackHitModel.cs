/*
 * Reply for an attack hit, whose result stays null until the server fills it.
 */
using UnityEngine;

using JsonFx.Serialization;

public class AttackHitModel : BaseModel
{
	public class	Param {
		public int		id		= 0;
		public float	value	= 0.0f;
		public bool		isValue	= false;
	}

	public Param		result	=	null;
}
