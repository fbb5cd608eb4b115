/// <summary>
/// SP回復量の数字 (2D). Shown as the heal font is; the shown value adds up while it is on screen
/// (the caller passes value plus the new heal).
/// </summary>
public class SpHealFont : HealFont
{
}
