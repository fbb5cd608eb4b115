using System;
using System.Collections.Generic;
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// AI asset (Resources "AISystem/Monster/AI&lt;size&gt;&lt;type&gt;&lt;ai&gt;", "AISystem/Player/..."):
	/// the parameters its monster class sets and reads, and the rules that decide the next action
	/// from them. Each owner runs its own copy (AIRuntimeController.controller).
	/// </summary>
	public class AIController : ScriptableObject
	{
		public List<BoolParameter> boolParameters = new List<BoolParameter>();
		public List<IntParameter> intParameters = new List<IntParameter>();
		public List<GameObjectParameter> gameObjectParameters = new List<GameObjectParameter>();

		/// <summary>
		/// Tried whenever the owner stands idle. Of the rules whose conditions all hold and that are
		/// not cooling down, the highest priority wins; ties are drawn by weight.
		/// </summary>
		public List<Rule> rules = new List<Rule>();

		public enum Compare
		{
			Equal,
			NotEqual,
			Less,
			LessEqual,
			Greater,
			GreaterEqual,
		}

		/// <summary>
		/// A test on a parameter, or on a value of the situation: "$HasTarget" (1/0), "$TargetDistance"
		/// (ground distance to the target's edge, large without one), "$HpRate" (0-100), "$Random"
		/// (0-100, drawn per test), "$HateCount" (how many it hates).
		/// </summary>
		[Serializable]
		public class Condition
		{
			public string parameter;
			public Compare compare;
			public float value;
		}

		public enum CommandType
		{
			Skill,			//!< スキル: skill (slot of the monster's skill list, or a skill id when not a monster)
			MoveToTarget,	//!< ターゲットへ移動 (value > 0: run)
			MovePos,		//!< 周囲 value 以内の地点へ移動
			MoveTurning,	//!< ターゲットへ回り込み移動
			MoveBack,		//!< ターゲットから離れる
			Wait,			//!< value 秒なにもしない
			LookupTarget,	//!< ターゲットを向く
			Message,		//!< owner に method を args で送る
			SetParameter,	//!< parameter = value
			AddParameter,	//!< parameter += value
		}

		public enum ArgType
		{
			Int,
			Float,
			Bool,
			String,
		}

		[Serializable]
		public class Arg
		{
			public ArgType type;
			public string value;

			public object ToObject()
			{
				switch (type)
				{
				case ArgType.Int:	return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case ArgType.Float:	return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case ArgType.Bool:	return bool.Parse(value);
				default:			return value;
				}
			}
		}

		[Serializable]
		public class Command
		{
			public CommandType type;
			public int skill;
			public string method;
			/// <summary>One argument is sent as it is, several as one object[] (as the monster methods take them).</summary>
			public List<Arg> args = new List<Arg>();
			public string parameter;
			public float value;
		}

		[Serializable]
		public class Rule
		{
			public string name;
			public int priority;
			public float weight = 1f;
			/// <summary>Seconds before this rule may be chosen again.</summary>
			public float coolTime;
			public List<Condition> conditions = new List<Condition>();
			public List<Command> commands = new List<Command>();
		}

		public Parameter GetParameter(string name)
		{
			foreach (var p in boolParameters) {
				if (p.name == name) return p;
			}
			foreach (var p in intParameters) {
				if (p.name == name) return p;
			}
			foreach (var p in gameObjectParameters) {
				if (p.name == name) return p;
			}
			return null;
		}

		/// <summary>A copy with its own parameter values; the rules are shared.</summary>
		public AIController Clone()
		{
			AIController copy = ScriptableObject.CreateInstance<AIController>();
			copy.name = name;
			foreach (var p in boolParameters) copy.boolParameters.Add((BoolParameter)p.Clone());
			foreach (var p in intParameters) copy.intParameters.Add((IntParameter)p.Clone());
			foreach (var p in gameObjectParameters) copy.gameObjectParameters.Add((GameObjectParameter)p.Clone());
			copy.rules = rules;
			return copy;
		}

		public static bool Test(float left, Compare compare, float right)
		{
			switch (compare)
			{
			case Compare.Equal:			return left == right;
			case Compare.NotEqual:		return left != right;
			case Compare.Less:			return left < right;
			case Compare.LessEqual:		return left <= right;
			case Compare.Greater:		return left > right;
			default:					return left >= right;
			}
		}

		/// <summary>
		/// Picks the rule to run. value reads a parameter or situation value by name (null: unknown,
		/// the condition fails); isReady says whether a rule is out of its cool time.
		/// </summary>
		public Rule Choose(Func<string, float?> value, Func<Rule, bool> isReady)
		{
			List<Rule> candidates = new List<Rule>();
			int bestPriority = int.MinValue;
			foreach (Rule rule in rules)
			{
				if (rule.priority < bestPriority) continue;
				if (!isReady(rule)) continue;

				bool match = true;
				foreach (Condition c in rule.conditions)
				{
					float? v = value(c.parameter);
					if (v == null || !Test(v.Value, c.compare, c.value)) {
						match = false;
						break;
					}
				}
				if (!match) continue;

				if (rule.priority > bestPriority) {
					bestPriority = rule.priority;
					candidates.Clear();
				}
				candidates.Add(rule);
			}

			float total = 0f;
			foreach (Rule rule in candidates) total += Mathf.Max(0f, rule.weight);
			if (candidates.Count == 0) return null;
			if (total <= 0f) return candidates[0];

			float draw = UnityEngine.Random.Range(0f, total);
			foreach (Rule rule in candidates)
			{
				draw -= Mathf.Max(0f, rule.weight);
				if (draw < 0f) return rule;
			}
			return candidates[candidates.Count - 1];
		}
	}
}
