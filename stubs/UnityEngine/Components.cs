// Stand-in for the Unity engine's built-in components and assets: Camera (an orthographic mapping between
// world and screen), Collider/BoxCollider (bounds, ray test), Rigidbody, renderers, materials, textures
// and meshes as plain holders, AudioSource/AudioClip (play state only) and ParticleSystem; the attributes
// and UnityException.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		internal Type m_Type1;
		internal Type m_Type2;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}

	// Every camera maps the world orthographically: orthographicSize world units from the centre to the
	// top edge of the screen, looking along +z.
	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity's default is 5; here it is half the screen height, so on a 600-pixel screen it is
		/// 300 and PixelsPerUnit is 600 / (2 × 300) = 1 pixel per world unit.
		/// </summary>
		public float orthographicSize = Screen.height / 2f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.activeInHierarchy && go.tag == "MainCamera")
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		private float PixelsPerUnit { get { return Screen.height / (2f * Math.Max(orthographicSize, 1e-4f)); } }

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			// Only the camera's position counts here; Unity also applies the camera's rotation.
			Vector3 cam = transform.position;
			float ppu = PixelsPerUnit;
			return new Vector3((world.x - cam.x) * ppu + Screen.width / 2f, (world.y - cam.y) * ppu + Screen.height / 2f, world.z - cam.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 cam = transform.position;
			float ppu = PixelsPerUnit;
			return new Vector3((screen.x - Screen.width / 2f) / ppu + cam.x, (screen.y - Screen.height / 2f) / ppu + cam.y, cam.z + screen.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 s = WorldToScreenPoint(world);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane));
			return new Ray(origin, Vector3.forward);
		}
	}

	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Abs(transform.lossyScale)); }
		}

		internal static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!bounds.IntersectRay(ray, out d) || d > distance)
				return false;
			hitInfo.m_Collider = this;
			hitInfo.m_Distance = d;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public override Bounds bounds
		{
			// Rotation moves the centre but not the extent here, while Unity's bounds grow to
			// enclose the rotated box.
			get { return new Bounds(transform.TransformPoint(m_Center), Abs(Vector3.Scale(m_Size, transform.lossyScale))); }
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity returns null for a shader it cannot find; here any name gives a new Shader.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			// Unity gives this filter its own copy of a shared mesh on first access; here the
			// shared mesh itself is returned.
			get
			{
				if (sharedMesh == null)
					sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public Material sharedMaterial;
		public bool castShadows;
		public bool receiveShadows;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material material
		{
			// Likewise the shared material itself is returned, not a copy for this renderer as in
			// Unity.
			get
			{
				if (sharedMaterial == null)
					sharedMaterial = new Material();
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Bounds bounds
		{
			get { return new Bounds(transform.position, Collider.Abs(transform.lossyScale)); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class AudioClip : Object
	{
	}

	// Play state only: no sound is made.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		[NonSerialized] private bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = clip != null; }
		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }

		// Not Unity's: the last clip played as a one-shot, so a run can tell which sound it made.
		[NonSerialized] public AudioClip lastOneShot;
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] private bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }
		public void Play() { m_Playing = true; }
	}
}
