// Stand-in for the Unity engine's Renderer, MeshRenderer and Material (UnityEngine): whether an object is drawn,
// and its material's texture. Nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		// The material shared with copies of this object.
		public Material sharedMaterial;

		private bool _ownMaterial;

		// This renderer's own material: made from the shared one on first use, as the engine does.
		public Material material
		{
			get
			{
				if (!_ownMaterial)
				{
					sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
					_ownMaterial = true;
				}
				return sharedMaterial;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}
	}
}
