/// <summary>
/// 増援: no field of its own; only BaseModel's fields are read from the reply.
/// </summary>
public class ReinforcementModel : BaseModel
{
}
