// Stand-in for the Vectrosity line library: a line keeps its points, colour, width and a
// vectorObject (a GameObject with a Renderer holding the line material); nothing is drawn.
// MakeSpline fills the points with a Catmull-Rom curve; GetLength and GetPoint3D01 measure the
// polyline by arc length.
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous, Discrete }
	public enum Joins { None, Weld = 2 }

	public class VectorLine {
		public Vector3[] points3;
		public float lineWidth;
		public GameObject vectorObject;
		private Color _color = Color.white;

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
			: this(name, points, material, width, lineType) {
			SetColor(color);
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None) {
			points3 = points;
			lineWidth = width;
			vectorObject = new GameObject(name);
			MeshRenderer r = vectorObject.AddComponent<MeshRenderer>();
			if (material != null)
				r.sharedMaterial = material;
		}

		public Color color { get { return _color; } }

		public bool active {
			get { return vectorObject != null && vectorObject.activeSelf; }
			set { if (vectorObject != null) vectorObject.SetActive(value); }
		}

		public void SetColor(Color c) {
			_color = c;
		}

		// One colour per segment; the line keeps the first as its colour.
		public void SetColors(Color[] segmentColors) {
			if (segmentColors.Length > 0)
				_color = segmentColors[0];
		}

		public void Resize(Vector3[] points) {
			points3 = points;
		}

		public void Draw3D() {
		}

		public static void Destroy(ref VectorLine line) {
			if (line != null && line.vectorObject != null)
				Object.Destroy(line.vectorObject);
			line = null;
		}

		// Fills points3 (segments + 1 points) with a uniform Catmull-Rom spline through the given
		// points, the segments spread evenly over the curve parameter; the end points are repeated
		// as outer control points.
		public void MakeSpline(Vector3[] splinePoints, int segments) {
			int n = splinePoints.Length;
			if (n == 0)
				return;
			if (points3 == null || points3.Length != segments + 1)
				points3 = new Vector3[segments + 1];
			for (int i = 0; i <= segments; i++) {
				float t = segments == 0 ? 0f : (float)i * (n - 1) / segments;
				int k = Mathf.Min((int)t, Mathf.Max(n - 2, 0));
				float u = t - k;
				Vector3 p1 = splinePoints[k];
				Vector3 p2 = splinePoints[Mathf.Min(k + 1, n - 1)];
				Vector3 p0 = k > 0 ? splinePoints[k - 1] : p1;
				Vector3 p3 = k + 2 < n ? splinePoints[k + 2] : p2;
				points3[i] = CatmullRom(p0, p1, p2, p3, u);
			}
		}

		static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u) {
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}

		public float GetLength() {
			float len = 0f;
			for (int i = 1; i < points3.Length; i++)
				len += Vector3.Distance(points3[i - 1], points3[i]);
			return len;
		}

		// The point at fraction t (clamped to 0..1) of the line's length.
		public Vector3 GetPoint3D01(float t) {
			if (points3.Length == 1)
				return points3[0];
			float target = Mathf.Clamp01(t) * GetLength();
			for (int i = 1; i < points3.Length; i++) {
				float seg = Vector3.Distance(points3[i - 1], points3[i]);
				if (target <= seg && seg > 0f)
					return Vector3.Lerp(points3[i - 1], points3[i], target / seg);
				target -= seg;
			}
			return points3[points3.Length - 1];
		}
	}
}
