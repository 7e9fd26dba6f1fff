// Stand-in for UnityEngine's Matrix4x4: a column-vector 4x4 matrix (TRS, products, point and vector transforms, inverse).
namespace UnityEngine
{
	[System.Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }
		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public float this[int row, int column]
		{
			get
			{
				switch (row + column * 4)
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
				switch (row + column * 4)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Vector3 x_axis = rotation * Vector3.right * scale.x;
			Vector3 y_axis = rotation * Vector3.up * scale.y;
			Vector3 z_axis = rotation * Vector3.forward * scale.z;
			return new Matrix4x4
			{
				m00 = x_axis.x, m10 = x_axis.y, m20 = x_axis.z,
				m01 = y_axis.x, m11 = y_axis.y, m21 = y_axis.z,
				m02 = z_axis.x, m12 = z_axis.y, m22 = z_axis.z,
				m03 = position.x, m13 = position.y, m23 = position.z, m33 = 1f
			};
		}

		public Vector3 lossyScale
		{
			get { return new Vector3(new Vector3(m00, m10, m20).magnitude, new Vector3(m01, m11, m21).magnitude, new Vector3(m02, m12, m22).magnitude); }
		}

		public Quaternion rotation
		{
			get { return Quaternion.FromBasis(new Vector3(m00, m10, m20).normalized, new Vector3(m01, m11, m21).normalized, new Vector3(m02, m12, m22).normalized); }
		}

		public Matrix4x4 inverse
		{
			get
			{
				System.Numerics.Matrix4x4 source = new System.Numerics.Matrix4x4(m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
				System.Numerics.Matrix4x4 r;
				if (!System.Numerics.Matrix4x4.Invert(source, out r))
				{
					return zero;
				}
				return new Matrix4x4
				{
					m00 = r.M11, m01 = r.M12, m02 = r.M13, m03 = r.M14,
					m10 = r.M21, m11 = r.M22, m12 = r.M23, m13 = r.M24,
					m20 = r.M31, m21 = r.M32, m22 = r.M33, m23 = r.M34,
					m30 = r.M41, m31 = r.M42, m32 = r.M43, m33 = r.M44
				};
			}
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// A w of zero divides by 1 in this stub, while Unity divides by w without a check and
			// gives infinite or NaN parts.
			return MultiplyPoint3x4(p) / (w == 0f ? 1f : w);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 result = new Matrix4x4();
			for (int row = 0; row < 4; row++)
			{
				for (int column = 0; column < 4; column++)
				{
					result[row, column] = a[row, 0] * b[0, column] + a[row, 1] * b[1, column] + a[row, 2] * b[2, column] + a[row, 3] * b[3, column];
				}
			}
			return result;
		}
	}
}
