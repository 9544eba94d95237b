// Stand-in for Unity's built-in components and assets that the game touches: Renderer, Material,
// Texture, Light, ParticleSystem, GUIText and the editor-only Gizmos. They hold their values; a
// particle system plays and stops as called, and stops by itself after its duration.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public int renderQueue = 2000;
		public Color color = Color.white;
		public Texture mainTexture;
		readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
		public Material() { }
		public Material(Material source)
		{
			renderQueue = source.renderQueue; color = source.color; mainTexture = source.mainTexture; name = source.name;
			floats = new System.Collections.Generic.Dictionary<string, float>(source.floats);
		}
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0; }
	}

	public class Texture : Object
	{
		public int width = 1, height = 1;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		// Nothing is drawn, so a renderer covers no area: its bounds are its position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		Material[] shared = new Material[0];
		bool instanced;

		public Material[] sharedMaterials { get { return shared; } set { shared = value; instanced = false; } }
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		// As in Unity, the first use of materials gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (!instanced) { shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { materials = new[] { value }; }
		}
	}
	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public float intensity = 1, range = 10;
		public Color color = Color.white;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class ParticleSystem : Component
	{
		public float duration = 5;
		public bool loop = true, playOnAwake = true;
		bool playing;
		float startedAt;

		internal override void EngineAwake() { if (playOnAwake) Play(); }

		public bool isPlaying { get { return playing && (loop || Time.time - startedAt < duration); } }
		public bool isStopped { get { return !isPlaying; } }
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
	}

	// Gizmos are drawn by the editor only.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	// Plays and stops as called; the animation clips themselves are art that isn't here.
	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}
}

namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1;
		public int fontSize;
	}

	// An orthographic camera looking along its forward axis; its view is the screen.
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5, depth, nearClipPlane = 0.3f, farClipPlane = 1000;
		public Color backgroundColor = Color.black;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
		}
	}
}

namespace UnityEngine
{
	public class Font : Object { }
}
