// Stand-in for the Unity engine (UnityEngine.Renderer): keeps the enabled flag and materials the game sets; draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		// Art that is not there: one blank material.
		Material[] shared = { new Material() };
		bool instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
		}

		// This renderer's own copies of its materials, made on first use, as Unity does.
		public Material material
		{
			get { Instance(); return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return (Material[])shared.Clone(); }
			set { sharedMaterials = value; instanced = true; }
		}

		void Instance()
		{
			if (instanced) return;
			instanced = true;
			for (int i = 0; i < shared.Length; i++)
			{
				if (shared[i] != null) shared[i] = new Material(shared[i]);
			}
		}
	}
}
