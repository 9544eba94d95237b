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
		public Material() { }
		public Material(Material source) { renderQueue = source.renderQueue; color = source.color; mainTexture = source.mainTexture; name = source.name; }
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

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
