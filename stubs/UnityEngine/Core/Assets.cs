// Stand-in for Unity's asset types (Sprite, Texture2D, AudioClip, ...), AssetBundle (in the stand-in's own
// small file format: the line "UnityStandInAssetBundle", then one asset name per line, "name*N" for a sprite
// sheet of N sprites) and WWW over HttpClient and file://.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Texture : Object { public int width = 2, height = 2; public FilterMode filterMode; public TextureWrapMode wrapMode; }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		internal Texture2D() { }
		/// <summary>
		/// Any non-empty bytes count as success here, and the texture keeps its size; Unity decodes
		/// PNG or JPG data and resizes the texture to the image.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
		Color[] pixels;
		public Color[] GetPixels() { return (Color[])(pixels ?? new Color[width * height]).Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Unity copies screen pixels into the region at destX, destY; here every pixel becomes
		/// blank, whatever the arguments.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { pixels = new Color[width * height]; }
		/// <summary>A PNG of the texture's size (all pixels black: nothing is rendered here).</summary>
		public byte[] EncodeToPNG() { return StandInPng.Encode(width, height); }
	}
	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D(2, 2);
		public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
		public float pixelsPerUnit = 100f;
		/// <summary>
		/// The rect and pivot are ignored: rect always reports the whole texture, while in Unity it
		/// is the rect passed in.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, name = texture.name, pixelsPerUnit = pixelsPerUnit }; }
	}
	public class Font : Object { }
	/// <summary>
	/// Every name gives a shader here, while Unity returns null for a shader it cannot find.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; }
		internal Material() { }
	}
	public class AudioClip : Object { public float length = 1f; public int samples, frequency = 44100; }
	public class RuntimeAnimatorController : Object { }
	/// <summary>
	/// bytes is the UTF-8 encoding of text, so a binary asset cannot be read back as it would be in
	/// Unity, which gives the file's raw bytes.
	/// </summary>
	public class TextAsset : Object { public string text = ""; public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } } }

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool CleanCache() { return true; }
	}

	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get; internal set; }
	}

	public class AssetBundle : Object
	{
		const string Magic = "UnityStandInAssetBundle";
		readonly List<string> assets = new List<string>();
		readonly Dictionary<string, string[]> subAssets = new Dictionary<string, string[]>();

		internal static AssetBundle FromBytes(byte[] bytes)
		{
			if (bytes == null) return null;
			var lines = Encoding.UTF8.GetString(bytes).Replace("\r", "").Split('\n');
			if (lines[0] != Magic) { Debug.LogError("Failed to decompress data for the AssetBundle"); return null; }
			var bundle = new AssetBundle();
			// "name*N": a sprite sheet whose N sub-assets are name_0 .. name_{N-1}.
			foreach (var l in lines.Skip(1).Where(l => l.Length > 0))
			{
				var cut = l.Split('*');
				bundle.assets.Add(cut[0]);
				if (cut.Length > 1) bundle.subAssets[cut[0]] = Enumerable.Range(0, int.Parse(cut[1])).Select(i => cut[0] + "_" + i).ToArray();
			}
			return bundle;
		}
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { assetBundle = FromBytes(binary) }; }
		public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes(binary); }
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null; }

		public bool Contains(string name) { return assets.Contains(name); }
		public string[] GetAllAssetNames() { return assets.ToArray(); }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		/// <summary>The bundle holds names only: a held asset comes back as a blank placeholder of the asked type.</summary>
		public Object LoadAsset(string name, Type type) { return Contains(name) ? Placeholders.Blank(type, name) : null; }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = LoadAsset<T>(name) }; }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
		public T[] LoadAllAssets<T>() where T : Object { return assets.Select(a => LoadAsset<T>(a)).ToArray(); }
		public Object[] LoadAllAssets() { return LoadAllAssets<Object>(); }
		public Object[] LoadAllAssets(Type type) { return assets.Select(a => LoadAsset(a, type)).ToArray(); }
		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { return new AssetBundleRequest { allAssets = LoadAllAssets<T>() }; }
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
		{
			if (subAssets.TryGetValue(name, out var subs)) return subs.Select(n => (T)Placeholders.Blank(typeof(T), n)).ToArray();
			return Contains(name) ? new[] { LoadAsset<T>(name) } : new T[0];
		}
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data
		{
			// Unity's escaping writes a space as '+', while Uri.EscapeDataString writes "%20"; a
			// form decoder reads both the same.
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
		}
	}

	internal static class Network
	{
		internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<Func<Task>> pending = new List<Func<Task>>();
		internal static void Add(Func<Task> fetch) { pending.Add(fetch); }
		/// <summary>Set by Host.ReplyHeld: the server holds the reply being waited for.</summary>
		internal static readonly System.Threading.ManualResetEvent held = new System.Threading.ManualResetEvent(false);
		/// <summary>
		/// Requests go out when the next frame starts, one at a time in the order they were made, and the frame
		/// waits for each reply (but one the server holds, and none longer than the game's 10 s timeout, which then
		/// decides): the network looks instant in frame time, and between frames what the server got does not
		/// depend on thread timing.
		/// </summary>
		internal static void WaitPending()
		{
			var fetches = pending.ToArray();
			pending.Clear();
			foreach (var fetch in fetches)
			{
				System.Threading.WaitHandle.WaitAny(new[] { ((IAsyncResult)fetch()).AsyncWaitHandle, held }, TimeSpan.FromSeconds(10));
				held.Reset();
			}
		}
		internal static void Reset() { pending.Clear(); held.Reset(); }
	}

	/// <summary>WWW over HttpClient (GET, or POST when there is a body) and file://.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		volatile bool done;
		byte[] body;
		string err;
		public string url { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Network.Add(() => Task.Run(() => Fetch(postData, headers)));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					var path = Uri.UnescapeDataString(url.Substring(7));
					if (File.Exists(path)) body = File.ReadAllBytes(path); else err = "Couldn't open file " + path;
					return;
				}
				var uri = new Uri(url);
				if (!uri.IsLoopback) { err = "Cannot resolve destination host"; return; }
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (var res = await Network.client.SendAsync(req))
				{
					body = await res.Content.ReadAsByteArrayAsync();
					int code = (int)res.StatusCode;
					responseHeaders["STATUS"] = "HTTP/1.1 " + code + " " + res.ReasonPhrase;
					foreach (var h in res.Headers.Concat(res.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					if (code >= 300) err = code + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"; body = null; }
			finally { done = true; }
		}

		public override bool keepWaiting { get { return !done; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Unity reports fractional download progress; here it jumps from 0 to 1 when the fetch
		/// ends.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public float uploadProgress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? body ?? new byte[0] : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return AssetBundle.FromBytes(done ? body : null); } }
		/// <summary>
		/// The downloaded body is ignored: this is always a blank 2×2 texture named after the url,
		/// while Unity decodes the downloaded image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2) { name = url }; } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}

namespace UnityEngine
{
	/// <summary>Writes a plain RGBA PNG (zlib through System.IO.Compression).</summary>
	internal static class StandInPng
	{
		internal static byte[] Encode(int width, int height)
		{
			var raw = new byte[(width * 4 + 1) * height];
			var ms = new MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, width); BigEndian(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", ms.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[4]; BigEndian(head, 0, data.Length); s.Write(head, 0, 4);
			var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (var b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			BigEndian(head, 0, (int)~crc); s.Write(head, 0, 4);
		}
	}
}
