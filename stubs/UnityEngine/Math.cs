// Plain stand-in for Unity's math types (Vector2, Vector3, Quaternion, Mathf, Color, Rect, Random): only what the game's scripts and the host call.

using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get
			{
				return new Vector2(0f, 0f);
			}
		}

		public static Vector2 one
		{
			get
			{
				return new Vector2(1f, 1f);
			}
		}

		public float magnitude
		{
			get
			{
				return (float)System.Math.Sqrt((double)x * x + (double)y * y);
			}
		}

		public Vector2 normalized
		{
			get
			{
				float mag = magnitude;
				if (mag > 1e-5f)
				{
					return this / mag;
				}
				return zero;
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.x, -a.y);
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator *(float d, Vector2 a)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator /(Vector2 a, float d)
		{
			return new Vector2(a.x / d, a.y / d);
		}

		public static bool operator ==(Vector2 a, Vector2 b)
		{
			// The comparison is exact, component by component, whereas Unity's Vector2 == is
			// approximate like its Vector3 ==, true when the squared distance is under 1e-10.
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !(a == b);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public override bool Equals(object other)
		{
			if (!(other is Vector2))
			{
				return false;
			}
			Vector2 v = (Vector2)other;
			return x.Equals(v.x) && y.Equals(v.y);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(x, y);
		}

		public override string ToString()
		{
			return "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ")";
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float this[int index]
		{
			get
			{
				// Any index other than 0 or 1 reads z here and the setter writes z, whereas Unity
				// throws IndexOutOfRangeException for an index outside 0 to 2.
				return index == 0 ? x : (index == 1 ? y : z);
			}
			set
			{
				if (index == 0)
				{
					x = value;
				}
				else if (index == 1)
				{
					y = value;
				}
				else
				{
					z = value;
				}
			}
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public static Vector3 zero
		{
			get
			{
				return new Vector3(0f, 0f, 0f);
			}
		}

		public static Vector3 one
		{
			get
			{
				return new Vector3(1f, 1f, 1f);
			}
		}

		public static Vector3 up
		{
			get
			{
				return new Vector3(0f, 1f, 0f);
			}
		}

		public static Vector3 forward
		{
			get
			{
				return new Vector3(0f, 0f, 1f);
			}
		}

		public static Vector3 right
		{
			get
			{
				return new Vector3(1f, 0f, 0f);
			}
		}

		public float magnitude
		{
			get
			{
				return (float)System.Math.Sqrt((double)x * x + (double)y * y + (double)z * z);
			}
		}

		public float sqrMagnitude
		{
			get
			{
				return x * x + y * y + z * z;
			}
		}

		public Vector3 normalized
		{
			get
			{
				float mag = magnitude;
				if (mag > 1e-5f)
				{
					return this / mag;
				}
				return zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a)
		{
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		// Approximate, as in Unity: the difference must be (almost) zero.
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude < 1e-10f;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		// Exact, as in Unity (== is the approximate one).
		public override bool Equals(object other)
		{
			if (!(other is Vector3))
			{
				return false;
			}
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(x, y, z);
		}

		public override string ToString()
		{
			return "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ", " + z.ToString("F1", CultureInfo.InvariantCulture) + ")";
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get
			{
				return new Quaternion(0f, 0f, 0f, 1f);
			}
		}

		// Degrees, each in 0..360; the inverse of Euler.
		public Vector3 eulerAngles
		{
			get
			{
				double qx = x;
				double qy = y;
				double qz = z;
				double qw = w;
				double n = System.Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
				if (n < 1e-12)
				{
					return Vector3.zero;
				}
				qx /= n;
				qy /= n;
				qz /= n;
				qw /= n;

				// Rotation matrix R = Ry * Rx * Rz, of which only these entries are needed.
				double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
				double m02 = 2.0 * (qx * qz + qw * qy);
				double m10 = 2.0 * (qx * qy + qw * qz);
				double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
				double m12 = 2.0 * (qy * qz - qw * qx);
				double m20 = 2.0 * (qx * qz - qw * qy);
				double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

				double cosX = System.Math.Sqrt(m10 * m10 + m11 * m11);
				double ax = System.Math.Atan2(-m12, cosX);
				double ay;
				double az;
				if (cosX > 1e-6)
				{
					ay = System.Math.Atan2(m02, m22);
					az = System.Math.Atan2(m10, m11);
				}
				else
				{
					// Gimbal lock (x = +-90): put the whole turn on y.
					ay = System.Math.Atan2(-m20, m00);
					az = 0.0;
				}
				return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float WrapDegrees(double radians)
		{
			float deg = (float)(radians * (180.0 / System.Math.PI));
			deg %= 360f;
			if (deg < 0f)
			{
				deg += 360f;
			}
			if (deg >= 360f)
			{
				deg -= 360f;
			}
			return deg;
		}

		// Degrees; applied Z first, then X, then Y (q = qY * qX * qZ), as in Unity.
		public static Quaternion Euler(float x, float y, float z)
		{
			double toHalfRad = System.Math.PI / 360.0;
			double hx = x * toHalfRad;
			double hy = y * toHalfRad;
			double hz = z * toHalfRad;
			double cx = System.Math.Cos(hx);
			double sx = System.Math.Sin(hx);
			double cy = System.Math.Cos(hy);
			double sy = System.Math.Sin(hy);
			double cz = System.Math.Cos(hz);
			double sz = System.Math.Sin(hz);
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-20f)
			{
				return identity;
			}
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			double fx = fromDirection.x;
			double fy = fromDirection.y;
			double fz = fromDirection.z;
			double tx = toDirection.x;
			double ty = toDirection.y;
			double tz = toDirection.z;
			double fn = System.Math.Sqrt(fx * fx + fy * fy + fz * fz);
			double tn = System.Math.Sqrt(tx * tx + ty * ty + tz * tz);
			if (fn < 1e-12 || tn < 1e-12)
			{
				return identity;
			}
			fx /= fn;
			fy /= fn;
			fz /= fn;
			tx /= tn;
			ty /= tn;
			tz /= tn;

			double d = fx * tx + fy * ty + fz * tz;
			if (d >= 1.0 - 1e-9)
			{
				return identity;
			}
			if (d <= -1.0 + 1e-9)
			{
				// Opposite: half a turn around any axis square to "from".
				double ax = 0.0;
				double ay = fz;
				double az = -fy;
				if (ay * ay + az * az < 1e-6)
				{
					// "from" lies along X: use from x up instead.
					ax = -fz;
					ay = 0.0;
					az = fx;
				}
				double an = System.Math.Sqrt(ax * ax + ay * ay + az * az);
				return new Quaternion((float)(ax / an), (float)(ay / an), (float)(az / an), 0f);
			}
			double cx = fy * tz - fz * ty;
			double cy = fz * tx - fx * tz;
			double cz = fx * ty - fy * tx;
			return Normalized(cx, cy, cz, 1.0 + d);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// +Z is turned onto forward, with +Y kept as near to up as it can be.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			double fx = forward.x;
			double fy = forward.y;
			double fz = forward.z;
			double fn = System.Math.Sqrt(fx * fx + fy * fy + fz * fz);
			// A zero forward gives identity without a word, whereas Unity also returns identity
			// but logs that the look rotation viewing vector is zero.
			if (fn < 1e-12 || double.IsNaN(fn))
			{
				return identity;
			}
			fx /= fn;
			fy /= fn;
			fz /= fn;

			// right = up x forward
			double ux = upwards.x;
			double uy = upwards.y;
			double uz = upwards.z;
			double rx = uy * fz - uz * fy;
			double ry = uz * fx - ux * fz;
			double rz = ux * fy - uy * fx;
			double rn = System.Math.Sqrt(rx * rx + ry * ry + rz * rz);
			if (rn < 1e-6 || double.IsNaN(rn))
			{
				// Up is zero or along forward: no roll to keep, take the shortest turn.
				return FromToRotation(Vector3.forward, forward);
			}
			rx /= rn;
			ry /= rn;
			rz /= rn;

			// true up = forward x right
			ux = fy * rz - fz * ry;
			uy = fz * rx - fx * rz;
			uz = fx * ry - fy * rx;

			// Matrix with columns right, up, forward.
			double m00 = rx;
			double m01 = ux;
			double m02 = fx;
			double m10 = ry;
			double m11 = uy;
			double m12 = fy;
			double m20 = rz;
			double m21 = uz;
			double m22 = fz;

			double trace = m00 + m11 + m22;
			double s;
			if (trace > 0.0)
			{
				s = System.Math.Sqrt(trace + 1.0) * 2.0;
				return Normalized((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25 * s);
			}
			if (m00 > m11 && m00 > m22)
			{
				s = System.Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				return Normalized(0.25 * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			if (m11 > m22)
			{
				s = System.Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				return Normalized((m01 + m10) / s, 0.25 * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			s = System.Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
			return Normalized((m02 + m20) / s, (m12 + m21) / s, 0.25 * s, (m10 - m01) / s);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			double tt = Mathf.Clamp01(t);
			double bx = b.x;
			double by = b.y;
			double bz = b.z;
			double bw = b.w;
			double d = (double)a.x * bx + (double)a.y * by + (double)a.z * bz + (double)a.w * bw;
			if (d < 0.0)
			{
				// Take the short way round.
				d = -d;
				bx = -bx;
				by = -by;
				bz = -bz;
				bw = -bw;
			}
			double wa;
			double wb;
			if (d > 0.9995 || double.IsNaN(d))
			{
				wa = 1.0 - tt;
				wb = tt;
			}
			else
			{
				double theta = System.Math.Acos(d);
				double sinTheta = System.Math.Sin(theta);
				wa = System.Math.Sin((1.0 - tt) * theta) / sinTheta;
				wb = System.Math.Sin(tt * theta) / sinTheta;
			}
			return Normalized(
				wa * a.x + wb * bx,
				wa * a.y + wb * by,
				wa * a.z + wb * bz,
				wa * a.w + wb * bw);
		}

		private static Quaternion Normalized(double qx, double qy, double qz, double qw)
		{
			double n = System.Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
			if (n < 1e-12 || double.IsNaN(n))
			{
				return identity;
			}
			return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
		}

		public static Quaternion operator *(Quaternion l, Quaternion r)
		{
			return new Quaternion(
				l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
				l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
				l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
				l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
		}

		// Rotates the vector: v + w * t + q x t, with t = 2 * (q x v).
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		// As in Unity: equal when the dot product is (almost) 1.
		public static bool operator ==(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 1f - 1e-6f;
		}

		public static bool operator !=(Quaternion a, Quaternion b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
			{
				return false;
			}
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(x, y, z, w);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;

		public static float Abs(float f)
		{
			return System.Math.Abs(f);
		}

		public static int Abs(int value)
		{
			return System.Math.Abs(value);
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float Sqrt(float f)
		{
			return (float)System.Math.Sqrt(f);
		}

		public static float Tan(float f)
		{
			return (float)System.Math.Tan(f);
		}

		public static float Floor(float f)
		{
			return (float)System.Math.Floor(f);
		}

		// Halves go to the even number, as in Unity.
		public static int RoundToInt(float f)
		{
			return (int)System.Math.Round(f);
		}

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8f);
		}

		// 1 for zero and up, -1 below zero, as in Unity.
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color white
		{
			get
			{
				return new Color(1f, 1f, 1f, 1f);
			}
		}

		public static Color red
		{
			get
			{
				return new Color(1f, 0f, 0f, 1f);
			}
		}

		// Approximate, as in Unity (compared as a 4-vector).
		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r;
			float dg = lhs.g - rhs.g;
			float db = lhs.b - rhs.b;
			float da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 1e-10f;
		}

		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			if (!(other is Color))
			{
				return false;
			}
			Color c = (Color)other;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString()
		{
			return "(x:" + x.ToString("F2", CultureInfo.InvariantCulture) + ", y:" + y.ToString("F2", CultureInfo.InvariantCulture)
				+ ", width:" + width.ToString("F2", CultureInfo.InvariantCulture) + ", height:" + height.ToString("F2", CultureInfo.InvariantCulture) + ")";
		}
	}

	public static class Random
	{
		private static readonly object sLock = new object();
		private static System.Random sRandom = new System.Random();

		// So tests can make runs repeatable.
		public static void InitState(int seed)
		{
			lock (sLock)
			{
				// The numbers come from System.Random, so a seed yields another sequence than the
				// same seed gives in Unity, whose generator differs.
				sRandom = new System.Random(seed);
			}
		}

		// min..max-1; min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			lock (sLock)
			{
				return sRandom.Next(min, max);
			}
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			double t;
			lock (sLock)
			{
				t = sRandom.Next(0, int.MaxValue) / (double)(int.MaxValue - 1);
			}
			return (float)(min + (max - min) * t);
		}
	}
}
