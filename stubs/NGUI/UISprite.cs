// Stand-in for NGUI (UISprite): keeps the sprite name and fill the game sets and reads; draws nothing.
public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}
