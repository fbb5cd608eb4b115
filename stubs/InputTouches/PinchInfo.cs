// Stand-in for the InputTouches plugin (PinchInfo): how far two fingers moved apart (negative: together).
public class PinchInfo
{
	public float magnitude;
}
