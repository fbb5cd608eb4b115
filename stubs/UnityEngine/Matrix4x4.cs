// Stand-in for the Unity engine (UnityEngine.Matrix4x4): a 4x4 transformation matrix, indexed [row, column].
namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Entry mRC is row R, column C.
		float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public float this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
				}
				throw new System.IndexOutOfRangeException("Invalid matrix index!");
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

		// Translation * rotation * scale: scales, then turns, then moves a point.
		internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 ax = q * new Vector3(s.x, 0f, 0f);
			Vector3 ay = q * new Vector3(0f, s.y, 0f);
			Vector3 az = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 r = new Matrix4x4();
			r[0, 0] = ax.x; r[0, 1] = ay.x; r[0, 2] = az.x; r[0, 3] = pos.x;
			r[1, 0] = ax.y; r[1, 1] = ay.y; r[1, 2] = az.y; r[1, 3] = pos.y;
			r[2, 0] = ax.z; r[2, 1] = ay.z; r[2, 2] = az.z; r[2, 3] = pos.z;
			r[3, 3] = 1f;
			return r;
		}

		// Standard perspective projection (camera looking down -z, depth mapped to -1..1).
		internal static Matrix4x4 Perspective(float fov, float aspect, float near, float far)
		{
			float f = 1f / Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 r = new Matrix4x4();
			r[0, 0] = f / aspect;
			r[1, 1] = f;
			r[2, 2] = (far + near) / (near - far);
			r[2, 3] = 2f * far * near / (near - far);
			r[3, 2] = -1f;
			return r;
		}

		internal static Matrix4x4 Ortho(float left, float right, float bottom, float top, float near, float far)
		{
			Matrix4x4 r = new Matrix4x4();
			r[0, 0] = 2f / (right - left);
			r[1, 1] = 2f / (top - bottom);
			r[2, 2] = -2f / (far - near);
			r[0, 3] = -(right + left) / (right - left);
			r[1, 3] = -(top + bottom) / (top - bottom);
			r[2, 3] = -(far + near) / (far - near);
			r[3, 3] = 1f;
			return r;
		}

		// Inverse by Gauss-Jordan elimination with partial pivoting; a singular matrix gives zeros.
		internal Matrix4x4 inverse
		{
			get
			{
				float[,] a = new float[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
					a[r, 4 + r] = 1f;
				}
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++) if (Mathf.Abs(a[r, c]) > Mathf.Abs(a[p, c])) p = r;
					if (Mathf.Abs(a[p, c]) < 1e-12f) return new Matrix4x4();
					for (int k = 0; k < 8; k++) { float t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
					float d = a[c, c];
					for (int k = 0; k < 8; k++) a[c, k] /= d;
					for (int r = 0; r < 4; r++)
					{
						if (r == c) continue;
						float f = a[r, c];
						if (f == 0f) continue;
						for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
					}
				}
				Matrix4x4 inv = new Matrix4x4();
				for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) inv[r, c] = a[r, 4 + c];
				return inv;
			}
		}

		// A point moved by the matrix's rotation, scale and translation (no projection).
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
				this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
				this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3]);
		}

		public static Vector4 operator *(Matrix4x4 a, Vector4 v)
		{
			return new Vector4(
				a[0, 0] * v.x + a[0, 1] * v.y + a[0, 2] * v.z + a[0, 3] * v.w,
				a[1, 0] * v.x + a[1, 1] * v.y + a[1, 2] * v.z + a[1, 3] * v.w,
				a[2, 0] * v.x + a[2, 1] * v.y + a[2, 2] * v.z + a[2, 3] * v.w,
				a[3, 0] * v.x + a[3, 1] * v.y + a[3, 2] * v.z + a[3, 3] * v.w);
		}
	}
}
