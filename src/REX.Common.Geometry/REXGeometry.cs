/*
 * Provides static 3D geometry helpers that treat a three-element double[] as a point or vector,
 * and longer double[] arrays as consecutive x, y, z triples. Each REXxyz overload converts with
 * getDblArray, calls the array version and converts back with getREXxyz. The static tolerances are
 * read by the methods that use them: EpsilonDouble for plain numeric equality, EpsilonLength for
 * distances, snapping and direction tests, and EpsilonRadian, which the save, restore and reset
 * methods handle alongside the others. Changing a tolerance therefore changes the results of later
 * calls until it is reset or restored. Transform helpers map between local frames and global
 * coordinates, and the XY routines build on them for point-in-polygon tests, orientation, section
 * properties and circle fitting.
 */
using System;
using System.Collections.Generic;

namespace REX.Common.Geometry
{
    public class REXGeometry
    {
        /// <summary>
        /// Multiplying factors: degrees times DEGREES_TO_RADIANS gives radians, so 90 becomes π/2;
        /// RADIANS_TO_DEGREES is its reciprocal.
        /// </summary>
        public const double DEGREES_TO_RADIANS = Math.PI / 180;
        public const double RADIANS_TO_DEGREES = 180 / Math.PI;

        /// <summary>
        /// There is one stack per tolerance. SaveEpsilon pushes onto all three together so that
        /// RestoreEpsilon can pop them back as a set, the most recent save first.
        /// </summary>
        protected static Stack<double> EpsilonDoubleStack = new Stack<double>();
        protected static Stack<double> EpsilonLengthStack = new Stack<double>();
        protected static Stack<double> EpsilonRadianStack = new Stack<double>();

        /// <summary>
        /// Default tolerance for IsEqual and IsZero when no explicit epsilon is passed. Through
        /// those methods it is also the determinant test in InverseTransform, the tie and zero
        /// tests in OrientationXY, and the residual test in IsContourOnPlane.
        /// </summary>
        public static double EpsilonDouble = 0.00001;
        /// <summary>
        /// Absolute length tolerance in model units. Subtract snaps smaller components to zero,
        /// PointsAreAlmostEqual compares each axis against it, and the parallel, perpendicular and
        /// on-line tests measure their error against it.
        /// </summary>
        public static double EpsilonLength = 0.005;
        public static double EpsilonRadian = 0.00001;

        /// <summary>
        /// The reset methods write back the same literal defaults the fields start with; they leave
        /// the saved stacks untouched.
        /// </summary>
        public static void ResetEpsilonDouble()
        {
            EpsilonDouble = 0.00001;
        }

        public static void ResetEpsilonLength()
        {
            EpsilonLength = 0.005;
        }

        public static void ResetEpsilonRadian()
        {
            EpsilonRadian = 0.00001;
        }

        /// <summary>
        /// Pushes the current three tolerances so a caller can change them temporarily. Each call
        /// should be matched by one RestoreEpsilon, and nested saves unwind last-in first-out.
        /// </summary>
        public static void SaveEpsilon()
        {
            EpsilonDoubleStack.Push(EpsilonDouble);
            EpsilonLengthStack.Push(EpsilonLength);
            EpsilonRadianStack.Push(EpsilonRadian);
        }
        /// <summary>
        /// Each stack is checked before popping because Stack.Pop throws on an empty stack. A
        /// restore without a matching save therefore leaves the current values unchanged.
        /// </summary>
        public static void RestoreEpsilon()
        {
            if (EpsilonDoubleStack.Count > 0)
            { EpsilonDouble = EpsilonDoubleStack.Pop(); }
            if (EpsilonLengthStack.Count > 0)
            { EpsilonLength = EpsilonLengthStack.Pop(); }
            if (EpsilonRadianStack.Count > 0)
            { EpsilonRadian = EpsilonRadianStack.Pop(); }
        }


        /// <summary>
        /// Rounds to the nearest whole degree using Math.Round's default midpoint-to-even rule, so
        /// π/4 gives 45 and halfway values go to the even neighbour.
        /// </summary>
        public static int RadiansToDegrees(double radians)
        {
            return (int)Math.Round(radians * RADIANS_TO_DEGREES);
        }

        public static double DegreesToRadians(int degrees)
        {
            return (double)degrees * DEGREES_TO_RADIANS;
        }

