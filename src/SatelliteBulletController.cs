using UnityEngine;

public class SatelliteBulletController : BulletController
{
}
