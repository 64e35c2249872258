// Stand-in for UnityEngine.Matrix4x4: a 4x4 column-vector transformation matrix (row, column indices).
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		float this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (row * 4 + column)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		// translation, then rotation, then scale applied to a point: the columns are the scaled rotated axes
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = x.x; m.m10 = x.y; m.m20 = x.z;
			m.m01 = y.x; m.m11 = y.y; m.m21 = y.z;
			m.m02 = z.x; m.m12 = z.y; m.m22 = z.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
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
					if (Mathf.Abs(a[pivot, column]) < 1E-12f) return new Matrix4x4();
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

		public override string ToString()
		{
			return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
