// Stand-in for UnityEngine.Matrix4x4: a 4x4 column-vector transformation matrix (row, column indices).
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// column-major index, as the engine numbers the sixteen entries
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = m.m11 = m.m22 = m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }
		public Vector4 GetRow(int i) { return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]); }
		public void SetColumn(int i, Vector4 v) { this[0, i] = v.x; this[1, i] = v.y; this[2, i] = v.z; this[3, i] = v.w; }
		public void SetRow(int i, Vector4 v) { this[i, 0] = v.x; this[i, 1] = v.y; this[i, 2] = v.z; this[i, 3] = v.w; }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = identity;
			m.SetColumn(0, q * new Vector3(s.x, 0f, 0f));
			m.SetColumn(1, q * new Vector3(0f, s.y, 0f));
			m.SetColumn(2, q * new Vector3(0f, 0f, s.z));
			m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
			return m;
		}
		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { this = TRS(pos, q, s); }
		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 m = identity;
			m.m00 = v.x; m.m11 = v.y; m.m22 = v.z;
			return m;
		}

		public Vector3 MultiplyPoint(Vector3 v)
		{
			Vector3 r = MultiplyPoint3x4(v);
			float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			return r / w;
		}
		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int row = 0; row < 4; row++)
				for (int column = 0; column < 4; column++)
					m[row, column] = lhs[row, 0] * rhs[0, column] + lhs[row, 1] * rhs[1, column] + lhs[row, 2] * rhs[2, column] + lhs[row, 3] * rhs[3, column];
			return m;
		}
		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			return new Vector4(Vector4.Dot(lhs.GetRow(0), v), Vector4.Dot(lhs.GetRow(1), v), Vector4.Dot(lhs.GetRow(2), v), Vector4.Dot(lhs.GetRow(3), v));
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				for (int row = 0; row < 4; row++)
					for (int column = 0; column < 4; column++)
						m[row, column] = this[column, row];
				return m;
			}
		}

		// general inverse by Gauss-Jordan elimination; a singular matrix gives zero
		public Matrix4x4 inverse
		{
			get
			{
				float[,] a = new float[4, 8];
				for (int row = 0; row < 4; row++)
				{
					for (int column = 0; column < 4; column++) a[row, column] = this[row, column];
					a[row, 4 + row] = 1f;
				}
				for (int column = 0; column < 4; column++)
				{
					int pivot = column;
					for (int row = column + 1; row < 4; row++)
						if (Mathf.Abs(a[row, column]) > Mathf.Abs(a[pivot, column])) pivot = row;
					if (Mathf.Abs(a[pivot, column]) < 1E-12f) return zero;
					for (int k = 0; k < 8; k++) { float t = a[column, k]; a[column, k] = a[pivot, k]; a[pivot, k] = t; }
					float div = a[column, column];
					for (int k = 0; k < 8; k++) a[column, k] /= div;
					for (int row = 0; row < 4; row++)
					{
						if (row == column) continue;
						float f = a[row, column];
						if (f == 0f) continue;
						for (int k = 0; k < 8; k++) a[row, k] -= f * a[column, k];
					}
				}
				Matrix4x4 m = new Matrix4x4();
				for (int row = 0; row < 4; row++)
					for (int column = 0; column < 4; column++) m[row, column] = a[row, 4 + column];
				return m;
			}
		}
		public static Matrix4x4 Inverse(Matrix4x4 m) { return m.inverse; }

		public override string ToString()
		{
			return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
