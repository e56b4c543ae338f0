/*
 * Draws a shadow over baseObj's rectangle with a rectangular hole where focusObj sits, as four
 * solid quads in the Graphic's color. Both rectangles are converted into baseObj's local space,
 * and OnPopulateMesh builds strips below, left of, right of and above the focus area. UpdateView
 * marks the mesh for rebuild, as Awake does, so it should be called after either object moves.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RAT
{
	/// <summary>
	/// rat focus shadow class.
	/// </summary>
	[ExecuteInEditMode]
	public class RatFocusShadow : Graphic
	{
		public GameObject baseObj;
		public GameObject focusObj;

		public void UpdateView()
		{
			SetVerticesDirty();
		}

		protected override void Awake()
		{
			base.Awake();
			UpdateView();
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			// With either object unassigned, no quads are added.
			if (baseObj == null || focusObj == null)
				return;

			vh.Clear();

			RectTransform baseRT = baseObj.GetComponent<RectTransform>();
			RectTransform focusRT = focusObj.GetComponent<RectTransform>();

			// get world to local matrix.
			Matrix4x4 worldToLocalMatrix = baseRT.worldToLocalMatrix;

			// get world corners.
			Vector3[] baseWorldCorners = new Vector3[4];
			Vector3[] focusWorldCorners = new Vector3[4];
			baseRT.GetWorldCorners(baseWorldCorners);
			focusRT.GetWorldCorners(focusWorldCorners);

			// convert world corners to local corners.
			for (int i = 0; i < 4; ++i)
			{
				baseWorldCorners[i] = worldToLocalMatrix.MultiplyPoint3x4(baseWorldCorners[i]);
				focusWorldCorners[i] = worldToLocalMatrix.MultiplyPoint3x4(focusWorldCorners[i]);
			}

			// GetWorldCorners orders corners bottom-left, top-left, top-right, bottom-right.
			// Example: base 0..100 on both axes with focus x 40..60, y 30..70 gives below (0..100,
			// 0..30), left (0..40, 30..70), right (60..100, 30..70) and above (0..100, 70..100).
			AddVertexQuad(vh, baseWorldCorners[0].x, baseWorldCorners[0].y, baseWorldCorners[2].x, focusWorldCorners[0].y);
			AddVertexQuad(vh, baseWorldCorners[0].x, focusWorldCorners[0].y, focusWorldCorners[1].x, focusWorldCorners[1].y);
			AddVertexQuad(vh, focusWorldCorners[3].x, focusWorldCorners[3].y, baseWorldCorners[2].x, focusWorldCorners[2].y);
			AddVertexQuad(vh, baseWorldCorners[0].x, focusWorldCorners[1].y, baseWorldCorners[2].x, baseWorldCorners[2].y);
		}

		/// <summary>
		/// t and b are simply the two y edges given by the caller; the vertices go l,t then r,t
		/// then r,b then l,b, and AddUIVertexQuad turns them into two triangles.
		/// </summary>
		private void AddVertexQuad(VertexHelper vh, float l, float t, float r, float b)
		{
			UIVertex[] quad = new UIVertex[4];
			quad[0] = quad[1] = quad[2] = quad[3] = UIVertex.simpleVert;

			quad[0].position.x = l;
			quad[0].position.y = t;
			quad[0].color = color;

			quad[1].position.x = r;
			quad[1].position.y = t;
			quad[1].color = color;

			quad[2].position.x = r;
			quad[2].position.y = b;
			quad[2].color = color;

			quad[3].position.x = l;
			quad[3].position.y = b;
			quad[3].color = color;

			vh.AddUIVertexQuad(quad);
		}
	}
}
