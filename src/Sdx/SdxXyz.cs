/*
 * Represents a three-component double point or vector that sits in the SdxItem tree like any other
 * item. The arithmetic operators each build a new SdxXyz and leave their operands unchanged. The
 * new item takes the left or only operand as its parent and that operand's GetMainNodeName() as
 * its node name. The Create factories instead build items with no parent and an empty node name.
 * The Set overloads overwrite all three components in one call.
 */
namespace ResultsExplorer.Sdx
{
    public class SdxXyz : SdxItem
    {
        #region Constructors

        /// <summary>
        /// Chains to the two-argument constructor with a null parent and an empty node name; Create
        /// relies on this for its parentless items.
        /// </summary>
        public SdxXyz() : this(null, string.Empty)
        {

        }

        public SdxXyz(SdxItem parent, string nodeName) : base(parent, nodeName)
        {

        }

        #endregion Constructors

        #region Properties

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        #endregion Properties

        #region Unary and binary operators
        /// <summary>
        /// Adds component by component, e.g. (1,2,3) + (4,5,6) gives (5,7,9), parented to p1 and
        /// named from p1 rather than p2.
        /// </summary>
        public static SdxXyz operator +(SdxXyz p1, SdxXyz p2)
        {
            SdxXyz p = new SdxXyz(p1, p1.GetMainNodeName());
            p.Set(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
            return p;
        }
        public static SdxXyz operator -(SdxXyz p1, SdxXyz p2)
        {
            SdxXyz p = new SdxXyz(p1, p1.GetMainNodeName());
            p.Set(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
            return p;
        }
        public static SdxXyz operator -(SdxXyz p) // Negative or unary negation.
        {
            SdxXyz pNew = new SdxXyz(p, p.GetMainNodeName());
            pNew.Set(-p.X, -p.Y, -p.Z);
            return pNew;
        }
        /// <summary>
        /// Forwards to the double-first overload so that every scalar product, including the int
        /// ones below, goes through one implementation.
        /// </summary>
        public static SdxXyz operator *(SdxXyz p, double factor)
        {
            return factor * p;
        }
        public static SdxXyz operator *(double factor, SdxXyz p)
        {
            SdxXyz pNew = new SdxXyz(p, p.GetMainNodeName());
            pNew.Set(p.X * factor, p.Y * factor, p.Z * factor);
            return pNew;
        }
        public static SdxXyz operator *(SdxXyz p, int factor)
        {
            return (double)factor * p;
        }
        public static SdxXyz operator *(int factor, SdxXyz p)
        {
            return (double)factor * p;
        }
        /// <summary>
        /// Divides each component by the same factor, e.g. (2,4,6) / 2 gives (1,2,3).
        /// </summary>
        public static SdxXyz operator /(SdxXyz p, double factor)
        {
            SdxXyz pNew = new SdxXyz(p, p.GetMainNodeName());
            pNew.Set(p.X / factor, p.Y / factor, p.Z / factor);
            return pNew;
        }
        #endregion Unary and binary operators

        #region Xyz utilities

        public static SdxXyz Create(double x, double y, double z)
        {
            SdxXyz p = new SdxXyz();
            p.Set(x, y, z);
            return p;
        }

        /// <summary>
        /// Copies only the coordinates; the copy gets neither p's parent nor its node name.
        /// </summary>
        public static SdxXyz Create(SdxXyz p)
        {
            return Create(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Reads indexes 0 to 2 only: any further elements are ignored, and an array shorter than
        /// three throws IndexOutOfRangeException.
        /// </summary>
        public static SdxXyz Create(double[] p)
        {
            return Create(p[0], p[1], p[2]);
        }

        public void Set(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public void Set(SdxXyz p)
        {
            Set(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Same indexing rule as Create(double[]): three elements are required and extras are
        /// ignored.
        /// </summary>
        public void Set(double[] p)
        {
            Set(p[0], p[1], p[2]);
        }
        #endregion Xyz utilities

        #region Base class overridden methods

        /// <summary>
        /// Any coordinate values, including NaN or infinities, count as valid.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }
        #endregion Base class overridden methods
    }
}
