// Stand-in for the Unity engine: sprites, renderers, materials, cameras, textures and particles
// (written for this project, not Unity's code). Nothing is drawn: cameras render nothing and
// particle systems only count what they emit.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		[NonSerialized] Material instance;

		public Material material
		{
			get
			{
				if (instance == null)
				{
					instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					sharedMaterial = instance;
				}
				return instance;
			}
			set { instance = value; sharedMaterial = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		// The host names the shaders its scenes have.
		internal static void Add(string name) { known[name] = new Shader { name = name }; }

		public static Shader Find(string name) { return known.TryGetValue(name, out Shader s) ? s : null; }

		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}

		internal static string PropertyName(int id)
		{
			foreach (KeyValuePair<string, int> p in ids) if (p.Value == id) return p.Key;
			return id.ToString();
		}
	}

	public class Material : Object
	{
		public Shader shader;
		internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<int, float> p in source.floats) floats[p.Key] = p.Value;
		}

		public void SetFloat(int id, float value) { floats[id] = value; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}

		public void Render() { }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { RGB24, RGBA32, ARGB32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		readonly bool alpha;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			alpha = format != TextureFormat.RGB24;
			pixels = new Color32[width * height];
		}

		// Rows run from the bottom up, as texture coordinates do.
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public void Apply() { }

		// Cameras draw nothing, so what is read from a render texture is blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
					pixels[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 255);
		}

		public byte[] EncodeToPNG()
		{
			int n = alpha ? 4 : 3;
			byte[] data = new byte[width * height * n];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[(height - 1 - y) * width + x];
					int i = (y * width + x) * n;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b;
					if (alpha) data[i + 3] = c.a;
				}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, alpha ? ColorComponents.RedGreenBlueAlpha : ColorComponents.RedGreenBlue, stream);
				return stream.ToArray();
			}
		}
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] public int emitted;
		public void Emit(int count) { emitted += count; }
	}
}
