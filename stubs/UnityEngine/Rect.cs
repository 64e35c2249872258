// Stand-in for UnityEngine.Rect: a 2D rectangle given by position and size.
namespace UnityEngine
{
	public struct Rect
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		// setting a side moves that side only, the opposite side stays
		public float xMin { get { return m_XMin; } set { float oldxmax = xMax; m_XMin = value; m_Width = oldxmax - m_XMin; } }
		public float yMin { get { return m_YMin; } set { float oldymax = yMax; m_YMin = value; m_Height = oldymax - m_YMin; } }
		public float xMax { get { return m_Width + m_XMin; } set { m_Width = value - m_XMin; } }
		public float yMax { get { return m_Height + m_YMin; } set { m_Height = value - m_YMin; } }

		public static bool operator ==(Rect lhs, Rect rhs) { return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height; }
		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}
}
