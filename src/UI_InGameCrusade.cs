/*
 * Shows the crusade score in a label and keeps it in step with the manager's CrusadePoint. Setting
 * Score stores the value in the manager first, then writes it with group separators. Reading Score
 * parses the label back and accepts those separators. Init and AddScore both assign the value they
 * are given.
 */
using UnityEngine;

public class UI_InGameCrusade : MonoBehaviour
{
    [SerializeField]
    private UILabel scoreLabel;

    public int Score
    {
        get { return int.Parse(scoreLabel.text, System.Globalization.NumberStyles.AllowThousands); }
        set
        {
            Singleton<InGameManager>.I.CrusadePoint = value;
            scoreLabel.text = string.Format("{0:#,0}", Singleton<InGameManager>.I.CrusadePoint);
        }
    }

    public GameObject scoreObj
    {
        get
        {
            return scoreLabel.gameObject;
        }
    }

    public void Init( int defaultScore = 0 )
    {
        Score = defaultScore;
    }

    public void AddScore(int score)
    {
        Score = score;
    }

}
