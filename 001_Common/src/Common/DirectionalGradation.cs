/*
 * Blends a UI graphic's vertex colours toward `color` along the direction `angle` degrees.
 * ModifyMesh projects each vertex onto that unit vector and finds the range of projections. It
 * then lerps each vertex colour by where its projection falls in that range.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Common
{
	public class DirectionalGradation : BaseMeshEffect
	{
		/// <summary>
		/// SerializeField
		/// </summary>
		[SerializeField, Range(0f, 360f)]
		private float angle;
		[SerializeField]
		private Color32 color = Color.white;


		public override void ModifyMesh(VertexHelper vh)
		{
			var vertexList = new List<UIVertex>();
			vh.GetUIVertexStream(vertexList);

			float max = float.MinValue;
			float min = float.MaxValue;
			Vector2   dir = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));

			foreach (var vertex in vertexList)
			{
				float dot = vertex.position.x * dir.x + vertex.position.y * dir.y;
				max = Mathf.Max(dot, max);
				min = Mathf.Min(dot, min);
			}

			// When every vertex projects to the same value, the mesh is left unchanged, and
			// InverseLerp never sees a zero range.
			if (max == min) return;

			//UIVertex Gradation
			for (int i = 0, count = vertexList.Count; i < count; i++)
			{
				var vertex = vertexList[i];
				float dot = vertex.position.x * dir.x + vertex.position.y * dir.y;
				float lerp = Mathf.InverseLerp(min, max, dot);

				// The end of the range at min keeps the vertex's own colour and the end at max
				// gets `color` in full. With angle 0, the leftmost vertex is unchanged and the
				// rightmost is fully tinted.
				vertex.color = Color32.Lerp(vertex.color,color,lerp);

				vertexList[i] = vertex;
			}

			vh.Clear();
			vh.AddUIVertexTriangleStream(vertexList);
		}
	}
}
