// Stand-in for UnityEngine (the Unity engine, not rebuilt): the rectangle transform of UI elements.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		/// <summary>
		/// Equals the local x and y here; Unity measures it from the anchors' reference point
		/// instead.
		/// </summary>
		public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
		public Rect rect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				if (parentT is RectTransform p) { var ps = p.rect.size; w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x; h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y; }
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set { var o = value - offsetMin; sizeDelta -= o; anchoredPosition += Vector2.Scale(o, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set { var o = value - offsetMax; sizeDelta += o; anchoredPosition += Vector2.Scale(o, pivot); }
		}
		internal void CopyRect(RectTransform f) { anchorMin = f.anchorMin; anchorMax = f.anchorMax; pivot = f.pivot; sizeDelta = f.sizeDelta; }
	}
}
