// Stand-in for NGUI (UIScrollBar): a scroll bar the game only holds.
public class UIScrollBar : UIProgressBar
{
}