        /// <summary>
        /// The comparison is strict: a difference exactly equal to eps counts as not equal, and a
        /// NaN input always gives false.
        /// </summary>
        public static bool IsEqual(double val1, double val2, double eps)
        {
            return (Math.Abs(val1 - val2) < eps);
        }
        public static bool IsEqual(double val1, double val2)
        {
            return IsEqual(val1, val2, EpsilonDouble);
        }
        /// <summary>
        /// Uses EpsilonDouble (1e-5 by default), not EpsilonLength, so it is much stricter than the
        /// length-based checks elsewhere.
        /// </summary>
        public static bool IsZero(double val)
        {
            return IsEqual(val, 0.0);
        }
        /// <summary>
        /// Only indices 0 to 2 are read. Extra elements are ignored, and a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static double GetDistance(double[] p1, double[] p2)
        {
            double dx = p1[0] - p2[0];
            double dy = p1[1] - p2[1];
            double dz = p1[2] - p2[2];
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static double GetDistance(REXxyz p1, REXxyz p2)
        {
            return GetDistance(p1.getDblArray(), p2.getDblArray());
        }

        public static double GetLength(double[] vector)
        {
            double dX = vector[0];
            double dY = vector[1];
            double dZ = vector[2];

            return Math.Sqrt(dX * dX + dY * dY + dZ * dZ);
        }
        public static double GetLength(REXxyz vector)
        {
            return GetLength(vector.getDblArray());
        }

        /// <summary>
        /// Returns the unsigned angle in radians, from 0 to π. The cosine is clamped to [-1, 1]
        /// because rounding can push it slightly outside, and Math.Acos would then return NaN. If
        /// either vector has zero length the cosine stays 1 and the result is 0. Example: (1,0,0)
        /// and (0,1,0) give Acos(0) = π/2.
        /// </summary>
        public static double AngleBetween(double[] vector1, double[] vector2)
        {
            double length1 = GetLength(vector1);
            double length2 = GetLength(vector2);
            double dProduct = 1;
            if (length1*length2 > 0.0)
            {
                dProduct = Math.Max(-1, Math.Min(1, DotProduct(vector1, vector2) / (length1 * length2)));
            }

            return Math.Acos(dProduct);
        }
        public static double AngleBetween(REXxyz vector1, REXxyz vector2)
        {
            return AngleBetween(vector1.getDblArray(), vector2.getDblArray());
        }

        /// <summary>
        /// Copies the point at index out of a flat x,y,z array. The point count is Length / 3
        /// rounded down, so trailing elements that do not form a full triple are never reached. An
        /// empty array or an index outside 0..count-1 yields null. Example: a 7-element array holds
        /// 2 points, so index 2 returns null.
        /// </summary>
        public static double[] GetXYZ(double[] pts, int index)
        {
            if (pts.Length != 0)
            {
                int nxyz = pts.Length / 3;
                if (index >= 0 && index < nxyz)
                {
                    double[] xyz = new double[3];
                    xyz[0] = pts[index * 3 + 0];
                    xyz[1] = pts[index * 3 + 1];
                    xyz[2] = pts[index * 3 + 2];
                    return xyz;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike Add, each component whose magnitude is below EpsilonLength is snapped to exactly
        /// 0. With the default 0.005, (1.002,0,0) minus (1,0,0) is the zero vector, which later
        /// becomes a zero unit vector. As a result, direction and parallel tests built on Subtract
        /// see nearly axis-aligned edges as exactly aligned.
        /// </summary>
        public static double[] Subtract(double[] pEnd, double[] pStart)
        {
            double dX = pEnd[0] - pStart[0];
            double dY = pEnd[1] - pStart[1];
            double dZ = pEnd[2] - pStart[2];
            if (Math.Abs(dX) < EpsilonLength) dX = 0;
            if (Math.Abs(dY) < EpsilonLength) dY = 0;
            if (Math.Abs(dZ) < EpsilonLength) dZ = 0;
            return new double[] { dX, dY, dZ };
        }
        public static REXxyz Subtract(REXxyz pEnd, REXxyz pStart)
        {
            return Subtract(pEnd.getDblArray(), pStart.getDblArray()).getREXxyz();
        }

        /// <summary>
        /// Plain component-wise sum, with no tolerance snapping.
        /// </summary>
        public static double[] Add(double[] p1, double[] p2)
        {
            double dx = p1[0] + p2[0];
            double dy = p1[1] + p2[1];
            double dz = p1[2] + p2[2];
            return new double[] { dx, dy, dz };
        }
        public static REXxyz Add(REXxyz p1, REXxyz p2)
        {
            return Add(p1.getDblArray(), p2.getDblArray()).getREXxyz();
        }
        public static REXxyz Multiply(REXxyz vector, double scalar)
        {
            return Multiply(vector.getDblArray(), scalar).getREXxyz();
        }
        public static double[] Multiply(double[] vector, double scalar)
        {
            double dX = vector[0] * scalar;
            double dY = vector[1] * scalar;
            double dZ = vector[2] * scalar;
            return new double[] { dX, dY, dZ };
        }
        /// <summary>
        /// Right-handed cross product: (1,0,0) × (0,1,0) gives (0,0,1), and swapping the arguments
        /// flips the sign.
        /// </summary>
        public static double[] CrossProduct(double[] vector1, double[] vector2)
        {
            double dX = (vector1[1] * vector2[2]) - (vector1[2] * vector2[1]);
            double dY = (vector1[2] * vector2[0]) - (vector1[0] * vector2[2]);
            double dZ = (vector1[0] * vector2[1]) - (vector1[1] * vector2[0]);
            return new double[] { dX, dY, dZ };
        }
        public static REXxyz CrossProduct(REXxyz vector1, REXxyz vector2)
        {
            return CrossProduct(vector1.getDblArray(), vector2.getDblArray()).getREXxyz();
        }

        public static double DotProduct(double[] vector1, double[] vector2)
        {
            return vector1[0] * vector2[0] + vector1[1] * vector2[1] + vector1[2] * vector2[2];
        }
        public static double DotProduct(REXxyz vector1, REXxyz vector2)
        {
            return DotProduct(vector1.getDblArray(), vector2.getDblArray());
        }

        /// <summary>
        /// A zero-length input returns (0,0,0) instead of dividing by zero, so callers see a dot
        /// product of 0 with it. AreVectorsParallel therefore reports false and
        /// PerpendicularVectors reports true for a zero vector.
        /// </summary>
        public static double[] GetUnitVector(double[] vector)
        {
            double dX = 0;
            double dY = 0;
            double dZ = 0;

            double length = GetLength(vector);

            if (length > 0)
            {
                dX = vector[0] / length;
                dY = vector[1] / length;
                dZ = vector[2] / length;
            }

            return new double[] { dX, dY, dZ };
        }
        public static REXxyz GetUnitVector(REXxyz vector)
        {
            return GetUnitVector(vector.getDblArray()).getREXxyz();
        }


        /// <summary>
        /// Recursive Hoare-style quicksort over the columns of a [coordinate, point] array. Each
        /// column is one point, ordered by its value in row rowIndex, between columns minColIndex
        /// and maxColIndex inclusive. The pivot is the value in the first column of the range, and
        /// the sort is not stable, so points with equal keys may change order.
        /// </summary>
        internal static void QuickSortSpec(ref double[,] points, int rowIndex, int minColIndex, int maxColIndex)
        {
            int left = minColIndex;
            int right = maxColIndex;
            double key = points[rowIndex, minColIndex];

            do
            {
                while (points[rowIndex, left] < key) left += 1;
                while (key < points[rowIndex, right]) right -= 1;
                // Swapping every row of the two columns keeps each point's coordinates together.
                // Stepping both cursors past the swapped pair guarantees progress even when both
                // values equal the pivot.
                if (left <= right)
                {
                    for (int i = points.GetLowerBound(0); i <= points.GetUpperBound(0); i++)
                    {
                        double x = points[i, left];
                        points[i, left] = points[i, right];
                        points[i, right] = x;
                    }
                    left += 1;
                    right -= 1;
                }
            }
            while (left <= right);
            // After the cursors cross, columns minColIndex..right hold keys no greater than the
            // pivot and columns left..maxColIndex hold keys no smaller, so each side can be sorted
            // on its own.
            if (minColIndex < right) QuickSortSpec(ref points, rowIndex, minColIndex, right);
            if (left < maxColIndex) QuickSortSpec(ref points, rowIndex, left, maxColIndex);
        }
        /// <summary>
        /// Uses the array's own bounds in dimension 1, so the whole point range is sorted even when
        /// the lower bound is not zero.
        /// </summary>
        internal static void SortByRow(ref double[,] points, int rowIndex)
        {
            QuickSortSpec(ref points, rowIndex, points.GetLowerBound(1), points.GetUpperBound(1));
        }
        /// <summary>
        /// Sorts points in place by x (row 0); SortByY and SortByZ use rows 1 and 2. Example:
        /// columns (3,0,0) and (1,5,0) become (1,5,0) and (3,0,0).
        /// </summary>
        public static void SortByX(ref double[,] points)
        {
            SortByRow(ref points, 0);
        }
        public static void SortByY(ref double[,] points)
        {
            SortByRow(ref points, 1);
        }
        public static void SortByZ(ref double[,] points)
        {
            SortByRow(ref points, 2);
        }

        /// <summary>
        /// Builds the transform that applies t2 first and then t1. Each result basis vector is t1's
        /// 3x3 matrix times the matching t2 basis vector, and the origin is t2's origin mapped
        /// through t1. So TransformSinglePt2Global(p, result) equals
        /// TransformSinglePt2Global(TransformSinglePt2Global(p, t2), t1). Example: t1 a pure shift
        /// by (10,0,0) and t2 a pure shift by (0,5,0) give an identity basis with origin (10,5,0).
        /// </summary>
        public static TransformDbl CompositeTransform(TransformDbl t1, TransformDbl t2)
        {
            var trans = new TransformDbl();

            trans.BasisX[0] = t1.BasisX[0] * t2.BasisX[0] + t1.BasisY[0] * t2.BasisX[1] + t1.BasisZ[0] * t2.BasisX[2];
            trans.BasisX[1] = t1.BasisX[1] * t2.BasisX[0] + t1.BasisY[1] * t2.BasisX[1] + t1.BasisZ[1] * t2.BasisX[2];
            trans.BasisX[2] = t1.BasisX[2] * t2.BasisX[0] + t1.BasisY[2] * t2.BasisX[1] + t1.BasisZ[2] * t2.BasisX[2];
            trans.BasisY[0] = t1.BasisX[0] * t2.BasisY[0] + t1.BasisY[0] * t2.BasisY[1] + t1.BasisZ[0] * t2.BasisY[2];
            trans.BasisY[1] = t1.BasisX[1] * t2.BasisY[0] + t1.BasisY[1] * t2.BasisY[1] + t1.BasisZ[1] * t2.BasisY[2];
            trans.BasisY[2] = t1.BasisX[2] * t2.BasisY[0] + t1.BasisY[2] * t2.BasisY[1] + t1.BasisZ[2] * t2.BasisY[2];
            trans.BasisZ[0] = t1.BasisX[0] * t2.BasisZ[0] + t1.BasisY[0] * t2.BasisZ[1] + t1.BasisZ[0] * t2.BasisZ[2];
            trans.BasisZ[1] = t1.BasisX[1] * t2.BasisZ[0] + t1.BasisY[1] * t2.BasisZ[1] + t1.BasisZ[1] * t2.BasisZ[2];
            trans.BasisZ[2] = t1.BasisX[2] * t2.BasisZ[0] + t1.BasisY[2] * t2.BasisZ[1] + t1.BasisZ[2] * t2.BasisZ[2];

            trans.Origin = TransformSinglePt2Global(t2.Origin, t1);

            return trans;
        }
        /// <summary>
        /// Same matrix product as the TransformDbl overload, written out on the x, y and z members
        /// of REXxyz.
        /// </summary>
        public static TransformREXxyz CompositeTransform(TransformREXxyz t1, TransformREXxyz t2)
        {
            var trans = new TransformREXxyz();

            trans.BasisX.x = t1.BasisX.x * t2.BasisX.x + t1.BasisY.x * t2.BasisX.y + t1.BasisZ.x * t2.BasisX.z;
            trans.BasisX.y = t1.BasisX.y * t2.BasisX.x + t1.BasisY.y * t2.BasisX.y + t1.BasisZ.y * t2.BasisX.z;
            trans.BasisX.z = t1.BasisX.z * t2.BasisX.x + t1.BasisY.z * t2.BasisX.y + t1.BasisZ.z * t2.BasisX.z;
            trans.BasisY.x = t1.BasisX.x * t2.BasisY.x + t1.BasisY.x * t2.BasisY.y + t1.BasisZ.x * t2.BasisY.z;
            trans.BasisY.y = t1.BasisX.y * t2.BasisY.x + t1.BasisY.y * t2.BasisY.y + t1.BasisZ.y * t2.BasisY.z;
            trans.BasisY.z = t1.BasisX.z * t2.BasisY.x + t1.BasisY.z * t2.BasisY.y + t1.BasisZ.z * t2.BasisY.z;
            trans.BasisZ.x = t1.BasisX.x * t2.BasisZ.x + t1.BasisY.x * t2.BasisZ.y + t1.BasisZ.x * t2.BasisZ.z;
            trans.BasisZ.y = t1.BasisX.y * t2.BasisZ.x + t1.BasisY.y * t2.BasisZ.y + t1.BasisZ.y * t2.BasisZ.z;
            trans.BasisZ.z = t1.BasisX.z * t2.BasisZ.x + t1.BasisY.z * t2.BasisZ.y + t1.BasisZ.z * t2.BasisZ.z;

            trans.Origin = TransformSinglePt2Global(t2.Origin, t1);
            return trans;
        }

        /// <summary>
        /// Returns a frame whose Z axis is the unit normal and whose origin is the given point; the
        /// in-plane X axis is chosen arbitrarily. For a non-vertical plane, it lifts the point one
        /// unit further in x and y onto the plane by solving a·x + b·y + c·z + d = 0 for z, so X
        /// points along (1, 1, Δz). Y is Normal × X, which gives a right-handed X, Y, Z. Example:
        /// origin (0,0,0) and normal (0,0,1) give X = (1,1,0)/√2 and Y = (−1,1,0)/√2.
        /// </summary>
        public static TransformDbl GetAnyTransformOfPlane(double[] Origin, double[] Normal)
        {
            double d = GetD(Origin, Normal);
            double a = Normal[0], b = Normal[1], c = Normal[2];
            double x1 = Origin[0] + 1.0, y1 = Origin[1] + 1.0, z1 = 0.0;
            double[] PointX;
            // When the normal's z component is within EpsilonLength of zero, solving for z would
            // divide by almost nothing, so global (0,0,1) is taken as the X direction instead.
            // That direction lies in the plane exactly when c is 0.
            if (Math.Abs(c) > EpsilonLength)
            {
                z1 = -(a * x1 + b * y1 + d) / c;
                PointX = NewPoint(x1 - Origin[0], y1 - Origin[1], z1 - Origin[2]);
            }
            else
                PointX = new double[] { 0.0, 0.0, 1.0 };
            double[] PointY = CrossProduct(Normal, PointX);
            TransformDbl trans = new TransformDbl();
            trans.BasisX = GetUnitVector(PointX);
            trans.BasisY = GetUnitVector(PointY);
            trans.BasisZ = GetUnitVector(Normal);
            trans.Origin = Origin;
            return trans;
        }
        /// <summary>
        /// Inverts a general affine transform, not only orthonormal ones. The 3x3 basis matrix is
        /// inverted by its adjugate divided by the determinant, and the new origin is minus that
        /// inverse applied to the old origin. Returns null when the determinant is within
        /// EpsilonDouble of zero. This is an absolute test, so a basis uniformly scaled by 0.01
        /// (determinant 1e-6) also returns null with the default tolerance.
        /// </summary>
        public static TransformDbl InverseTransform(TransformDbl trans)
        {
            TransformDbl inverseMat = new TransformDbl();
            double a1 = trans.BasisX[0], a2 = trans.BasisX[1], a3 = trans.BasisX[2];
            double b1 = trans.BasisY[0], b2 = trans.BasisY[1], b3 = trans.BasisY[2];
            double c1 = trans.BasisZ[0], c2 = trans.BasisZ[1], c3 = trans.BasisZ[2];
            double x = trans.Origin[0], y = trans.Origin[1], z = trans.Origin[2];
            double det = a1 * b2 * c3 + a2 * b3 * c1 + a3 * b1 * c2 -
                                   c1 * b2 * a3 - c2 * b3 * a1 - c3 * b1 * a2;
            if (IsEqual(det, 0.0)) return null;
            inverseMat.BasisX[0] = (b2 * c3 - c2 * b3) / det;
            inverseMat.BasisX[1] = -(a2 * c3 - c2 * a3) / det;
            inverseMat.BasisX[2] = (a2 * b3 - b2 * a3) / det;
            inverseMat.BasisY[0] = -(b1 * c3 - c1 * b3) / det;
            inverseMat.BasisY[1] = (a1 * c3 - c1 * a3) / det;
            inverseMat.BasisY[2] = -(a1 * b3 - b1 * a3) / det;
            inverseMat.BasisZ[0] = (b1 * c2 - c1 * b2) / det;
            inverseMat.BasisZ[1] = -(a1 * c2 - c1 * a2) / det;
            inverseMat.BasisZ[2] = (a1 * b2 - b1 * a2) / det;
            // For p' = M·p + o the inverse is p = M⁻¹·p' − M⁻¹·o; this computes the second term
            // with the inverse basis columns just filled in.
            inverseMat.Origin[0] = -(x * inverseMat.BasisX[0] + y * inverseMat.BasisY[0] + z * inverseMat.BasisZ[0]);
            inverseMat.Origin[1] = -(x * inverseMat.BasisX[1] + y * inverseMat.BasisY[1] + z * inverseMat.BasisZ[1]);
            inverseMat.Origin[2] = -(x * inverseMat.BasisX[2] + y * inverseMat.BasisY[2] + z * inverseMat.BasisZ[2]);
            return inverseMat;
        }
        public static TransformREXxyz GetAnyTransformOfPlane(REXxyz origin, REXxyz normal)
        {
            return new TransformREXxyz(GetAnyTransformOfPlane(origin.getDblArray(), normal.getDblArray()));
        }

        /// <summary>
        /// Applies TransformSinglePt2Global to every x,y,z triple. The index is advanced twice
        /// inside the body and once by the loop, so each pass reads three values and writes the
        /// result back at i-2..i. The input length must be a multiple of 3; otherwise the reads run
        /// past the end and throw.
        /// </summary>
        public static double[] TransformManyPt2Global(double[] points, TransformDbl transform)
        {
            double[] point = new double[3];

            double[] retVal = new double[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                i += 0;
                point[0] = points[i]; i++;
                point[1] = points[i]; i++;
                point[2] = points[i];

                point = TransformSinglePt2Global(point, transform);
                retVal[i - 2] = point[0];
                retVal[i - 1] = point[1];
                retVal[i - 0] = point[2];
            }
            return retVal;
        }
        /// <summary>
        /// With a null transform, the same list instance is returned, not a copy.
        /// </summary>
        public static IList<REXxyz> TransformManyPt2Global(IList<REXxyz> points, TransformREXxyz transform)
        {
            if (transform != null)
                return TransformManyPt2Global(points.getDblArray(), transform.GetTransformDbl()).getREXxyzArray();
            return points;
        }
        /// <summary>
        /// Local to global: the result is x·BasisX + y·BasisY + z·BasisZ + Origin, so the basis
        /// vectors are the global directions of the local axes. Example: an identity basis with
        /// origin (10,0,0) maps (1,2,3) to (11,2,3). A null transform returns the input array
        /// itself, so writing into the result changes the caller's point.
        /// </summary>
        public static double[] TransformSinglePt2Global(double[] point, TransformDbl transform)
        {
            if (transform != null)
            {
                double x = point[0];
                double y = point[1];
                double z = point[2];

                double[] ex = transform.BasisX;
                double[] ey = transform.BasisY;
                double[] ez = transform.BasisZ;
                double[] org = transform.Origin;

                double newx = x * ex[0] + y * ey[0] + z * ez[0] + org[0];
                double newy = x * ex[1] + y * ey[1] + z * ez[1] + org[1];
                double newz = x * ex[2] + y * ey[2] + z * ez[2] + org[2];

                return new double[] { newx, newy, newz };
            }

            return point;
        }
        public static REXxyz TransformSinglePt2Global(REXxyz point, TransformREXxyz transform)
        {
            if (transform != null)
                return TransformSinglePt2Global(point.getDblArray(), transform.GetTransformDbl()).getREXxyz();

            return point;
        }

        /// <summary>
        /// Triple-by-triple counterpart of TransformManyPt2Global using TransformSinglePt2Local,
        /// with the same multiple-of-3 length requirement.
        /// </summary>
        public static double[] TransformManyPt2Local(double[] points, TransformDbl transform)
        {
            double[] point = new double[3];

            double[] retVal = new double[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                i += 0;
                point[0] = points[i]; i++;
                point[1] = points[i]; i++;
                point[2] = points[i];

                point = TransformSinglePt2Local(point, transform);
                retVal[i - 2] = point[0];
                retVal[i - 1] = point[1];
                retVal[i - 0] = point[2];
            }
            return retVal;
        }
        public static IList<REXxyz> TransformManyPt2Local(IList<REXxyz> points, TransformREXxyz transform)
        {
            if (transform != null)
                return TransformManyPt2Local(points.getDblArray(), transform.GetTransformDbl()).getREXxyzArray();

            return points;
        }

        /// <summary>
        /// Global to local: subtracts the origin, then takes the dot product with each basis
        /// vector. This inverts TransformSinglePt2Global only when the basis is orthonormal; for
        /// skewed or scaled bases, InverseTransform followed by TransformSinglePt2Global gives the
        /// exact inverse. Example: an identity basis with origin (10,0,0) maps (11,2,3) back to
        /// (1,2,3).
        /// </summary>
        public static double[] TransformSinglePt2Local(double[] point, TransformDbl transform)
        {
            if (transform != null)
            {
                double[] ex = transform.BasisX;
                double[] ey = transform.BasisY;
                double[] ez = transform.BasisZ;
                double[] org = transform.Origin;

                double newx = point[0] - org[0];
                double newy = point[1] - org[1];
                double newz = point[2] - org[2];

                double x = newx * ex[0] + newy * ex[1] + newz * ex[2];
                double y = newx * ey[0] + newy * ey[1] + newz * ey[2];
                double z = newx * ez[0] + newy * ez[1] + newz * ez[2];

                return new double[] { x, y, z };
            }

            return point;
        }
        public static REXxyz TransformSinglePt2Local(REXxyz point, TransformREXxyz transform)
        {
            if (transform != null)
                return TransformSinglePt2Local(point.getDblArray(), transform.GetTransformDbl()).getREXxyz();

            return point;
        }

        /// <summary>
        /// Same as TransformSinglePt2Global but without adding the origin, because directions do
        /// not move under translation. A null transform returns the input array.
        /// </summary>
        public static double[] TransformVector2Global(double[] vector, TransformDbl transform)
        {
            if (transform != null)
            {
                double x = vector[0];
                double y = vector[1];
                double z = vector[2];

                double[] ex = transform.BasisX;
                double[] ey = transform.BasisY;
                double[] ez = transform.BasisZ;

                double xx = x * ex[0] + y * ey[0] + z * ez[0];
                double yy = x * ex[1] + y * ey[1] + z * ez[1];
                double zz = x * ex[2] + y * ey[2] + z * ez[2];

                return new double[] { xx, yy, zz };
            }

            return vector;
        }
        public static REXxyz TransformVector2Global(REXxyz vector, TransformREXxyz transform)
        {
            if (transform != null)
                return TransformVector2Global(vector.getDblArray(), transform.GetTransformDbl()).getREXxyz();
            return vector;
        }
        /// <summary>
        /// Projects the vector onto each basis axis (the transpose of the global mapping), which
        /// undoes TransformVector2Global for orthonormal bases.
        /// </summary>
        public static double[] TransformVector2Local(double[] vector, TransformDbl transform)
        {
            if (transform != null)
            {
                double x = vector[0];
                double y = vector[1];
                double z = vector[2];

                double[] ex = transform.BasisX;
                double[] ey = transform.BasisY;
                double[] ez = transform.BasisZ;

                double xx = x * ex[0] + y * ex[1] + z * ex[2];
                double yy = x * ey[0] + y * ey[1] + z * ey[2];
                double zz = x * ez[0] + y * ez[1] + z * ez[2];

                return new double[] { xx, yy, zz };
            }

            return vector;
        }
        public static REXxyz TransformVector2Local(REXxyz vector, TransformREXxyz transform)
        {
            if (transform != null)
                return TransformVector2Local(vector.getDblArray(), transform.GetTransformDbl()).getREXxyz();
            return vector;
        }

        /// <summary>
        /// Rotates each triple counterclockwise by Ang radians about the global Z axis through the
        /// origin, copying z unchanged; it uses the same triple stepping and length rule as
        /// TransformManyPt2Global. Example: (1,0,5) with Ang = π/2 becomes (0,1,5), up to rounding.
        /// </summary>
        public static double[] RotateXYAntiClockwiseManyPoints(double[] points, double Ang)
        {
            double[] pt = new double[3];

            double[] retVal = new double[points.Length];
            double cos = Math.Cos(Ang);
            double sin = Math.Sin(Ang);
            for (int i = 0; i < points.Length; i++)
            {
                i += 0;
                pt[0] = points[i]; i++;
                pt[1] = points[i]; i++;
                pt[2] = points[i];

                double[] _pt = new double[] { cos * pt[0] - sin * pt[1], sin * pt[0] + cos * pt[1], pt[2] };
                retVal[i - 2] = _pt[0];
                retVal[i - 1] = _pt[1];
                retVal[i - 0] = _pt[2];
            }
            return retVal;
        }
        public static IList<REXxyz> RotateXYAntiClockwiseManyPoints(IList<REXxyz> points, double angle)
        {
            return RotateXYAntiClockwiseManyPoints(points.getDblArray(), angle).getREXxyzArray();
        }

        /// <summary>
        /// Uses the transposed rotation matrix, i.e. a rotation by −Ang, so (0,1,0) with π/2
        /// becomes (1,0,0).
        /// </summary>
        public static double[] RotateXYClockwiseManyPoints(double[] points, double Ang)
        {
            double[] pt = new double[3];

            double[] retVal = new double[points.Length];
            double cos = Math.Cos(Ang);
            double sin = Math.Sin(Ang);
            for (int i = 0; i < points.Length; i++)
            {
                i += 0;
                pt[0] = points[i]; i++;
                pt[1] = points[i]; i++;
                pt[2] = points[i];

                double[] _pt = new double[] { cos * pt[0] + sin * pt[1], -sin * pt[0] + cos * pt[1], pt[2] };
                retVal[i - 2] = _pt[0];
                retVal[i - 1] = _pt[1];
                retVal[i - 0] = _pt[2];
            }
            return retVal;
        }
        public static IList<REXxyz> RotateXYClockwiseManyPoints(IList<REXxyz> points, double angle)
        {
            return RotateXYClockwiseManyPoints(points.getDblArray(), angle).getREXxyzArray();
        }

        /// <summary>
        /// Single-point clockwise rotation about the Z axis through the origin; z is kept.
        /// </summary>
        public static double[] RotateXYClockwise(double[] pt, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new double[] { cos * pt[0] + sin * pt[1], -sin * pt[0] + cos * pt[1], pt[2] };
        }
        public static REXxyz RotateXYClockwise(REXxyz pt, double angle)
        {
            return RotateXYClockwise(pt.getDblArray(), angle).getREXxyz();
        }

        /// <summary>
        /// Counterclockwise rotation is the clockwise rotation with the angle negated.
        /// </summary>
        public static double[] RotateXYAntiClockwise(double[] pt, double angle)
        {
            return RotateXYClockwise(pt, -angle);
        }
        public static REXxyz RotateXYAntiClockwise(REXxyz point, double angle)
        {
            return RotateXYAntiClockwise(point.getDblArray(), angle).getREXxyz();
        }

        /// <summary>
        /// Rotates about a vertical axis through center. It works on a copy so the caller's point
        /// is not modified: it shifts x and y by the center, rotates, then shifts back. The
        /// center's z is ignored. Example: (2,1,0) rotated clockwise about (1,1,0) by π/2 gives
        /// (1,0,0).
        /// </summary>
        public static double[] RotateXYClockwise(double[] pt, double[] center, double angle)
        {
            double[] pt_center = new double[] { pt[0], pt[1], pt[2] };
            pt_center[0] -= center[0];
            pt_center[1] -= center[1];
            double[] pt_loc = RotateXYClockwise(pt_center, angle);
            pt_loc[0] += center[0];
            pt_loc[1] += center[1];
            return pt_loc;
        }
        public static REXxyz RotateXYClockwise(REXxyz pt, REXxyz center, double angle)
        {
            return RotateXYClockwise(pt.getDblArray(), center.getDblArray(), angle).getREXxyz();
        }

        public static double[] RotateXYAntiClockwise(double[] pt, double[] center, double angle)
        {
            return RotateXYClockwise(pt, center, -angle);
        }

        /// <summary>
        /// Needs at least one argument; an empty call throws IndexOutOfRangeException when reading
        /// val[0].
        /// </summary>
        public static double MinVal(params double[] val)
        {
            double ret = val[0];
            for (int i = 1; i < val.Length; i++)
            {
                if (ret > val[i]) ret = val[i];
            }
            return ret;
        }

        /// <summary>
        /// Mirror of MinVal that keeps the largest value, with the same one-argument minimum.
        /// </summary>
        public static double MaxVal(params double[] val)
        {
            double ret = val[0];
            for (int i = 1; i < val.Length; i++)
            {
                if (ret < val[i]) ret = val[i];
            }
            return ret;
        }

        /// <summary>
        /// Direction angle of the XY projection of p1→p2, measured from +X in radians; z is
        /// ignored. For dxx ≠ 0, it forms cos = dxx/dl and |sin| = √(1−cos²); Atan(−cos/|sin|) +
        /// 2·Atan(1) (which is π/2) then equals Acos(cos), in the range 0..π. The sign is flipped
        /// when dyy is below −EpsilonLength, giving the range −π..π. Examples: (1,1) gives π/4, and
        /// (1,−1) gives −π/4. Coincident points give 0.
        /// </summary>
        public static double AngleBetweenX(double[] p1, double[] p2)
        {
            double dxx = p2[0] - p1[0];
            double dyy = p2[1] - p1[1];
            double dl = Math.Sqrt(dxx * dxx + dyy * dyy);
            double alpha = 0;

            if (dl == 0)
                return alpha;

            if (dxx != 0)
            {
                alpha = dxx / dl;
                double z = Math.Sqrt(-alpha * alpha + 1);
                // When |sin| is within EpsilonLength the direction is taken as horizontal: a
                // leftward segment yields −π (or π after the sign flip if dyy is below
                // −EpsilonLength), and a rightward one yields 0.
                if (Math.Abs(z) > EpsilonLength)
                {
                    alpha = Math.Atan(-alpha / z) + 2.0 * Math.Atan(1);
                }
                else
                {
                    alpha = (dxx < -EpsilonLength) ? -Math.PI : 0;
                }
                if (dyy < -EpsilonLength)
                    alpha = -alpha;
            }
            else if (dyy != 0)
            {
                // Here dxx is exactly zero, so dyy/dl is exactly ±1 and |sin| is 0. The result is
                // π/2 for an upward segment and −π/2 for a downward one.
                alpha = dyy / dl;
                double z = Math.Sqrt(-alpha * alpha + 1);
                if (Math.Abs(z) > EpsilonLength)
                {
                    alpha = Math.Atan(-alpha / z);
                }
                else
                {
                    alpha = Math.PI / 2 * dyy / Math.Abs(dyy);
                }
                if (dxx < -EpsilonLength)
                    alpha = -alpha;
            }
            return alpha;
        }
        public static double AngleBetweenX(REXxyz p1, REXxyz p2)
        {
            return AngleBetweenX(p1.getDblArray(), p2.getDblArray());
        }

        /// <summary>
        /// Returns the axis-aligned bounding box as six values: min x, y, z, then max x, y, z, i.e.
        /// two points. Input with fewer than two points, or a length that is not a multiple of 3,
        /// gives null. Example: (0,0,0) and (2,1,5) give [0,0,0, 2,1,5].
        /// </summary>
        public static double[] GetBoundaryBox(double[] section)
        {
            int i = section.Length / 3;
            if (i > 1 && i * 3 == section.Length)
            {
                double[] dblArray = new double[6];
                if (section.Length != 0)
                {
                    // Both corners start at the first point, so every comparison has a real value
                    // to beat.
                    dblArray[0] = section[0];
                    dblArray[1] = section[1];
                    dblArray[2] = section[2];
                    dblArray[3] = dblArray[0];
                    dblArray[4] = dblArray[1];
                    dblArray[5] = dblArray[2];
                    for (i = 0; i < section.Length;)
                    {
                        dblArray[0] = (dblArray[0] > section[i]) ? section[i] : dblArray[0];
                        dblArray[3] = (dblArray[3] < section[i]) ? section[i] : dblArray[3];
                        i += 1;
                        dblArray[1] = (dblArray[1] > section[i]) ? section[i] : dblArray[1];
                        dblArray[4] = (dblArray[4] < section[i]) ? section[i] : dblArray[4];
                        i += 1;
                        dblArray[2] = (dblArray[2] > section[i]) ? section[i] : dblArray[2];
                        dblArray[5] = (dblArray[5] < section[i]) ? section[i] : dblArray[5];
                        i += 1;
                    }
                    return dblArray;
                }
            }
            return null;
        }
        /// <summary>
        /// Gives the min and max corners as two REXxyz, or null when the array version rejects the
        /// input.
        /// </summary>
        public static IList<REXxyz> GetBoundaryBox(IList<REXxyz> section)
        {
            var Point = GetBoundaryBox(section.getDblArray());
            return Point != null ? Point.getREXxyzArray() : null;
        }

        /// <summary>
        /// Linear interpolation from StartValue at distance 0 to EndValue at total_length.
        /// Distances outside that range extrapolate, and a non-positive total_length returns 0, not
        /// StartValue. Example: total 10, distance 2.5 and values 100 to 200 give step 10 and
        /// result 125.
        /// </summary>
        public static double Interpolate(double total_length, double distance, double StartValue, double EndValue)
        {
            if (total_length > 0.0)
            {
                double step;
                double s = StartValue;
                step = (EndValue - s) / total_length;
                return (step * distance + s);
            }
            return 0.0;
        }

        /// <summary>
        /// Perpendicular distance in the XY plane from pt to the infinite line through pt1 and pt2.
        /// A non-vertical line is written as −y + b·x + c = 0 with slope b. When the x spread is
        /// within EpsilonLength, the line is treated as x = pt1.x. Example: line (0,0)–(2,2) and
        /// point (0,2) give |−2|/√2 = √2.
        /// </summary>
        public static double GetDistanceToLine2D(double[] pt1, double[] pt2, double[] pt)
        {
            double a, b, c;
            if (Math.Abs(pt1[0] - pt2[0]) > EpsilonLength)
            {
                a = -1.0;
                b = (pt2[1] - pt1[1]) / (pt2[0] - pt1[0]);
                c = pt1[1] - b * pt1[0];
            }
            else
            {
                a = 0.0;
                b = 1.0;
                c = -pt1[0];
            }
            return Math.Abs(a * pt[1] + b * pt[0] + c) / Math.Sqrt(a * a + b * b);
        }

        public static double[] NewPoint(double x, double y, double z)
        {
            return new double[] { x, y, z };
        }

        /// <summary>
        /// Classifies pt against the plane through three points. The unit normal comes from
        /// (pt2−pt1) × (pt3−pt1), so u is the signed distance from the plane. Returns 1 on the
        /// normal's side, −1 on the other side, and 0 within EpsilonLength. Example: pt1 (0,0,0),
        /// pt2 (1,0,0) and pt3 (0,1,0) give normal (0,0,1), and (0,0,2) returns 1. Collinear corner
        /// points give a zero normal, so every point returns 0.
        /// </summary>
        public static int OrientPointOnFace(double[] pt1, double[] pt2, double[] pt3, double[] pt)
        {
            int ret;
            double[] normal = REXGeometry.CrossProductFace(pt1, pt2, pt3);
            double D = REXGeometry.GetD(pt1, normal);

            double u = normal[0] * pt[0] + normal[1] * pt[1] + normal[2] * pt[2] + D;

            if (u > 0.0 && Math.Abs(u) > EpsilonLength)
            {
                ret = 1;
            }
            else if (u < 0 && Math.Abs(u) > EpsilonLength)
            {
                ret = -1;
            }
            else
            {
                ret = 0;
            }
            return ret;
        }
        public static int OrientPointOnFace(REXxyz pt1, REXxyz pt2, REXxyz pt3, REXxyz pt)
        {
            return OrientPointOnFace(pt1.getDblArray(), pt2.getDblArray(), pt3.getDblArray(), pt.getDblArray());
        }

        /// <summary>
        /// A single flag applies the segment check to both lines.
        /// </summary>
        public static bool IsIntersectionLine2D(double[] pt11, double[] pt12, double[] pt21, double[] pt22, bool check, out double[] pt)
        {
            return IsIntersectionLine2D(pt11, pt12, pt21, pt22, check, check, out pt);
        }
        // xy section plane
        public static bool IsIntersectionLine2D(double[] pt11, double[] pt12, double[] pt21, double[] pt22, bool check1, bool check2, out double[] pt)
        {
            // Intersects two lines in the XY plane; the result takes its z from pt11. Lines whose
            // unit directions have |dot| within EpsilonLength of 1 are rejected as parallel; the
            // directions keep their z parts, so this test is three-dimensional. GetParamLine
            // returns (0,0) both for near-vertical lines and for horizontal lines on y = 0, so the
            // branches below tell these apart by checking whether |unit x| is 1. Example:
            // (0,0)–(2,2) and (0,2)–(2,0) give a = 1, b = 0 and a = −1, b = 2, so x = 1 and y = 1.
            double x = 0;
            double y = 0;

            double[] vec1 = Subtract(pt12, pt11);
            double[] vec2 = Subtract(pt22, pt21);
            vec1 = GetUnitVector(vec1);
            vec2 = GetUnitVector(vec2);
            pt = new double[3];

            if (Math.Abs(Math.Abs(DotProduct(vec1, vec2)) - 1) < EpsilonLength)
            {
                // Lines are parallel
                return false;
            }

            // Lines as parametric functions in XY are
            // y=a*x+b
            // y=c*x+d
            double[] abInt1 = GetParamLine(pt11, pt12);
            double[] abInt2 = GetParamLine(pt21, pt22);

            if ((abInt1[0] != 0 || abInt1[1] != 0) && (abInt2[0] != 0 || abInt2[1] != 0))
            {
                // Both lines have an ordinary slope form, so setting a1·x + b1 equal to a2·x + b2
                // gives x.
                x = (abInt2[1] - abInt1[1]) / (abInt1[0] - abInt2[0]);
                y = abInt1[0] * x + abInt1[1];
            }
            else if ((abInt1[0] == 0 && abInt1[1] == 0) && (abInt2[0] == 0 && abInt2[1] == 0))
            {
                // Both lines are special, so one is horizontal on y = 0 and the other vertical;
                // each line supplies one coordinate.
                if (Math.Abs(Math.Abs(vec1[0]) - 1) < EpsilonLength)
                {
                    x = pt21[0];
                    y = pt11[1];
                }
                else
                {
                    x = pt11[0];
                    y = pt21[1];
                }
            }
            else if ((abInt1[0] == 0 && abInt1[1] == 0))
            {
                // Only the first line is special. If it is horizontal, y comes from it and x from
                // the second line's equation; if it is vertical, x comes from it and y from the
                // second line.
                if (Math.Abs(Math.Abs(vec1[0]) - 1) < EpsilonLength)
                {
                    y = pt11[1];
                    if (abInt2[0] != 0)
                        x = (y - abInt2[1]) / abInt2[0];
                }
                else
                {
                    x = pt11[0];
                    y = abInt2[0] * x + abInt2[1];
                }
            }
            else
            {
                // Only the second line is special; the same reasoning applies with the roles
                // swapped.
                if (Math.Abs(Math.Abs(vec2[0]) - 1) < EpsilonLength)
                {
                    y = pt21[1];
                    if (abInt1[0] != 0)
                        x = (y - abInt1[1]) / abInt1[0];
                }
                else
                {
                    x = pt21[0];
                    y = abInt1[0] * x + abInt1[1];
                }
            }
            pt[0] = x;
            pt[1] = y;
            pt[2] = pt11[2];
            // check1 and check2 require the crossing to lie on the first or second segment.
            // IsPointOnLine compares z as well, so a segment whose z differs from pt11's by more
            // than EpsilonLength fails its check; InsideObjectXY sets every z to the tested
            // point's z before calling.
            if (check1)
            {
                if (!IsPointOnLine(pt11, pt12, pt))
                    return false;
            }
            if (check2)
            {
                if (!IsPointOnLine(pt21, pt22, pt))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// pt stays null when there is no intersection, even though the array version filled its
        /// own output.
        /// </summary>
        public static bool IsIntersectionLine2D(REXxyz pt11, REXxyz pt12, REXxyz pt21, REXxyz pt22, bool check, out REXxyz pt)
        {
            pt = null;
            double[] point;
            bool retVal = IsIntersectionLine2D(pt11.getDblArray(), pt12.getDblArray(), pt21.getDblArray(), pt22.getDblArray(), check, out point);
            if (retVal)
                pt = point.getREXxyz();
            return retVal;
        }

        public static bool IsIntersectionLine2D(REXxyz pt11, REXxyz pt12, REXxyz pt21, REXxyz pt22, bool check1, bool check2, out REXxyz pt)
        {
            pt = null;
            double[] point;
            bool retVal = IsIntersectionLine2D(pt11.getDblArray(), pt12.getDblArray(), pt21.getDblArray(), pt22.getDblArray(), check1, check2, out point);
            if (retVal)
                pt = point.getREXxyz();
            return retVal;
        }

        public static bool IsIntersectionLine3D(REXxyz pt11, REXxyz pt12, REXxyz pt21, REXxyz pt22, bool check, out REXxyz pt)
        {
            pt = null;
            double[] point;
            bool retVal = IsIntersectionLine3D(pt11.getDblArray(), pt12.getDblArray(), pt21.getDblArray(), pt22.getDblArray(), check, out point);
            if (retVal)
                pt = point.getREXxyz();
            return retVal;
        }

        /// <summary>
        /// Finds where two 3D lines come closest and returns the midpoint of the two nearest
        /// points. With u = pt12 − pt11, v = pt22 − pt21 and w = pt11 − pt21, A, B, C, D and E are
        /// u·u, u·v, v·v, u·w and v·w. The closest parameters are s1 = (B·E − C·D)/det and s2 =
        /// (A·E − B·D)/det, with det = A·C − B². Example: (0,0,0)–(2,0,0) and (1,−1,1)–(1,1,1) give
        /// s1 = s2 = 0.5 and the point (1,0,0.5).
        /// </summary>
        public static bool IsIntersectionLine3D(double[] pt11, double[] pt12, double[] pt21, double[] pt22, bool check, out double[] pt)
        {
            pt = new double[3];

            double[] vec1 = Subtract(pt12, pt11);
            double[] vec2 = Subtract(pt22, pt21);
            vec1 = GetUnitVector(vec1);
            vec2 = GetUnitVector(vec2);

            if (Math.Abs(Math.Abs(DotProduct(vec1, vec2)) - 1) < EpsilonLength)
            {
                // Lines are parallel
                return false;
            }
            double aa = pt12[0] - pt11[0];
            double bb = pt12[1] - pt11[1];
            double cc = pt12[2] - pt11[2];
            double dd = pt22[0] - pt21[0];
            double ee = pt22[1] - pt21[1];
            double ff = pt22[2] - pt21[2];

            double gg = pt11[0] - pt21[0];
            double hh = pt11[1] - pt21[1];
            double ii = pt11[2] - pt21[2];

            double A = aa * aa + bb * bb + cc * cc;
            double B = aa * dd + bb * ee + cc * ff;
            double C = dd * dd + ee * ee + ff * ff;
            double D = aa * gg + bb * hh + cc * ii;
            double E = dd * gg + ee * hh + ff * ii;
            double s1 = 0, s2 = 0;

            double det = A * C - B * B;
            double det1 = det;
            double det2 = det;
            if (det == 0)
            {
                s1 = 0;
                det1 = 1.0;
                s2 = E;
                det2 = C;
            }
            else
            {
                s1 = B * E - C * D;
                s2 = A * E - B * D;
                if (s1 < 0)
                {
                    s1 = 0;
                    s2 = E;
                    det2 = C;
                }
                else if (s1 > det1)
                {
                    s1 = det1;
                    s2 = E + B;
                    det2 = C;
                }
            }

            // A zero numerator is kept without dividing, so a zero denominator gives 0 there
            // rather than NaN.
            if (s1 == 0) s1 = 0.0;
            else s1 = s1 / det1;

            if (s2 == 0) s2 = 0.0;
            else s2 = s2 / det2;

            pt[0] = (pt11[0] + s1 * aa + (pt21[0] + s2 * dd)) * 0.5;
            pt[1] = (pt11[1] + s1 * bb + (pt21[1] + s2 * ee)) * 0.5;
            pt[2] = (pt11[2] + s1 * cc + (pt21[2] + s2 * ff)) * 0.5;

            // With check set, the midpoint must lie on both segments within EpsilonLength. In the
            // example above, (1,0,0.5) is 0.5 from each segment, so skew lines like these return
            // false.
            if (check == true)
            {
                if (!IsPointOnLine(pt11, pt12, pt) || !IsPointOnLine(pt21, pt22, pt))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Either direction counts (a dot of unit vectors near +1 or −1). The tolerance applies to
        /// 1 − |cos θ|, so with 0.005, vectors up to about 0.1 rad (5.7°) apart still count as
        /// parallel. A zero vector gives a dot of 0 and is never parallel.
        /// </summary>
        public static bool AreVectorsParallel(double[] vec1, double[] vec2)
        {
            return (Math.Abs(Math.Abs(DotProduct(GetUnitVector(vec1), GetUnitVector(vec2))) - 1) < EpsilonLength);
        }
        /// <summary>
        /// Tests whether pt lies on the segment pt1Line–pt2Line. The segment parameter is solved
        /// from the first axis whose direction component exceeds EpsilonLength, and is clamped into
        /// 0..1. The point at that parameter is then compared with pt on every axis, which rejects
        /// points off the line. Example: on segment (0,0,0)–(4,0,0), (2, 0.001, 0) gives 0.5 and
        /// matches, while (5,0,0) gives 1.25 and fails. A segment no longer than EpsilonLength on
        /// every axis leaves the parameter at −1 and fails.
        /// </summary>
        public static bool IsPointOnLine(double[] pt1Line, double[] pt2Line, double[] pt)
        {
            double par = -1;
            double[] vec = Subtract(pt2Line, pt1Line);
            if (Math.Abs(vec[0]) > EpsilonLength)
            {
                par = (pt[0] - pt1Line[0]) / vec[0];
            }
            else if (Math.Abs(vec[1]) > EpsilonLength)
            {
                par = (pt[1] - pt1Line[1]) / vec[1];
            }
            else if (Math.Abs(vec[2]) > EpsilonLength)
            {
                par = (pt[2] - pt1Line[2]) / vec[2];
            }

            // The slack applies to the parameter itself, not to a length. On a 100-unit segment, a
            // point less than 0.5 units past an end passes this step, but the final per-axis
            // comparison with the clamped end point rejects it.
            if ((par > 0 || Math.Abs(par) < EpsilonLength) && (par < 1 || Math.Abs(par - 1) < EpsilonLength))
            {
                if (par < 0) par = 0;
                if (par > 1) par = 1;
                vec[0] = pt1Line[0] + par * vec[0];
                vec[1] = pt1Line[1] + par * vec[1];
                vec[2] = pt1Line[2] + par * vec[2];

                return PointsAreAlmostEqual(vec, pt);
            }
            return false;
        }
        public static bool IsPointOnLine(REXxyz pt1Line, REXxyz pt2Line, REXxyz pt)
        {
            return REXGeometry.IsPointOnLine(pt1Line.getDblArray(), pt2Line.getDblArray(), pt.getDblArray());
        }

        /// <summary>
        /// With check false the line is treated as infinite: the parameter range test is skipped,
        /// and only the per-axis comparison with the projected, unclamped point remains.
        /// </summary>
        public static bool IsPointOnLine(double[] pt1Line, double[] pt2Line, double[] pt, bool check)
        {
            double par = -1;
            double[] vec = Subtract(pt2Line, pt1Line);
            if (Math.Abs(vec[0]) > EpsilonLength)
            {
                par = (pt[0] - pt1Line[0]) / vec[0];
            }
            else if (Math.Abs(vec[1]) > EpsilonLength)
            {
                par = (pt[1] - pt1Line[1]) / vec[1];
            }
            else if (Math.Abs(vec[2]) > EpsilonLength)
            {
                par = (pt[2] - pt1Line[2]) / vec[2];
            }
            if (!((par > 0 || Math.Abs(par) < EpsilonLength) && (par < 1 || Math.Abs(par - 1) < EpsilonLength)) && check)
            {
                return false;
            }
            else
            {
                vec[0] = pt1Line[0] + par * vec[0];
                vec[1] = pt1Line[1] + par * vec[1];
                vec[2] = pt1Line[2] + par * vec[2];

                return PointsAreAlmostEqual(vec, pt);
            }
        }
        public static bool IsPointOnLine(REXxyz pt1Line, REXxyz pt2Line, REXxyz pt, bool check)
        {
            return REXGeometry.IsPointOnLine(pt1Line.getDblArray(), pt2Line.getDblArray(), pt.getDblArray(), check);
        }

        /// <summary>
        /// True when the unit vectors' |dot| is below EpsilonLength, i.e. within about 0.29° of 90°
        /// at the default. A zero vector counts as perpendicular to everything.
        /// </summary>
        public static bool PerpendicularVectors(double[] vector1, double[] vector2)
        {
            double[] v1 = GetUnitVector(vector1);
            double[] v2 = GetUnitVector(vector2);
            double erp = Math.Abs(DotProduct(v1, v2));
            return (erp < EpsilonLength);
        }
        public static bool PerpendicularVectors(REXxyz vector1, REXxyz vector2)
        {
            return PerpendicularVectors(vector1.getDblArray(), vector2.getDblArray());
        }

        /// <summary>
        /// Unit normal of the triangle pt1, pt2, pt3 by the right-hand rule, so counterclockwise
        /// points seen from +Z give (0,0,1). Collinear points, or edges snapped to zero by
        /// Subtract, give (0,0,0).
        /// </summary>
        public static double[] CrossProductFace(double[] pt1, double[] pt2, double[] pt3)
        {
            double[] v1 = Subtract(pt2, pt1);
            double[] v2 = Subtract(pt3, pt1);
            double[] cross = REXGeometry.CrossProduct(v1, v2);
            return GetUnitVector(cross);
        }
        public static REXxyz CrossProductFace(REXxyz pt1Plane, REXxyz pt2Plane, REXxyz pt3Plane)
        {
            return CrossProductFace(pt1Plane.getDblArray(), pt2Plane.getDblArray(), pt3Plane.getDblArray()).getREXxyz();
        }
        /// <summary>
        /// D term of the plane n·p + D = 0 through pt. n·q + D is then positive on the normal's
        /// side, and with a unit normal it is the signed distance.
        /// </summary>
        public static double GetD(double[] pt, double[] normal)
        {
            return -DotProduct(pt, normal);
        }
        public static double GetD(REXxyz ptPlane, REXxyz normal)
        {
            return GetD(ptPlane.getDblArray(), normal.getDblArray());
        }
        /// <summary>
        /// Intersects the infinite line through pt1Line and pt2Line with the plane through three
        /// points. t is the plane value at pt2Line divided by n·direction, so stepping back t
        /// directions from pt2Line lands on the plane. Example: plane z = 0 and line
        /// (0,0,1)–(0,0,3) give n·dir = 2, t = 1.5 and the result (0,0,0). Only an exactly zero
        /// n·dir is treated as parallel, and that case returns a new (0,0,0) point.
        /// </summary>
        public static double[] IntersectionFaceAndLine(double[] pt1Plane, double[] pt2Plane, double[] pt3Plane, double[] pt1Line, double[] pt2Line)
        {
            double[] Normal = CrossProductFace(pt1Plane, pt2Plane, pt3Plane);

            double D = GetD(pt1Plane, Normal);
            double[] lineDirection = Subtract(pt2Line, pt1Line);
            double nn = DotProduct(Normal, lineDirection);
            if (nn == 0) return new double[3];

            double t = (DotProduct(Normal, pt2Line) + D) / nn;

            double[] mult = Multiply(lineDirection, t);

            return new double[] { pt2Line[0] - mult[0], pt2Line[1] - mult[1], pt2Line[2] - mult[2] };
        }
        public static REXxyz IntersectionFaceAndLine(REXxyz pt1Plane, REXxyz pt2Plane, REXxyz pt3Plane, REXxyz pt1Line, REXxyz pt2Line)
        {
            return IntersectionFaceAndLine(pt1Plane.getDblArray(), pt2Plane.getDblArray(), pt3Plane.getDblArray(), pt1Line.getDblArray(), pt2Line.getDblArray()).getREXxyz();
        }
        /// <summary>
        /// Convenience form that discards the found flag.
        /// </summary>
        public static double[] IntersectionFaceAndLine(double[] origin, double[] normal, double[] pt1Line, double[] pt2Line)
        {
            bool found;
            return IntersectionFaceAndLine(origin, normal, pt1Line, pt2Line, out found);
        }
        public static REXxyz IntersectionFaceAndLine(REXxyz origin, REXxyz Normal, REXxyz pt1Line, REXxyz pt2Line)
        {
            return IntersectionFaceAndLine(origin.getDblArray(), Normal.getDblArray(), pt1Line.getDblArray(), pt2Line.getDblArray()).getREXxyz();
        }
        /// <summary>
        /// The plane is given by a point and a normal; the normal need not be unit length because
        /// its scale cancels in t. found is false, with (0,0,0) returned, only when the normal is
        /// exactly perpendicular to the line direction.
        /// </summary>
        public static double[] IntersectionFaceAndLine(double[] origin, double[] normal, double[] pt1Line, double[] pt2Line, out bool found)
        {
            double D = GetD(origin, normal);
            double[] lineDirection = Subtract(pt2Line, pt1Line);
            double nn = DotProduct(normal, lineDirection);
            if (nn == 0)
            {
                found = false;
                return new double[3];
            }

            double t = (DotProduct(normal, pt2Line) + D) / nn;
            double[] mult = Multiply(lineDirection, t);
            found = true;
            return new double[] { pt2Line[0] - mult[0], pt2Line[1] - mult[1], pt2Line[2] - mult[2] };
        }

        /// <summary>
        /// Per-axis box test, not a Euclidean distance: points that differ by 0.004 on every axis
        /// are equal at the default tolerance, even though they are about 0.0069 apart.
        /// </summary>
        public static bool PointsAreAlmostEqual(double[] pt1, double[] pt2)
        {
            return
                IsEqual(pt1[0], pt2[0], EpsilonLength) &&
                IsEqual(pt1[1], pt2[1], EpsilonLength) &&
                IsEqual(pt1[2], pt2[2], EpsilonLength);
        }
        public static bool PointsAreAlmostEqual(REXxyz pt1, REXxyz pt2)
        {
            return PointsAreAlmostEqual(pt1.getDblArray(), pt2.getDblArray());
        }

        /// <summary>
        /// Reports which side of the directed XY line pt1Line→pt2Line pt lies on. It rotates pt
        /// about pt1Line by minus the line's direction angle so the line runs along +X, then reads
        /// the sign of y. Returns 1 on the left, −1 on the right, and 0 within EpsilonLength of the
        /// infinite line. Example: line (0,0)→(1,0) and point (0.5,1) give 1.
        /// </summary>
        public static int IsPointOnLineXY(double[] pt1Line, double[] pt2Line, double[] pt)
        {
            double ang = AngleBetweenX(pt1Line, pt2Line);
            double[] pt1 = new double[3];
            double[] ptRel = new double[] { pt[0] - pt1Line[0], pt[1] - pt1Line[1], pt1Line[2] };

            ang = -ang;
            double cos = Math.Cos(ang);
            double sin = Math.Sin(ang);
            pt1[0] = cos * ptRel[0] - sin * ptRel[1];
            pt1[1] = sin * ptRel[0] + cos * ptRel[1];
            pt1[2] = pt[2];

            if (Math.Abs(pt1[1]) < EpsilonLength)
            {
                return 0;
            }
            else if (pt1[1] < 0)
            {
                return -1;
            }
            return 1;
        }
        public static int IsPointOnLineXY(REXxyz pt1Line, REXxyz pt2Line, REXxyz Pt)
        {
            return IsPointOnLineXY(pt1Line.getDblArray(), pt2Line.getDblArray(), Pt.getDblArray());
        }
        /// <summary>
        /// Point-in-polygon test in XY for a closed ring whose last vertex joins back to the first.
        /// Every vertex is flattened to pt's z, and the horizontal line through pt (pt1 and pt2
        /// only fix its direction) is intersected with each edge longer than EpsilonLength. For
        /// each crossing on an edge, pt's side of that edge's direction is tallied in one of two
        /// counts, and pt is inside when the counts differ. Example: in a counterclockwise unit
        /// square, (0.5,0.5) is on the same side of both vertical edges (2 and 0, inside), while
        /// (2,0.5) gives 1 and 1 (outside).
        /// </summary>
        public static bool InsideObjectXY(double[] polyline, double[] pt)
        {
            double[] pt1Line = new double[3];
            double[] pt2Line = new double[3];
            double[] ptCross = new double[3];

            double[] pt1 = new double[3];
            double[] pt2 = new double[3];


            int countLeft = 0;
            int countRight = 0;
            int lastIndx = -1;

            double count;
            pt1 = new double[] { 1, pt[1], pt[2] };
            pt2 = new double[] { 0, pt[1], pt[2] };

            for (int i = 0; i < polyline.Length / 3; i++)
            {
                int j = (i == polyline.Length / 3 - 1) ? 0 : i + 1;
                pt1Line[0] = polyline[i * 3 + 0];
                pt1Line[1] = polyline[i * 3 + 1];
                pt1Line[2] = polyline[i * 3 + 2];

                pt2Line[0] = polyline[j * 3 + 0];
                pt2Line[1] = polyline[j * 3 + 1];
                pt2Line[2] = polyline[j * 3 + 2];

                pt1Line[2] = pt[2];
                pt2Line[2] = pt[2];

                if (GetDistance(pt1Line, pt2Line) > EpsilonLength)
                {
                    if (IsIntersectionLine2D(pt1Line, pt2Line, pt1, pt2, false, out ptCross))
                    {
                        if (IsPointOnLine(pt1Line, pt2Line, ptCross))
                        {
                            // lastIndx is the start vertex of the edge after one that was just
                            // counted. If the crossing sits on that shared vertex, the helper lets
                            // it count again only when both neighbours lie on the same side of the
                            // horizontal line (a touch), so a pass straight through a vertex is
                            // counted once.
                            if (lastIndx != i || (lastIndx == i && IsPointOnLine(lastIndx, polyline, pt1, pt2, ptCross)))
                            {
                                switch (IsPointOnLineXY(pt1Line, pt2Line, pt))
                                {
                                    case -1:
                                        countLeft++;
                                        break;
                                    case 1:
                                        countRight++;
                                        break;
                                    case 0:
                                        return true;
                                }
                                lastIndx = i + 1;
                            }
                        }
                    }
                    else
                    {
                        // The edge runs parallel to the horizontal line within the parallel
                        // tolerance, so it cannot be crossed; only a point lying on it matters,
                        // and such a point is inside.
                        if (IsPointOnLine(pt1Line, pt2Line, pt))
                        {
                            return true;
                        }
                    }
                }

            }
            // An odd total is made even by taking one from the larger count: 2 of one kind and 1
            // of the other become 1 and 1, which reads as outside.
            count = (countLeft + countRight) / 2.0;
            if (count != (int)count)
            {
                if (countRight > countLeft) countRight--;
                if (countRight < countLeft) countLeft--;
            }

            if (countLeft != countRight)
            {
                return true;
            }

            return false;
        }

        public static bool InsideObjectXY(IList<REXxyz> Object, REXxyz InsrtPt)
        {
            return InsideObjectXY(Object.getDblArray(), InsrtPt.getDblArray());
        }

        /// <summary>
        /// Called for the edge that starts at lastIndx, right after the previous edge was counted.
        /// If the crossing is at that vertex, the vertices before and after it are classified
        /// against the horizontal line pt1Line–pt2Line. Different sides mean the line passes
        /// through the vertex, so it returns false to avoid counting twice; the same side means a
        /// touch and returns true. A crossing elsewhere returns true, and neighbour indices wrap
        /// around the ring.
        /// </summary>
        private static bool IsPointOnLine(int lastIndx, double[] Object, double[] pt1Line, double[] pt2Line, double[] PtCross)
        {
            double[] pt1 = new double[3];
            pt1[0] = Object[lastIndx * 3 + 0];
            pt1[1] = Object[lastIndx * 3 + 1];
            pt1[2] = Object[lastIndx * 3 + 2];
            if (PointsAreAlmostEqual(pt1, PtCross))
            {
                int pt11 = lastIndx - 1;
                int pt12 = lastIndx + 1;
                if (pt11 < 0) pt11 = Object.Length / 3 - 1;
                if (pt12 == Object.Length / 3) pt12 = 0;
                double[] p11 = new double[3];
                double[] p22 = new double[3];
                p11[0] = Object[pt11 * 3 + 0];
                p11[1] = Object[pt11 * 3 + 1];
                p11[2] = Object[pt11 * 3 + 2];
                p22[0] = Object[pt12 * 3 + 0];
                p22[1] = Object[pt12 * 3 + 1];
                p22[2] = Object[pt12 * 3 + 2];
                int lastOrientation = IsPointOnLineXY(pt1Line, pt2Line, p11);
                int orientation = IsPointOnLineXY(pt1Line, pt2Line, p22);
                if (lastOrientation != orientation)
                    return false;
                else
                    return true;
            }
            return true;
        }
        /// <summary>
        /// Needs at least three points (nine numbers); fewer points, or an undecided orientation of
        /// 0, gives false.
        /// </summary>
        public static bool IsClockwiseOrientation(double[] polyline)
        {
            if (polyline.Length >= 9)
            {
                return OrientationXY(polyline) < 0;
            }
            return false;
        }
        public static bool IsClockwiseOrientation(IList<REXxyz> Object)
        {
            return IsClockwiseOrientation(Object.getDblArray());
        }
        /// <summary>
        /// Returns +1 for a counterclockwise XY polygon, −1 for clockwise, and 0 when undecided. It
        /// picks the vertex with the largest y, breaking ties by larger x; for a simple polygon the
        /// ring turns in its overall direction there. It then takes the sign of the cross product
        /// of the incoming and outgoing edges at that vertex. A closing point equal to the first is
        /// left out. Example: (0,0),(1,0),(1,1),(0,1) picks (1,1), with incoming (0,1) and outgoing
        /// (−1,0), giving 1.
        /// </summary>
        public static int OrientationXY(double[] polyline)
        {
            int cntPoint = polyline.Length / 3;
            int indx0 = 0;
            double[] p1 = polyline.GetPoint(indx0);
            double[] p1_last = polyline.GetPoint(cntPoint - 1);
            if (PointsAreAlmostEqual(p1, p1_last))
                cntPoint -= 1;
            for (int j = 1; j < cntPoint; j++)
            {
                double[] pj = polyline.GetPoint(j);
                bool eqj = IsEqual(p1[1], pj[1]);
                if ((eqj && p1[0] < pj[0]) || (p1[1] < pj[1]))
                {
                    indx0 = j;
                    p1 = NewPoint(pj);
                }
            }
            int indx1 = (indx0 < cntPoint - 1) ? indx0 + 1 : 0;
            int indx2 = (indx0 > 0) ? indx0 - 1 : cntPoint - 1;
            double[] v1 = Subtract(p1, polyline.GetPoint(indx2));
            double[] v2 = Subtract(polyline.GetPoint(indx1), p1);
            double val = v1[0] * v2[1] - v1[1] * v2[0];
            // The zero test uses EpsilonDouble on a value with units of area, so nearly collinear
            // neighbours give 0.
            if (IsZero(val))
                return 0;
            return Math.Sign(val);
        }
        public static int OrientationXY(IList<REXxyz> polyline)
        {
            return OrientationXY(polyline.getDblArray());
        }
        /// <summary>
        /// Ratio of pt's offset from pt1Line to the segment length, measured only on the first axis
        /// where the segment spans more than EpsilonLength (x, then y, else z). Absolute values
        /// drop the sign. Example: on segment (0,0,0)–(10,0,0), pt (2.5,7,0) gives 0.25, and so
        /// does (−2.5,0,0). A zero-length segment gives 0.
        /// </summary>
        public static double GetRelativeDistance(double[] pt1Line, double[] pt2Line, double[] pt)
        {
            double dist, rdist;

            if (Math.Abs(pt1Line[0] - pt2Line[0]) > EpsilonLength)
            {
                dist = Math.Abs(pt1Line[0] - pt2Line[0]);
                rdist = Math.Abs(pt1Line[0] - pt[0]);
            }
            else if (Math.Abs(pt1Line[1] - pt2Line[1]) > EpsilonLength)
            {
                dist = Math.Abs(pt1Line[1] - pt2Line[1]);
                rdist = Math.Abs(pt1Line[1] - pt[1]);
            }
            else
            {
                dist = Math.Abs(pt1Line[2] - pt2Line[2]);
                rdist = Math.Abs(pt1Line[2] - pt[2]);
            }
            if (dist != 0)
            {
                return rdist / dist;
            }
            return 0;
        }
        public static double GetRelativeDistance(REXxyz pt1Line, REXxyz pt2Line, REXxyz Pt)
        {
            return GetRelativeDistance(pt1Line.getDblArray(), pt2Line.getDblArray(), Pt.getDblArray());
        }

        /// <summary>
        /// Point at fraction ratio along pt1Line→pt2Line: 0 gives pt1Line, 1 gives pt2Line, and
        /// values outside 0..1 extrapolate. Example: ratio 0.25 on (0,0,0)–(10,0,0) gives
        /// (2.5,0,0).
        /// </summary>
        public static double[] GetRelativePoint(double[] pt1Line, double[] pt2Line, double ratio)
        {
            return new double[]
            {
            pt1Line[0] + (pt2Line[0] - pt1Line[0]) * ratio,
            pt1Line[1] + (pt2Line[1] - pt1Line[1]) * ratio,
            pt1Line[2] + (pt2Line[2] - pt1Line[2]) * ratio
            };
        }
        public static REXxyz GetRelativePoint(REXxyz pt1Line, REXxyz pt2Line, double ratio)
        {
            return GetRelativePoint(pt1Line.getDblArray(), pt2Line.getDblArray(), ratio).getREXxyz();
        }

        /// <summary>
        /// On failure, Center is a new default REXxyz rather than null.
        /// </summary>
        public static bool CalculateCircle2D(REXxyz pt1, REXxyz pt2, REXxyz pt3, out REXxyz Center, out double radius)
        {
            double[] center;
            if (CalculateCircle2D(pt1.getDblArray(), pt2.getDblArray(), pt3.getDblArray(), out center, out radius))
            {
                Center = new REXxyz(center);
                return true;
            }
            Center = new REXxyz();
            return false;
        }

        public static double GetRadius(IList<REXxyz> points)
        {
            return GetRadius(points.getDblArray());
        }

        public static double GetAngleSection(IList<REXxyz> points)
        {
            return GetAngleSection(points.getDblArray());
        }

        public static double GetAngleSection(IList<REXxyz> points, ref int IndxOut, ref int Side)
        {
            return GetAngleSection(points.getDblArray(), ref IndxOut, ref Side);
        }

        public static IList<REXxyz> DoubleArrayToREXxyzArray(double[] points)
        {
            return points.getREXxyzArray();
        }

        public static double[] REXxyzArrayToDoubleArray(IList<REXxyz> points)
        {
            return points.getDblArray();
        }

        public static REXxyz DoubleToREXxyz(double[] _Pnt)
        {
            return _Pnt.getREXxyz();
        }

        public static double[] REXxyzToDouble(REXxyz _Pnt)
        {
            return _Pnt.getDblArray();
        }

        /// <summary>
        /// Section properties of a closed polygon from index 0 and index 1 of each point, summing
        /// per-edge terms (Green's theorem); wrapping le to 0 adds the closing edge. yc is the
        /// centroid's index-0 coordinate and zc its index-1 coordinate. Jz integrates the square of
        /// index 0 and Jy the square of index 1, and Jy0 and Jz0 move these to the centroid by the
        /// parallel-axis rule. Orientation sets the sign: a counterclockwise rectangle
        /// (0,0),(2,0),(2,1),(0,1) gives Ac = −2, yc = 1, zc = 0.5, Jy0 = −1/6 and Jz0 = −2/3,
        /// while clockwise order gives positive values.
        /// </summary>
        public static void CalculateParamGeometry(List<double[]> P1, out double Ac, out double Sy, out double Sz, out double yc, out double zc, out double Jy, out double Jz, out double Jy0, out double Jz0)
        {
            Ac = 0;
            Sy = 0;
            Sz = 0;
            yc = 0;
            zc = 0;
            Jy = 0;
            Jz = 0;
            for (int i = 0; i < P1.Count; i++)
            {
                int le = i + 1;
                if (le >= P1.Count) le = 0;

                Ac += GetdA(P1[i][0], P1[le][0], P1[i][1], P1[le][1]);
                Sy += GetSY(P1[i][0], P1[le][0], P1[i][1], P1[le][1]);
                Sz += GetSZ(P1[i][0], P1[le][0], P1[i][1], P1[le][1]);
                Jy += GetJy(P1[i][0], P1[le][0], P1[i][1], P1[le][1]);
                Jz += GetJz(P1[i][0], P1[le][0], P1[i][1], P1[le][1]);
            }
            Ac = Ac / 2;
            Sy = Sy / 6;
            Sz = Sz / 6;
            if (Ac != 0) yc = Sz / Ac;
            if (Ac != 0) zc = Sy / Ac;

            Jy = Jy / 12;
            Jz = Jz / 12;
            Jy0 = Jy - Ac * zc * zc;
            Jz0 = Jz - Ac * yc * yc;
        }

        /// <summary>
        /// Same sums over a flat x,y,z array, stepping three values per vertex; z is ignored.
        /// </summary>
        public static void CalculateParamGeometry(double[] P1, out double Ac, out double Sy, out double Sz, out double yc, out double zc, out double Jy, out double Jz, out double Jy0, out double Jz0)
        {
            Ac = 0;
            Sy = 0;
            Sz = 0;
            yc = 0;
            zc = 0;
            Jy = 0;
            Jz = 0;

            for (int i = 0; i < P1.Length;)
            {
                int le = i + 3;
                if (le >= P1.Length) le = 0;
                Ac += GetdA(P1[i], P1[le], P1[i + 1], P1[le + 1]);
                Sy += GetSY(P1[i], P1[le], P1[i + 1], P1[le + 1]);
                Sz += GetSZ(P1[i], P1[le], P1[i + 1], P1[le + 1]);
                Jy += GetJy(P1[i], P1[le], P1[i + 1], P1[le + 1]);
                Jz += GetJz(P1[i], P1[le], P1[i + 1], P1[le + 1]);
                i += 3;
            }

            Ac = Ac / 2;
            Sy = Sy / 6;
            Sz = Sz / 6;
            if (Ac != 0) yc = Sz / Ac;
            if (Ac != 0) zc = Sy / Ac;

            Jy = Jy / 12;
            Jz = Jz / 12;
            Jy0 = Jy - Ac * zc * zc;
            Jz0 = Jz - Ac * yc * yc;
        }

        /// <summary>
        /// Cramer's rule for a1·x + b1·y = c1 and a2·x + b2·y = c2, with a fixed 1e-7 determinant
        /// threshold that does not follow the tolerance fields. Example: x + y = 3 and x − y = 1
        /// give d = −2, dx = −4 and dy = −2, so x = 2 and y = 1.
        /// </summary>
        public static bool SolveEquationSystem(double a1, double b1, double c1, double a2, double b2, double c2, out double x, out double y)
        {
            double d = a1 * b2 - a2 * b1;
            double dx = c1 * b2 - c2 * b1;
            double dy = a1 * c2 - a2 * c1;
            if (Math.Abs(d) > 0.0000001)
            {
                x = dx / d;
                y = dy / d;
                return true;
            }
            else
            {
                x = 0;
                y = 0;
                return false;
            }
        }

        /// <summary>
        /// Returns the intersection line as two points one unit apart, since the direction is a
        /// unit vector.
        /// </summary>
        public static bool IntersectionFaceAndFacePoints(double[] normalPlane1, double[] originPlane1, double[] normalPlane2, double[] originPlane2, out double[] pt1, out double[] pt2)
        {
            pt1 = null;
            pt2 = null;
            if (IntersectionFaceAndFaceLine(normalPlane1, originPlane1, normalPlane2, originPlane2, out double[] point, out double[] vector))
            {
                pt1 = point;
                pt2 = Add(point, new double[] { vector.X(), vector.Y(), vector.Z() });
                return true;
            }
            return false;
        }
        /// <summary>
        /// Intersection line of two planes given by normal and origin. The direction is the unit
        /// cross product of the normals, and planes whose normals pass AreVectorsParallel give
        /// false. A point is found by fixing one coordinate to 0 and solving both plane equations
        /// n·p = −D for the other two.
        /// </summary>
        public static bool IntersectionFaceAndFaceLine(double[] normalPlane1, double[] originPlane1, double[] normalPlane2, double[] originPlane2, out double[] point, out double[] vector)
        {
            point = null;
            vector = null;

            if (AreVectorsParallel(normalPlane1, normalPlane2)) return false;

            var cross = CrossProduct(normalPlane1, normalPlane2);
            vector = GetUnitVector(cross);

            double nx1 = normalPlane1.X(); double ny1 = normalPlane1.Y(); double nz1 = normalPlane1.Z(); double D1 = GetD(originPlane1, normalPlane1);
            double nx2 = normalPlane2.X(); double ny2 = normalPlane2.Y(); double nz2 = normalPlane2.Z(); double D2 = GetD(originPlane2, normalPlane2);

            // a point where the line crosses a plane x = 0, y = 0 or z = 0: one it runs across (a unit vector has a part above 0.5)
            double x = 0, y = 0, z = 0;
            // A nonzero unit vector has a component of magnitude at least 1/√3 ≈ 0.577, so one of
            // these branches applies whenever the cross product is nonzero.
            if (Math.Abs(vector.X()) > 0.5)
            {
                x = 0;
                if (!SolveEquationSystem(ny1, nz1, -D1, ny2, nz2, -D2, out y, out z))
                {
                    return false;
                }
            }
            else if (Math.Abs(vector.Y()) > 0.5)
            {
                y = 0;
                if (!SolveEquationSystem(nx1, nz1, -D1, nx2, nz2, -D2, out x, out z))
                {
                    return false;
                }
            }
            else if (Math.Abs(vector.Z()) > 0.5)
            {
                z = 0;
                if (!SolveEquationSystem(nx1, ny1, -D1, nx2, ny2, -D2, out x, out y))
                {
                    return false;
                }
            }
            point = new double[] { x, y, z };
            return true;
        }

        /// <summary>
        /// True when every point satisfies n·p + D = 0 within EpsilonDouble. The residual scales
        /// with the normal's length, so it is a distance only for a unit normal. An empty contour
        /// gives true.
        /// </summary>
        public static bool IsContourOnPlane(double[] contour, double[] origin, double[] normal)
        {
            double d = GetD(origin, normal);
            for (int i = 0; i < contour.PointsCount(); i++)
            {
                var point = contour.GetPoint(i);
                double err = normal.X() * point.X() + normal.Y() * point.Y() + normal.Z() * point.Z() + d;
                if (!IsEqual(err, 0)) return false;
            }
            return true;
        }
        /// <summary>
        /// Per-edge terms for CalculateParamGeometry. The GetdA terms sum to −2 times the
        /// counterclockwise-positive signed area; the other terms are the matching first and second
        /// moment terms, which the callers scale by 1/6 and 1/12.
        /// </summary>
        private static double GetdA(double x1, double x2, double y1, double y2)
        {
            return (x2 - x1) * (y2 + y1);
        }
        private static double GetSY(double x1, double x2, double y1, double y2)
        {
            return (x2 - x1) * (y2 * y2 + y2 * y1 + y1 * y1);
        }
        private static double GetSZ(double x1, double x2, double y1, double y2)
        {
            return (y1 - y2) * (x1 * x1 + x1 * x2 + x2 * x2);
        }
        private static double GetJy(double x1, double x2, double y1, double y2)
        {
            return (x2 - x1) * (y2 * y2 * y2 + y2 * y2 * y1 + y1 * y1 * y2 + y1 * y1 * y1);
        }
        private static double GetJz(double x1, double x2, double y1, double y2)
        {
            return (y1 - y2) * (x1 * x1 * x1 + x1 * x1 * x2 + x1 * x2 * x2 + x2 * x2 * x2);
        }

        /// <summary>
        /// Wraps an index into 0..pointsSize−1 for inputs down to −pointsSize: with size 5, −1 maps
        /// to 4 and 7 maps to 2. Lower values leave a negative remainder that is clamped to 0 (−7
        /// gives 0), and a size of 0 throws DivideByZeroException.
        /// </summary>
        public static int GetIndex(int pointsSize, int index)
        {
            index = (pointsSize + index) % (pointsSize);
            return index < 0 ? 0 : index;
        }

        /// <summary>
        /// Returns the radius when the points look like a regular polygon approximating a circle,
        /// otherwise 0. It needs at least 8 points, takes the bounding-box centre as the centre and
        /// the first point's distance as the radius. It returns 0 as soon as a point is off that
        /// radius by more than EpsilonLength while its following segment is not negligibly short.
        /// Runs of equal consecutive segment lengths are counted, and at least the point count
        /// minus 4 are required. Example: the eight vertices of a regular octagon of radius 1
        /// centred at the origin give 1.
        /// </summary>
        public static double GetRadius(double[] points)
        {
            int nxyz = points.PointsCount();
            if (nxyz >= 8)
            {
                double[] section = GetBoundaryBox(points);
                int equalSegmentCount = 0;
                double radius = GetRadius(points, section);
                double[] pt1 = points.GetPoint(0);
                double[] pt2 = points.GetPoint(1);
                double[] point1 = section.GetPoint(0);
                double[] point2 = section.GetPoint(1);
                double seglen = GetDistance(pt1, pt2);
                double[] pointcp = NewPoint((point1.X() + (point2.X() - point1.X()) / 2.0), (point1.Y() + (point2.Y() - point1.Y()) / 2.0), (point1.Z() + (point2.Z() - point1.Z()) / 2.0));
                for (int i = 0; i < nxyz - 1; i++)
                {
                    int next = i == nxyz - 1 ? 0 : i + 1;
                    double[] pt = points.GetPoint(i);
                    pt = Subtract(pt, pointcp);
                    double dist = GetLength(pt);
                    double seg2 = GetDistance(points.GetPoint(i), points.GetPoint(next));
                    if (Math.Abs(radius - dist) > EpsilonLength)
                    {
                        if (Math.Abs(seg2) > EpsilonLength) return 0;
                    }
                    if (Math.Abs(seglen - seg2) < EpsilonLength)
                        equalSegmentCount += 1;
                    else
                        seglen = seg2;
                }
                if (equalSegmentCount >= nxyz - 4)
                {
                    return radius;
                }
            }
            return 0;
        }

        /// <summary>
        /// Distance from the first point to the midpoint of the box's min and max corners.
        /// </summary>
        private static double GetRadius(double[] points, double[] box)
        {
            int nxyz = points.Length / 3;
            if (nxyz != 0)
            {
                double[] pt = points.GetPoint(0);
                double[] point1 = box.GetPoint(0);
                double[] point2 = box.GetPoint(1);
                double[] pointcp = NewPoint((point1.X() + (point2.X() - point1.X()) / 2.0), (point1.Y() + (point2.Y() - point1.Y()) / 2.0), (point1.Z() + (point2.Z() - point1.Z()) / 2.0));
                pt = Subtract(pt, pointcp);
                return GetLength(pt);
            }
            return 0;
        }

        /// <summary>
        /// Signed triangle area in XY, half the 2D cross product. It is positive for
        /// counterclockwise order; for example, (0,0),(1,0),(0,1) gives 0.5.
        /// </summary>
        private static double GetAreaSign(double[] pt1, double[] pt2, double[] pt3)
        {
            double[] p1 = pt1;
            double[] p2 = pt2;
            double[] p3 = pt3;
            return ((p1.X()) * (p2.Y() - p3.Y()) + (p2.X()) * (p3.Y() - p1.Y()) + (p3.X()) * (p1.Y() - p2.Y())) / 2;
        }

        /// <summary>
        /// Circle through three points in the XY plane; the centre's z is taken from pt1. Points
        /// whose triangle area is within EpsilonLength of zero (a tolerance on an area, in squared
        /// units) count as collinear and return false. The centre follows the closed-form
        /// circumcentre, with 4 × the signed area as denominator. Example: (1,0),(0,1),(−1,0) give
        /// area 1 and scale 4, so the centre is (0,0), and the radius, measured to pt3, is 1.
        /// </summary>
        public static bool CalculateCircle2D(double[] pt1, double[] pt2, double[] pt3, out double[] center, out double radius)
        {
            center = new double[3];
            radius = 0;
            double scale = GetAreaSign(pt1, pt2, pt3);
            if (Math.Abs(scale) <= EpsilonLength)
            {
                return false;
            }
            double[] p1 = pt1;
            double[] p2 = pt2;
            double[] p3 = pt3;

            double dA_1 = p1.Y() - p2.Y();
            double dA_2 = p2.Y() - p3.Y();
            double dA_3 = p3.Y() - p1.Y();

            double dB_1 = p1.X() - p2.X();
            double dB_2 = p2.X() - p3.X();
            double dB_3 = p3.X() - p1.X();
            scale *= 4;

            center[0] = ((p1.X() * p1.X()) * dA_2 + (p2.X() * p2.X()) * dA_3 + (p3.X() * p3.X()) * dA_1 - dA_3 * dA_2 * dA_1) / scale;
            center[1] = -((p1.Y() * p1.Y()) * dB_2 + (p2.Y() * p2.Y()) * dB_3 + (p3.Y() * p3.Y()) * dB_1 - dB_3 * dB_2 * dB_1) / scale;
            center[2] = pt1.Z();
            radius = Math.Sqrt(Math.Pow(p3.X() - center.X(), 2) + Math.Pow(p3.Y() - center.Y(), 2));
            return true;
        }

        /// <summary>
        /// Convenience form that discards the index and side outputs.
        /// </summary>
        public static double GetAngleSection(double[] points)
        {
            int side = 0, indxOut = 0;
            return GetAngleSection(points, ref indxOut, ref side);
        }
        /// <summary>
        /// Estimates how far a roughly rectangular XY section is rotated, folded into −π/4..π/4. It
        /// picks a bottom vertex: the first one at the bounding-box min corner, or else the last
        /// one whose y is within EpsilonLength of the minimum. From there it follows an adjacent
        /// edge heading right (previous vertex first, then next) and takes its angle to +X with
        /// Acos. If that angle exceeds π/4, it subtracts π/2 and moves indexOut up (previous case)
        /// or down (next case). side is −1 for the previous edge and 1 for the next. An
        /// axis-aligned rectangle returns 0.
        /// </summary>
        public static double GetAngleSection(double[] points, ref int indexOut, ref int side)
        {
            int indxRMin = -1;
            double retVal = 0;
            // Null input, or fewer than three points, returns 0 and leaves indexOut and side
            // untouched.
            if (points == null || points.PointsCount() < 3) return retVal;

            double[] box = GetBoundaryBox(points);
            int cntP = points.PointsCount();
            if (box.Length != 0)
            {
                double[] pMin = box.GetPoint(0);
                for (int i = 0; i < cntP; i++)
                {
                    var pt = points.GetPoint(i);
                    if (Math.Abs(pt[0] - pMin[0]) < EpsilonLength && Math.Abs(pt[1] - pMin[1]) < EpsilonLength)
                    {
                        indxRMin = i;
                        break;
                    }
                    else if (Math.Abs(pt[1] - pMin[1]) < EpsilonLength)
                    {
                        indxRMin = i;
                    }
                }
                if (indxRMin != -1)
                {
                    int indxRMinPrev = (indxRMin > 0) ? indxRMin - 1 : cntP - 1;
                    int indxRMinNext = (indxRMin == cntP - 1) ? 0 : indxRMin + 1;
                    double[] pXMin = points.GetPoint(indxRMin);
                    double[] pXMinPrev = points.GetPoint(indxRMinPrev);
                    double[] pXMinNext = points.GetPoint(indxRMinNext);

                    if ((Math.Abs(pXMin.Y() - pMin.Y()) < EpsilonLength && pXMinPrev.X() - pXMin.X() > EpsilonLength))
                    {
                        double[] v1 = GetUnitVector(Subtract(points.GetPoint(indxRMinPrev), points.GetPoint(indxRMin)));
                        v1[2] = 0;
                        v1 = GetUnitVector(v1);
                        double[] Xenv = new double[] { 1, 0, 0 };
                        indexOut = indxRMin;
                        side = -1;
                        retVal = Math.Acos(DotProduct(v1, Xenv));
                        if (retVal > Math.PI / 4)
                        {
                            retVal = retVal - Math.PI / 2;
                            indexOut++;
                        }
                    }
                    else if ((Math.Abs(pXMin.Y() - pMin.Y()) < EpsilonLength && pXMinNext.X() - pXMin.X() > EpsilonLength))
                    {
                        double[] v1 = GetUnitVector(Subtract(points.GetPoint(indxRMinNext), points.GetPoint(indxRMin)));
                        double[] Xenv = new double[] { 1, 0, 0 };
                        indexOut = indxRMin;
                        side = 1;
                        retVal = Math.Acos(DotProduct(v1, Xenv));
                        if (retVal > Math.PI / 4)
                        {
                            retVal = retVal - Math.PI / 2;
                            indexOut--;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Index of the segment's dominant axis: 0 for x, 1 for y, 2 for z, with near-ties within
        /// EpsilonLength going to x, then y. Example: (0,0,0)→(1,1,0) gives 0, and a zero-length
        /// segment also gives 0.
        /// </summary>
        public static int GetLineDirection(double[] point1, double[] point2)
        {
            double[] v1 = Subtract(point2, point1);
            v1 = GetUnitVector(v1);
            v1[0] = Math.Abs(v1[0]);
            v1[1] = Math.Abs(v1[1]);
            v1[2] = Math.Abs(v1[2]);
            double max = REXGeometry.MaxVal(v1[0], v1[1], v1[2]);

            if (Math.Abs(v1[0] - max) < EpsilonLength)
            {
                return 0;
            }
            else if (Math.Abs(v1[1] - max) < EpsilonLength)
            {
                return 1;
            }
            return 2;
        }

        public static int GetLineDirection(REXxyz point1, REXxyz point2)
        {
            return GetLineDirection(point1.getDblArray(), point2.getDblArray());
        }

        // xy section plane
        private static double[] GetParamLine(double[] pt1, double[] pt2)
        {
            // Slope a and intercept b of y = a·x + b in XY. When the x spread is within
            // EpsilonLength the line counts as vertical and (0,0) is returned. A horizontal line
            // on y = 0 produces the same pair, and IsIntersectionLine2D tells the two apart from
            // the unit direction.
            double a = 0, b = 0;
            double dx = pt2[0] - pt1[0];
            double dy = pt2[1] - pt1[1];
            if (Math.Abs(dx) > EpsilonLength)
            {
                a = dy / dx;
                b = pt1[1] - a * pt1[0];
            }
            return new double[] { a, b };
        }

        /// <summary>
        /// Copies only the first three elements into a new array.
        /// </summary>
        private static double[] NewPoint(double[] point)
        {
            return new double[] { point[0], point[1], point[2] };
        }
    }
}
