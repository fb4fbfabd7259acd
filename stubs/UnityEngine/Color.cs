// Stand-in for the Unity engine's Color (UnityEngine): four floats with the engine's operators and named colours.
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }

		public override string ToString()
		{
			return "RGBA(" + F(r) + ", " + F(g) + ", " + F(b) + ", " + F(a) + ")";
		}

		private static string F(float f)
		{
			return f.ToString("F3", CultureInfo.InvariantCulture);
		}
	}
}
