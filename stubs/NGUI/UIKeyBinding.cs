// Stand-in for NGUI (UIKeyBinding): whether a bound key (the back key) was pressed; no keys here, so never.
public class UIKeyBinding
{
	public static bool isExecuted;
}
