using UnityEngine;

/// <summary>
/// チュートリアルステップログ用パラメータ 
/// </summary>
public class TutorialStepLogSendParam
{
    /// <summary>
    /// The tutorial step number to log.
    /// </summary>
    public int step;
}
