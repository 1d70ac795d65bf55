// Stand-in for Unity's rendering types (Unity 4): data holders that remember what is set; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material m_Material;
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }

		// The first read makes this renderer's own copy of the shared material, as Unity's.
		public Material material
		{
			get
			{
				if (!m_Instanced && m_Material != null)
				{
					m_Material = new Material(m_Material);
					m_Instanced = true;
				}
				return m_Material;
			}
			set { sharedMaterial = value; }
		}

		// The world box around the mesh of this object's MeshFilter.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return world;
			}
		}
	}

	public partial class MeshRenderer : Renderer { }

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public partial class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		internal float startWidth, endWidth;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public partial class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public partial class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return properties.TryGetValue("_MainTex", out object t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string propertyName) { return true; }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
		public Color GetColor(string propertyName) { return properties.TryGetValue(propertyName, out object c) ? (Color)c : Color.white; }
		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_Scale"] = scale; }
	}

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
	}

	public partial class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture active { get; set; }
		public override int width { get; set; }
		public override int height { get; set; }
		public int depth { get; set; }
		public int antiAliasing { get; set; } = 1;

		public bool Create() { return true; }
		public void Release() { }
	}

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	// Projection maths are real (viewport and screen points, rays); nothing is rendered.
	public partial class Camera : Behaviour
	{
		Matrix4x4? customProjection;

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float[] layerCullDistances { get; set; } = new float[32];
		public TransparencySortMode transparencySortMode { get; set; }

		public float aspect
		{
			get
			{
				float h = Screen.height * rect.height;
				return h > 0f ? Screen.width * rect.width / h : 1f;
			}
		}

		public static Camera main
		{
			get
			{
				foreach (Object o in Scene.FindActive(typeof(Camera)))
					if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
				return null;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection.HasValue) return customProjection.Value;
				Matrix4x4 m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					m.m00 = 1f / (orthographicSize * aspect);
					m.m11 = 1f / orthographicSize;
					m.m22 = -2f / (f - n);
					m.m23 = -(f + n) / (f - n);
					m.m33 = 1f;
				}
				else
				{
					float cot = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
					m.m00 = cot / aspect;
					m.m11 = cot;
					m.m22 = -(f + n) / (f - n);
					m.m23 = -2f * f * n / (f - n);
					m.m32 = -1f;
				}
				return m;
			}
			set { customProjection = value; }
		}

		public void ResetProjectionMatrix() { customProjection = null; }
		public void ResetAspect() { }
		public void Render() { }

		// Camera space looks down -z, as Unity's.
		Matrix4x4 worldToCamera
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)).inverse; }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCamera.MultiplyPoint3x4(position);
			Vector3 p = projectionMatrix.MultiplyPoint(c);
			return new Vector3(p.x * 0.5f + 0.5f, p.y * 0.5f + 0.5f, -c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = rect;
			return new Vector3((r.x + v.x * r.width) * Screen.width, (r.y + v.y * r.height) * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = rect;
			float vx = ((position.x / Screen.width) - r.x) / r.width * 2f - 1f;
			float vy = ((position.y / Screen.height) - r.y) / r.height * 2f - 1f;
			Matrix4x4 toWorld = worldToCamera.inverse * projectionMatrix.inverse;
			Vector3 near = toWorld.MultiplyPoint(new Vector3(vx, vy, -1f));
			Vector3 far = toWorld.MultiplyPoint(new Vector3(vx, vy, 1f));
			return new Ray(near, far - near);
		}
	}

	public partial class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public partial class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }
	}

	public partial struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public partial class LODGroup : Component
	{
		internal LOD[] lods = new LOD[0];

		public void SetLODS(LOD[] scriptingLODs) { lods = scriptingLODs; }
		public void RecalculateBounds() { }
	}

	public partial class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { }
	}

	public partial class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}

	public partial class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
	}

	public sealed partial class AnimationState
	{
		public float normalizedTime { get; set; }
	}

	public sealed partial class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool Play(string animation)
		{
			this[animation].normalizedTime = 0f;
			return true;
		}
	}

	public sealed partial class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public sealed partial class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public sealed partial class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
	}
}
