using System.Collections.Generic;

namespace REX.Common.Geometry
{
    /// <summary>
    /// A point or vector in 3D.
    /// </summary>
    public class REXxyz
    {
        public double x;
        public double y;
        public double z;

        public REXxyz()
        {
        }

        public REXxyz(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Reads only the first three entries. Extra ones are ignored, and fewer than three throw
        /// IndexOutOfRangeException.
        /// </summary>
        public REXxyz(double[] xyz)
            : this(xyz[0], xyz[1], xyz[2])
        {
        }

        /// <summary>
        /// Returns a new array on each call, so changing it does not change the point.
        /// </summary>
        public double[] getDblArray()
        {
            return new double[] { x, y, z };
        }
    }

    /// <summary>
    /// Coordinate system as double arrays; the bases are the columns of the matrix:
    /// global = x * BasisX + y * BasisY + z * BasisZ + Origin.
    /// </summary>
    public class TransformDbl
    {
        public double[] BasisX = { 1, 0, 0 };
        public double[] BasisY = { 0, 1, 0 };
        public double[] BasisZ = { 0, 0, 1 };
        public double[] Origin = { 0, 0, 0 };
    }

    /// <summary>
    /// Coordinate system as REXxyz; the same as TransformDbl.
    /// </summary>
    public class TransformREXxyz
    {
        public REXxyz BasisX = new REXxyz(1, 0, 0);
        public REXxyz BasisY = new REXxyz(0, 1, 0);
        public REXxyz BasisZ = new REXxyz(0, 0, 1);
        public REXxyz Origin = new REXxyz();

        public TransformREXxyz()
        {
        }

        /// <summary>
        /// The values are copied into new REXxyz objects, so later changes to transform's arrays do
        /// not reach this object.
        /// </summary>
        public TransformREXxyz(TransformDbl transform)
        {
            BasisX = new REXxyz(transform.BasisX);
            BasisY = new REXxyz(transform.BasisY);
            BasisZ = new REXxyz(transform.BasisZ);
            Origin = new REXxyz(transform.Origin);
        }

        public TransformDbl GetTransformDbl()
        {
            // The arrays are built fresh, so the result shares no storage with this object.
            var transform = new TransformDbl();
            transform.BasisX = BasisX.getDblArray();
            transform.BasisY = BasisY.getDblArray();
            transform.BasisZ = BasisZ.getDblArray();
            transform.Origin = Origin.getDblArray();
            return transform;
        }
    }

    public static class REXxyzExtensions
    {
        public static REXxyz getREXxyz(this double[] xyz)
        {
            return new REXxyz(xyz);
        }

        /// <summary>
        /// Points from coordinates given in groups of three.
        /// </summary>
        public static IList<REXxyz> getREXxyzArray(this double[] points)
        {
            var list = new List<REXxyz>(points.Length / 3);
            // Stops at the last whole triple and ignores any trailing values, e.g. 7 values give 2
            // points.
            for (int i = 0; i + 2 < points.Length; i += 3)
            {
                list.Add(new REXxyz(points[i], points[i + 1], points[i + 2]));
            }
            return list;
        }

        public static double X(this double[] point)
        {
            return point[0];
        }

        public static double Y(this double[] point)
        {
            return point[1];
        }

        public static double Z(this double[] point)
        {
            return point[2];
        }

        /// <summary>
        /// Number of points in coordinates given in groups of three.
        /// </summary>
        public static int PointsCount(this double[] points)
        {
            // Integer division ignores an incomplete last triple: 8 values give 2.
            return points.Length / 3;
        }

        /// <summary>
        /// The point at index in coordinates given in groups of three (a copy).
        /// </summary>
        public static double[] GetPoint(this double[] points, int index)
        {
            return REXGeometry.GetXYZ(points, index);
        }

        /// <summary>
        /// The inverse of getREXxyzArray, with three values per point laid out as x0, y0, z0, x1,
        /// and so on.
        /// </summary>
        public static double[] getDblArray(this IList<REXxyz> points)
        {
            var array = new double[3 * points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                array[3 * i] = points[i].x;
                array[3 * i + 1] = points[i].y;
                array[3 * i + 2] = points[i].z;
            }
            return array;
        }
    }
}
