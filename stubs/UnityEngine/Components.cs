// Stand-in for the game engine (UnityEngine): the built-in components the project uses (camera,
// renderers, meshes, audio). Nothing is drawn or heard; the values are kept and read back.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public static Camera current;
		public float fieldOfView = 60f, orthographicSize = 5f, depth, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		/// <summary>Projects a world point: x and y from 0 to 1 across the view, z the depth in front.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : Mathf.Abs(p.z) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (halfHeight == 0f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(0.5f + 0.5f * p.x / (halfHeight * aspect), 0.5f + 0.5f * p.y / halfHeight, p.z);
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Here mesh gives back the shared mesh itself, unlike Unity, whose mesh getter hands this
		/// filter its own copy of it.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
		public Color color = Color.white;
		readonly System.Collections.Generic.Dictionary<string, Color> _colors = new System.Collections.Generic.Dictionary<string, Color>();
		public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		/// <summary>The world bounds of the mesh beside it, else a point at the position.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
				foreach (Vector3 v in filter.sharedMesh.vertices)
				{
					Vector3 w = transform.TransformPoint(v);
					min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
					max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f, endWidth = 1f, time = 1f;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// In this stub isPlaying stays true until Stop or Pause, while in Unity it turns false
		/// once a clip that does not loop has played through.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}
}
