// Stand-in for Unity's UI graphics: UnityEngine.TextAnchor and UIVertex, UnityEngine.UI Graphic,
// MaskableGraphic, Image, Text, VertexHelper, BaseMeshEffect, Shadow and Outline. Nothing is drawn; the
// state the game sets and reads is kept, and mesh effects work on a VertexHelper they are given.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		[SerializeField] private float m_FillAmount = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		/// <summary>Sizes the rect to the sprite's pixel size (sprite and canvas at the same pixels per unit).</summary>
		public void SetNativeSize()
		{
			if (sprite == null) return;
			var rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	/// <summary>A mesh as a list of vertices and triangle indices.</summary>
	public class VertexHelper
	{
		private readonly List<UIVertex> verts = new List<UIVertex>();
		private readonly List<int> indices = new List<int>();

		public void Clear() { verts.Clear(); indices.Clear(); }
		/// <summary>Fills stream with one vertex per triangle corner, triangle by triangle.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices) stream.Add(verts[i]);
		}
		/// <summary>Adds the vertices of stream, each three making one triangle.</summary>
		public void AddUIVertexTriangleStream(List<UIVertex> stream)
		{
			foreach (var v in stream) { indices.Add(verts.Count); verts.Add(v); }
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);

		protected virtual Vector2[] Offsets() { return new[] { effectDistance }; }

		/// <summary>Puts a copy of the mesh in effectColor (alpha scaled by each vertex's alpha) under it per offset.</summary>
		public override void ModifyMesh(VertexHelper vh)
		{
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			var result = new List<UIVertex>();
			foreach (var offset in Offsets())
				foreach (var v in verts)
				{
					var copy = v;
					copy.position += (Vector3)offset;
					Color32 c = effectColor;
					c.a = (byte)(c.a * v.color.a / 255);
					copy.color = c;
					result.Add(copy);
				}
			result.AddRange(verts);
			vh.Clear();
			vh.AddUIVertexTriangleStream(result);
		}
	}

	public class Outline : Shadow
	{
		protected override Vector2[] Offsets()
		{
			var d = effectDistance;
			return new[] { d, new Vector2(d.x, -d.y), new Vector2(-d.x, d.y), -d };
		}
	}
}
