using UnityEngine;

public class PassiveSkillConditionRegen : MonoBehaviour
{
}
