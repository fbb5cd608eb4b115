/*
 * Defines the action contract that a Character drives through Start, Update and IsEnd. Each action
 * keeps its parent character. The attack action ends through a check on a child transform, and the
 * wait action ends at once.
 */
using UnityEngine;

public abstract class CharacterAction
{
    protected Character _parent;

    protected CharacterAction(Character parent) { this._parent = parent; }
    public abstract void Start();
    public abstract void Update();
    public abstract bool IsEnd();
}

// 攻撃
public class CharacterAction_Attack : CharacterAction
{
    public Character target = null;
    public bool isResume;

    public CharacterAction_Attack(Character parent) : base(parent)
    {

    }
    public override void Start()
    {

    }

    public override void Update()
    {

    }

    public override bool IsEnd()
    {
        // The attack counts as finished only when the parent's transform has no child named
        // AttackEffect. While that child exists, IsEnd returns false.
        return _parent.myTransform.FindChild("AttackEffect") == null;
    }
}

// 待機
class CharacterAction_Wait : CharacterAction
{
    public CharacterAction_Wait(Character parent) : base(parent) { }
    public override void Start() { }
    public override void Update() { }
    /// <summary>
    /// Waiting ends at once, because IsEnd always returns true.
    /// </summary>
    public override bool IsEnd() { return true; }
}
