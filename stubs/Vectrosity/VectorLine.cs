// Stand-in for the Vectrosity line library: a VectorLine owns a GameObject named "Vector " + its
// name, holds its points and material, and MakeSpline fills the points with a Catmull-Rom curve.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public class VectorLine
	{
		public Vector3[] points3;
		readonly GameObject vectorObject;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			points3 = points;
			vectorObject = new GameObject("Vector " + name);
			vectorObject.AddComponent<MeshRenderer>();
			this.material = material;
		}

		public Material material
		{
			get { return vectorObject.GetComponent<Renderer>().sharedMaterial; }
			set { vectorObject.GetComponent<Renderer>().sharedMaterial = value; }
		}

		// Fills segments + 1 points along a curve through the control points (closed when loop).
		public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
		{
			int n = splinePoints.Length, spans = loop ? n : n - 1;
			for (int i = 0; i <= segments && i < points3.Length; i++)
			{
				float f = spans * (float)i / segments;
				int k = Mathf.Min(Mathf.FloorToInt(f), spans - 1);
				float t = f - k;
				Vector3 p0 = At(splinePoints, k - 1, loop), p1 = At(splinePoints, k, loop), p2 = At(splinePoints, k + 1, loop), p3 = At(splinePoints, k + 2, loop);
				points3[i] = 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t);
			}
		}
		static Vector3 At(Vector3[] p, int i, bool loop)
		{
			return loop ? p[(i % p.Length + p.Length) % p.Length] : p[Mathf.Clamp(i, 0, p.Length - 1)];
		}

		public void Draw3D() { vectorObject.GetComponent<Renderer>().enabled = true; }

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			Object.Destroy(line.vectorObject);
			line = null;
		}
	}
}
