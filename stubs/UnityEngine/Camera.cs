// Stand-in for the Unity engine's Camera (UnityEngine): an orthographic camera turning screen points into rays.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Engine.LiveObjects())
				{
					if (!go.activeInHierarchy)
						continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam == null || !cam.enabled)
						continue;
					if (go.tag == "MainCamera")
						return cam;
					if (first == null)
						first = cam;
				}
				return first;
			}
		}

		// A ray along +z from the world point under the screen point: the screen centre is the camera's x/y and
		// the screen height spans 2 * orthographicSize world units.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			Vector3 camera = transform.position;
			float x = camera.x + (position.x - Screen.width / 2f) * unitsPerPixel;
			float y = camera.y + (position.y - Screen.height / 2f) * unitsPerPixel;
			return new Ray(new Vector3(x, y, camera.z), Vector3.forward);
		}
	}
}
