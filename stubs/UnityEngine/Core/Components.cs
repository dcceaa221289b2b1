// Stand-in for Unity's built-in components the game uses (audio, camera, renderers, animator, particles,
// 2D physics triggers, canvas) and AndroidJavaObject (records its calls; there is no Android device).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		float startedAt = -1f;
		bool paused;
		float pausedAt;
		public bool isPlaying
		{
			get { return startedAt >= 0 && !paused && (loop || clip == null || Time.realtimeSinceStartup - startedAt < clip.length); }
		}
		public float time
		{
			get { return startedAt < 0 ? 0 : (paused ? pausedAt : Time.realtimeSinceStartup) - startedAt; }
			set { startedAt = Time.realtimeSinceStartup - value; }
		}
		public void Play() { startedAt = Time.realtimeSinceStartup; paused = false; }
		public void PlayDelayed(float delay) { startedAt = Time.realtimeSinceStartup + delay; paused = false; }
		/// <summary>
		/// Plays nothing and leaves isPlaying and time unchanged, whereas Unity plays the clip
		/// alongside whatever is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { startedAt = -1f; paused = false; }
		public void Pause() { if (!paused) { paused = true; pausedAt = Time.realtimeSinceStartup; } }
		public void UnPause() { if (paused) { startedAt += Time.realtimeSinceStartup - pausedAt; paused = false; } }
		public void SetScheduledEndTime(double t) { }
	}
	public class AudioListener : Behaviour { public static float volume = 1f; }
	public static class AudioSettings { public static double dspTime { get { return Time.realtimeSinceStartup; } } }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, fieldOfView = 60f, depth;
		public bool orthographic = true;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public int cullingMask = -1;
		/// <summary>
		/// Falls back to any camera when none is tagged MainCamera; Unity returns null in that
		/// case.
		/// </summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>(); } }
		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }
		/// <summary>
		/// Maps as an unrotated orthographic camera whatever orthographic says, and passes the
		/// world z through, while Unity's z is the distance from the camera in world units.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var d = p - transform.position;
			return new Vector3(d.x / UnitsPerPixel + Screen.width / 2f, d.y / UnitsPerPixel + Screen.height / 2f, p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel + c.x, (p.y - Screen.height / 2f) * UnitsPerPixel + c.y, p.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var s = WorldToScreenPoint(p);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_RendererEnabled = true;
		public bool enabled { get { return m_RendererEnabled; } set { m_RendererEnabled = value; } }
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material = new Material();
		public Material sharedMaterial;
		/// <summary>
		/// Here this only means enabled on an active object; in Unity it means some camera renders
		/// it.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime, length;
		internal string state;
		public bool IsName(string name) { return state == name; }
	}
	/// <summary>No animation clips are here: parameters are kept, a state plays for one second of frame time.</summary>
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state = "";
		float stateStart;
		public void Play(string stateName) { Play(stateName, 0, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateStart = Time.time - normalizedTime; }
		public void Rebind() { parameters.Clear(); state = ""; stateStart = Time.time; }
		public void SetTrigger(string name) { parameters[name] = true; stateStart = Time.time; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0f; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { state = state, length = 1f, normalizedTime = (Time.time - stateStart) * speed };
		}
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play() { playing = true; }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { playing = false; }
		public void Clear() { }
		public void Simulate(float t, bool withChildren, bool restart) { }
		public Color startColor = Color.white;
		public bool loop = true;
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public bool overrideSorting;
		public Camera worldCamera;
		public float scaleFactor = 1f;
		public static void ForceUpdateCanvases() { }
	}
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		/// <summary>Layer names the game asks for get the next free layer numbers, as a project's tag manager would list them.</summary>
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for a name that is not among the project's layers instead of adding
			// it.
			if (!names.Contains(layerName)) names.Add(layerName);
			return names.IndexOf(layerName);
		}
		public static string LayerToName(int layer) { return layer < names.Count ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
		public static implicit operator int(LayerMask mask) { return mask.value; }
	}

	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f, angularVelocity, mass = 1f, drag;
		public bool isKinematic, simulated = true;
		public RigidbodyType2D bodyType;
		public Vector2 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
		public void MovePosition(Vector2 p) { transform.position = p; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal Vector2 Center { get { return (Vector2)transform.position + Vector2.Scale(offset, transform.lossyScale); } }
		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		internal virtual float Radius { get { return -1f; } }
		public bool IsTouching(Collider2D other) { return Physics2D.Overlaps(this, other); }
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f; } }
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override float Radius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
	}
	/// <summary>
	/// Tests overlap as a box of its size field, not by its polygon points as Unity does.
	/// </summary>
	public class PolygonCollider2D : BoxCollider2D { }

	/// <summary>Trigger contacts: enabled colliders that overlap raise OnTriggerEnter2D/Exit2D on the frame the overlap starts or ends.</summary>
	public static class Physics2D
	{
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		internal static void Reset() { touching.Clear(); }

		/// <summary>
		/// Rotation is ignored: boxes stay axis-aligned and only lossyScale changes their extent,
		/// unlike Unity.
		/// </summary>
		internal static bool Overlaps(Collider2D a, Collider2D b)
		{
			Vector2 ca = a.Center, cb = b.Center;
			if (a.Radius >= 0 && b.Radius >= 0) return (ca - cb).magnitude <= a.Radius + b.Radius;
			if (a.Radius >= 0 || b.Radius >= 0)
			{
				var circle = a.Radius >= 0 ? a : b; var box = circle == a ? b : a;
				Vector2 cc = circle.Center, bc = box.Center, h = box.HalfSize;
				var nearest = new Vector2(Mathf.Clamp(cc.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(cc.y, bc.y - h.y, bc.y + h.y));
				return (cc - nearest).magnitude <= circle.Radius;
			}
			Vector2 ha = a.HalfSize, hb = b.HalfSize;
			return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y;
		}

		internal static void Step()
		{
			// Moves bodies by velocity only, with no gravity, drag or collision response, and
			// sends no OnCollision or OnTriggerStay2D messages, all of which Unity has.
			foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
				if (rb.simulated && rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
			var colliders = Object.FindObjectsOfType<Collider2D>();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					var a = colliders[i]; var b = colliders[j];
					// A pair needs no Rigidbody2D here, whereas Unity raises trigger messages only
					// when at least one of the two colliders has one.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlaps(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			foreach (var p in now) if (!touching.Contains(p)) Notify(p, "OnTriggerEnter2D");
			foreach (var p in touching) if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) Notify(p, "OnTriggerExit2D");
			touching = now;
		}

		static void Notify((Collider2D a, Collider2D b) p, string message)
		{
			Send(p.a, p.b, message);
			if (p.a != null && p.b != null) Send(p.b, p.a, message);
		}
		static void Send(Collider2D self, Collider2D other, string message)
		{
			if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
			// Disabled scripts are skipped, while Unity sends trigger messages to disabled
			// MonoBehaviours too.
			foreach (var c in self.gameObject.components.ToArray()) if (c is MonoBehaviour mb && mb.enabled) Messages.Send(c, message, other, true);
		}
	}

	/// <summary>No Android device: constructions and calls are recorded for the tests to read.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; Calls.Add((className, "<init>", args)); }
		public void Call(string methodName, params object[] args) { Calls.Add((className, methodName, args)); }
		/// <summary>
		/// Gives default(T), as no Java method runs.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) { Calls.Add((className, methodName, args)); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Calls.Add((className, methodName, args)); }
		public void Dispose() { }
	}
}
