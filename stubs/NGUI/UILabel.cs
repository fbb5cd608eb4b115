// Stand-in for NGUI (UILabel): keeps the text, font and colour the game sets and reads; draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ResizeHeight,
	}

	public UIFont bitmapFont;
	public int fontSize = 16;
	public Overflow overflowMethod = Overflow.ShrinkContent;

	private string m_Text = string.Empty;

	public string text
	{
		get { return m_Text; }
		set
		{
			m_Text = value ?? string.Empty;
			// with no glyphs to measure, a line is fontSize high
			if (overflowMethod == Overflow.ResizeHeight) {
				height = m_Text.Split('\n').Length * fontSize;
			}
		}
	}
}
