/*
 * Builds a building confirmation title and stacks it vertically. Setup writes the title, places
 * this element at the caller's running Y coordinate, then lowers that coordinate by this element's
 * height so the next element goes below it.
 */
using UnityEngine;

public class UI_BuildingConfirmTitle : MonoBehaviour
{
	[SerializeField]
	private UISprite bgSprite;

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UIButton closeButton;

    public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool isLevelUp)
    {
        gameObject.SetActive(true);
        // Decorations show only the name. Other categories append a level: with bLevel 3, a
        // level-up reads "(<level text>2 → 3)" and otherwise "(<level text>3)".
        if (data.category == BuildingModel.kCategoryDecoration)
        {
            titleLabel.text = data.name;
        }
        else
        {
            if (isLevelUp)
            {
                titleLabel.text = data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + (info.bLevel - 1) + " → " + info.bLevel + ")";
            }
            else
            {
                titleLabel.text = data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + info.bLevel + ")";
            }
        }
        Vector3 pos = transform.localPosition;
        pos.y = posY;
        transform.localPosition = pos;

        // posY is passed by ref, so the caller's layout cursor moves down by this title's height.
        posY -= GetHeight(data, info);
    }

    public string GetTitle()
    {
        return titleLabel.text;
    }

    public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info)
    {
        // The height is the background sprite height plus a fixed 42-unit margin.
        int height = bgSprite.height + 42;
        return height;
    }
}
