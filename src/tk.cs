/// <summary>
/// A value with its index, as LINQ's Select((v, i) => ...) pairs them.
/// </summary>
public class tk<T1, T2>
{
	public T1 v;
	public T2 i;

	public tk(T1 v, T2 i)
	{
		this.v = v;
		this.i = i;
	}
}
