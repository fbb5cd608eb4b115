using UnityEngine;

public class MagicBulletController : BulletController
{
}
