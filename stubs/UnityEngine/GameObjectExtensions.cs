// Stand-in for the Unity engine: the game names GameObject.SetActive's parameter both 'value' and
// 'is_active'; this extension takes the second name and calls the instance method.
namespace UnityEngine
{
	public static class GameObjectExtensions
	{
		public static void SetActive(this GameObject go, bool is_active)
		{
			go.SetActive(value: is_active);
		}
	}
}
