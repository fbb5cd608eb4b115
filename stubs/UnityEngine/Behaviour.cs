// Stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be enabled; a script gets
// OnEnable/OnDisable when this changes on a live active object.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null) return;
				if (value) EngineLoop.Enable(mb);
				else EngineLoop.Disable(mb);
			}
		}
	}
}
