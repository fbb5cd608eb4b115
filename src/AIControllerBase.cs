/*
 * Gives an AI-driven character its runtime controller and fills its hate map from what its sensor
 * sees. SetupAIController reuses or adds an AIRuntimeController on the owner's object and hands it
 * the AI asset, which is either passed in or loaded from Resources by path. The sensor step
 * gathers other-team characters only while the state is MOVE or ACTION. UpdateHate then adds the
 * living, non-stealthed enemies not already in the hate map before the base hate update runs. When
 * a character off the user's team goes from an empty hate map to a non-empty one, an exclamation
 * mark is shown.
 */
using System;

using UnityEngine;

public class AIControllerBase : ControllerBase
{
    public AIRuntimeController aiRuntimeController;
    /// <summary>
    /// When false, UpdateHate adds nobody new from the sensor area, but the base hate update still
    /// runs.
    /// </summary>
    private bool isActive = true;

    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public AIControllerBase()
    {
    }

    public void SetupAIController(AISystem.AIController aic = null)
    {
        // Setup happens once: after a runtime controller is set, later calls do nothing, even with
        // a different asset.
        if (aiRuntimeController == null)
        {
            aiRuntimeController = owner.gameObject.GetComponent<AIRuntimeController>();

            if (null == aiRuntimeController)
            {
                aiRuntimeController = owner.gameObject.AddComponent<AIRuntimeController>();
            }

            aiRuntimeController.originalController = aic;

            aiRuntimeController.SetAIController();
        }
    }

    public void SetupAIController(string path)
    {
        AISystem.AIController aic = null;
        // Asked by type, so a missing asset gives an empty AI (the default behaviour) rather than
        // another kind of placeholder object.
        aic = (AISystem.AIController)UnityEngine.Resources.Load(path, typeof(AISystem.AIController));
        // A missing or wrong-typed asset only logs an error, and the character is left without a
        // runtime controller.
        if (null == aic)
        {
            Debug.LogError("Laod Failed! AISystemObject : " + path);
            return;
        }

        SetupAIController(aic);
    }

    protected override void UpdateSensorInside()
    {
        if (owner.SensorArea == null)
        {
            return;
        }


        // In other states insideCharacters is not reassigned, so UpdateHate keeps working on the
        // last list gathered.
        var state = owner.StateContext.CurrentState;
        switch (state.GetID())
        {
            // 戦闘中のみ
            case (int)AIState.ID.MOVE:
            case (int)AIState.ID.ACTION:
                insideCharacters = owner.SensorArea.GetCharactersInside(owner.SensorArea.FilterOtherTeamId);
                break;

            default:
                break;
        }
    }

    protected override void UpdateHate()
    {
        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
        // Any delta at or below the floor, including zero or negative, is raised to 0.000001
        // before AddHate uses it.
        if (deltaTime <= 0.000001f)
        {
            // Pause時などに、DeltaTimeが極小になる場合の回避処理
            deltaTime = 0.000001f;
        }
        // Taken before any additions and before the base update, so the check below sees whether
        // the map was empty at the start of this frame.
        int hateCountNum = owner.HateMap.Count;

        if (isActive && insideCharacters.Count > 0)
        {
            //
            // 範囲内のキャラクターから自分が表示しているチームの敵を選択
            //
            foreach (var other in insideCharacters)
            {
                if (other == null)
                {
                    continue;
                }

                // 死んでいる相手は除外
                if (other.IsDead())
                {
                    continue;
                }

                // 自分自身は除外
                if (other == owner)
                {
                    continue;
                }

                // すでに敵対可能リストにいる場合は除外
                if (owner.ContainsHateMap(other))
                {
                    continue;
                }

                // ステルス状態の相手は除外
                if (other.GetStatus(Refer.Status.Stealth) != null)
                {
                    continue;
                }

                // チームの関係に敵となっているか判定
                if (!owner.IsMatchedRerationShip(other, Relationship.Type.Enemy))
                {
                    continue;
                }

                // 敵対可能リストに追加
                owner.AddHate(other, 0f, deltaTime);
            }
        }

        base.UpdateHate();

		if (hateCountNum == 0)
        {
	        // Example: a monster with an empty map sees its first enemy this frame, so the count
	        // goes from 0 to 1 and the mark shows once.
	        if (owner.HateMap.Count > 0 && owner.TeamID != Singleton<InGameManager>.I.UserTeamId)
	        {
	            owner.ShowExplamationMark();
	        }
		}
    }

    public override void OnIdle()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.InvokeIdle();
        }
    }
}
