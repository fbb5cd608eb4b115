// The host's part: it stands where the Unity player would start the boot scene.
public static class Program
{
	public static int Main(string[] args)
	{
		System.Console.WriteLine("The boot scene is not built yet: see README.md.");
		return 0;
	}
}
