// Stand-in for the host application's math library: only what the add-in, the example and the
// stand-in itself use.
using System;

namespace ABB.Robotics.Math
{
    public enum Axis
    {
        X,
        Y,
        Z
    }

    public struct Vector3
    {
        public double x, y, z;

        public Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The first three components of a matrix column.
        /// </summary>
        public Vector3(Vector4 v) : this(v.x, v.y, v.z)
        {
        }

        public static Vector3 ZeroVector { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, double d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector3 && (Vector3)obj == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() * 31) ^ (z.GetHashCode() * 961); }
        public override string ToString() { return string.Format("[{0}, {1}, {2}]", x, y, z); }

        public double SquareLength() { return Dot(this); }
        public double Length() { return System.Math.Sqrt(SquareLength()); }
        public double Dot(Vector3 v) { return x * v.x + y * v.y + z * v.z; }
        public Vector3 Cross(Vector3 v) { return new Vector3(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x); }

        /// <summary>
        /// Scales this vector to unit length, in place.
        /// </summary>
        public void Normalize()
        {
            double l = Length();
            x /= l;
            y /= l;
            z /= l;
        }

        /// <summary>
        /// A unit vector perpendicular to this one.
        /// </summary>
        public Vector3 Normal()
        {
            // Crossing with the axis least aligned with this vector never gives a zero vector.
            Vector3 a = System.Math.Abs(x) <= System.Math.Abs(y) && System.Math.Abs(x) <= System.Math.Abs(z) ? new Vector3(1, 0, 0)
                : System.Math.Abs(y) <= System.Math.Abs(z) ? new Vector3(0, 1, 0) : new Vector3(0, 0, 1);
            Vector3 n = Cross(a);
            n.Normalize();
            return n;
        }
    }

    public struct Vector4
    {
        public double x, y, z, w;

        public Vector4(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public Vector4(Vector3 v, double w) : this(v.x, v.y, v.z, w)
        {
        }
    }

    /// <summary>
    /// A rigid transform held as four columns: the x, y and z axes and the translation t.
    /// </summary>
    public struct Matrix4
    {
        public Vector4 x, y, z, t;

        public Matrix4(Vector3 translation) : this(new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), translation)
        {
        }

        public Matrix4(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis, Vector3 translation)
        {
            x = new Vector4(xAxis, 0);
            y = new Vector4(yAxis, 0);
            z = new Vector4(zAxis, 0);
            t = new Vector4(translation, 1);
        }

        public static Matrix4 Identity { get { return new Matrix4(Vector3.ZeroVector); } }

        public Vector3 Translation
        {
            get { return new Vector3(t); }
            set { t = new Vector4(value, 1); }
        }

        public Vector3 GetAxisVector(Axis axis)
        {
            return new Vector3(axis == Axis.X ? x : axis == Axis.Y ? y : z);
        }

        /// <summary>
        /// Applies the whole transform to a point.
        /// </summary>
        public Vector3 MultiplyPoint(Vector3 p)
        {
            return new Vector3(x) * p.x + new Vector3(y) * p.y + new Vector3(z) * p.z + Translation;
        }

        static Vector4 Column(Matrix4 a, Vector4 c)
        {
            Vector3 v = new Vector3(a.x) * c.x + new Vector3(a.y) * c.y + new Vector3(a.z) * c.z + new Vector3(a.t) * c.w;
            return new Vector4(v, c.w);
        }

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            return new Matrix4 { x = Column(a, b.x), y = Column(a, b.y), z = Column(a, b.z), t = Column(a, b.t) };
        }

        /// <summary>
        /// Inverts this matrix in place, taking it to be a rotation and a translation.
        /// </summary>
        public void InvertRigid()
        {
            Vector3 ax = new Vector3(x), ay = new Vector3(y), az = new Vector3(z), tr = Translation;
            Vector3 rx = new Vector3(ax.x, ay.x, az.x), ry = new Vector3(ax.y, ay.y, az.y), rz = new Vector3(ax.z, ay.z, az.z);
            this = new Matrix4(rx, ry, rz, -(rx * tr.x + ry * tr.y + rz * tr.z));
        }
    }

    public struct Ray
    {
        public Vector3 Origin;
        public Vector3 Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction;
        }
    }
}
