// Stand-in for the host's Open API (Tekla.Structures.Geometry3d): the plain vector math that
// the plug-in calls, done for real. The host itself can't be had here.
using System;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point()
        {
        }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point)
            : this(point.X, point.Y, point.Z)
        {
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static bool operator ==(Point a, Point b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return ReferenceEquals(a, b);
            }
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Point && this == (Point)other;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
        }
    }

    public class Vector : Point
    {
        public Vector()
        {
        }

        public Vector(double x, double y, double z)
            : base(x, y, z)
        {
        }

        public Vector(Point point)
            : base(point)
        {
        }

        public double GetLength()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public double Normalize()
        {
            return Normalize(1.0);
        }

        /// <summary>Scales the vector to the given length; a zero vector stays zero.</summary>
        public double Normalize(double length)
        {
            double current = GetLength();
            if (current == 0)
            {
                return 0;
            }
            X = X / current * length;
            Y = Y / current * length;
            Z = Z / current * length;
            return length;
        }

        public Vector Cross(Vector other)
        {
            return new Vector(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        public double Dot(Vector other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        /// <summary>The angle to the other vector in radians, 0 to pi.</summary>
        public double GetAngleBetween(Vector other)
        {
            double lengths = GetLength() * other.GetLength();
            if (lengths == 0)
            {
                return 0;
            }
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, Dot(other) / lengths)));
        }
    }

    public class CoordinateSystem
    {
        public Point Origin;
        public Vector AxisX;
        public Vector AxisY;

        public CoordinateSystem()
            : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0))
        {
        }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = origin;
            AxisX = axisX;
            AxisY = axisY;
        }
    }

    public class Line
    {
        public Point Origin;
        public Vector Direction;

        public Line(Point point1, Point point2)
        {
            Origin = new Point(point1);
            Direction = new Vector(point2 - point1);
        }
    }

    public class LineSegment
    {
        public Point Point1;
        public Point Point2;

        public LineSegment(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }
    }

    public class GeometricPlane
    {
        public Point Origin;
        public Vector Normal;

        public GeometricPlane(Point origin, Vector axisX, Vector axisY)
        {
            Origin = new Point(origin);
            Normal = axisX.Cross(axisY);
        }
    }

    public static class Intersection
    {
        public static Point LineToPlane(Line line, GeometricPlane plane)
        {
            double t;
            return Parameter(line.Origin, line.Direction, plane, out t) ? At(line.Origin, line.Direction, t) : null;
        }

        public static Point LineSegmentToPlane(LineSegment segment, GeometricPlane plane)
        {
            Vector direction = new Vector(segment.Point2 - segment.Point1);
            double t;
            if (!Parameter(segment.Point1, direction, plane, out t) || t < -1e-9 || t > 1 + 1e-9)
            {
                return null;
            }
            return At(segment.Point1, direction, t);
        }

        private static bool Parameter(Point origin, Vector direction, GeometricPlane plane, out double t)
        {
            double denominator = plane.Normal.Dot(direction);
            t = 0;
            if (Math.Abs(denominator) < 1e-12 * Math.Max(1.0, plane.Normal.GetLength() * direction.GetLength()))
            {
                return false;
            }
            t = plane.Normal.Dot(new Vector(plane.Origin - origin)) / denominator;
            return true;
        }

        private static Point At(Point origin, Vector direction, double t)
        {
            return new Point(origin.X + direction.X * t, origin.Y + direction.Y * t, origin.Z + direction.Z * t);
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point point1, Point point2)
        {
            return new Vector(point2 - point1).GetLength();
        }
    }

    /// <summary>An affine transform: a rotation (rows) followed by a translation.</summary>
    public class Matrix
    {
        internal double[,] Rotation = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        internal double[] Translation = new double[3];

        public Point Transform(Point point)
        {
            double[] p = { point.X, point.Y, point.Z };
            double[] r = new double[3];
            for (int i = 0; i < 3; i++)
            {
                r[i] = Rotation[i, 0] * p[0] + Rotation[i, 1] * p[1] + Rotation[i, 2] * p[2] + Translation[i];
            }
            return new Point(r[0], r[1], r[2]);
        }

        /// <summary>The transform that applies b first, then a.</summary>
        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix result = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                result.Translation[i] = a.Translation[i];
                for (int j = 0; j < 3; j++)
                {
                    result.Rotation[i, j] = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        result.Rotation[i, j] += a.Rotation[i, k] * b.Rotation[k, j];
                    }
                    result.Translation[i] += a.Rotation[i, j] * b.Translation[j];
                }
            }
            return result;
        }
    }

    public static class MatrixFactory
    {
        /// <summary>Maps points given in the system to global coordinates.</summary>
        public static Matrix FromCoordinateSystem(CoordinateSystem system)
        {
            Vector[] axes = Axes(system);
            Matrix matrix = new Matrix();
            double[] origin = { system.Origin.X, system.Origin.Y, system.Origin.Z };
            for (int i = 0; i < 3; i++)
            {
                matrix.Rotation[i, 0] = Component(axes[0], i);
                matrix.Rotation[i, 1] = Component(axes[1], i);
                matrix.Rotation[i, 2] = Component(axes[2], i);
                matrix.Translation[i] = origin[i];
            }
            return matrix;
        }

        /// <summary>Maps global points into the system's coordinates.</summary>
        public static Matrix ToCoordinateSystem(CoordinateSystem system)
        {
            Vector[] axes = Axes(system);
            Matrix matrix = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    matrix.Rotation[i, j] = Component(axes[i], j);
                }
                matrix.Translation[i] = -axes[i].Dot(new Vector(system.Origin));
            }
            return matrix;
        }

        /// <summary>Maps points given in the first system into the second.</summary>
        public static Matrix ByCoordinateSystems(CoordinateSystem from, CoordinateSystem to)
        {
            return ToCoordinateSystem(to) * FromCoordinateSystem(from);
        }

        private static Vector[] Axes(CoordinateSystem system)
        {
            Vector x = new Vector(system.AxisX);
            x.Normalize();
            Vector z = system.AxisX.Cross(system.AxisY);
            z.Normalize();
            Vector y = z.Cross(x);
            return new Vector[] { x, y, z };
        }

        private static double Component(Vector vector, int index)
        {
            return index == 0 ? vector.X : index == 1 ? vector.Y : vector.Z;
        }
    }
}
