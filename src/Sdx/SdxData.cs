/*
 * Holds the fixed vocabulary for SDX result data: the numeric result-component ids (EPhysical),
 * how they are grouped, their measure kinds and labels, the tag strings in Node and per-measure
 * unit factor tables. Lookups chain together. A Revit ResultsBuilder LinearResultType or
 * SurfaceResultType name maps to an EPhysical through ResultBarToPhysical or
 * ResultSurfaceToPhysical, and back through PhysicalTooLinearResult or PhysicalToSurfaceResult.
 * PhysicaName gives its label, and PhysicalMeasure gives an EMeasure whose int value keys Units.
 * GetResultFromIdEnvelope and GetEnvelopeTypeFromPhysical split a bottom/top id into base
 * component and side. GetResultFileName builds per-load-case names, and an identifier's position
 * in a two-entry list gives its version.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using System.Linq;

namespace ResultsExplorer.Sdx
{
    /// <summary>
    /// Every member is static. The dictionaries below are field initializers that run once, in
    /// textual order, the first time the type is initialized. Each public property returns that
    /// same Dictionary instance rather than a copy, so an Add, Remove or overwrite made through any
    /// property is seen by every later caller. Collection initializers call Add, so a duplicate key
    /// in any table makes type initialization fail. Every later use of a non-constant member,
    /// GetVersion included, then throws TypeInitializationException. Constants in Node and here are
    /// compile-time values and do not trigger that initialization.
    /// </summary>
    public static class SdxData
    {
        #region SDX
        /// <summary>
        /// Meters per foot.
        /// </summary>
        public const double FeetToMeters = 0.3048;

        /// <summary>
        /// Known format identifier strings, where the list position is the version that GetVersion
        /// returns: index 0 for the first entry, 1 for the second. GetCurrentGuid returns the final
        /// entry, so appending a new string makes it current while existing strings keep their
        /// indexes. Inserting or reordering would renumber the versions of strings already in use.
        /// Matching uses ordinary ordinal string equality, so a copy that differs only in letter
        /// case is not recognised.
        /// </summary>
        internal static List<string> sdxGuid = new List<string> { "7D525CA8-E6EB-4241-ABE8-AC9BA67FB90C", "160848A3-DC4C-4AFB-8DE2-A930D5C12EF8" };

        /// <summary>
        /// Stored without a leading dot because GetResultFileName inserts the dot itself. A value
        /// of ".xml" here would produce names such as "3_172..xml".
        /// </summary>
        public const string ExtensionXml = "xml";

        /// <summary>
        /// Tag strings shared by code that reads and writes SDX data, so every side uses identical
        /// spellings. All values in this class are distinct. Every table-level name starts with
        /// "s_" except PointsTable, which is "pts". Being const, each value is copied into any
        /// assembly that uses it at compile time, so a change reaches those assemblies only after
        /// they are rebuilt.
        /// </summary>
        public static class Node
        {
            /// <summary>
            /// This tag string is unrelated to GetVersion, which numbers the identifier strings in
            /// sdxGuid and never reads a tag.
            /// </summary>
            public const string Version = "ver";
            /// <summary>
            /// Names for whole tables. Changing one makes data already written with the old string
            /// unrecognisable to any reader that compares against the new constant, because these
            /// values are matched as exact strings.
            /// </summary>
            public const string ModelData = "s_model";
            public const string MainData = "s_data";
            public const string ElementsTable = "s_elem";
            public const string TreeTable = "s_tree";
            public const string PointsTable = "pts";
            public const string ResultTable = "s_res";
            public const string MergedTable = "s_merged";

            #region ELEMENTS
            /// <summary>
            /// Element tags. The four id tags are distinct strings and also differ from IdPoint
            /// ("idp") and IdRevit ("idrst"), so a reader keyed on one of them never picks up
            /// values carried under another.
            /// </summary>
            public const string Element = "el";
            public const string IdRobot = "idrsa";
            public const string IdCalc = "idc";
            public const string IdRelative = "idr";
            public const string Id = "id";
            #endregion

            /// <summary>
            /// Declared between the ELEMENTS and TREE regions. Regions only fold text in the
            /// editor, so where the line sits has no effect on the constant.
            /// </summary>
            public const string IdRevit = "idrst";

            #region TREE
            /// <summary>
            /// The local system tags: Lcs for the record, LcsOrigin for its origin and three axis
            /// tags. The axis tags "ax", "ay", "az" differ from the coordinate tags "x", "y", "z",
            /// so an axis tag can never be mistaken for a point component.
            /// </summary>
            public const string Lcs = "lcs";
            public const string LcsOrigin = "org";
            public const string LcsX = "ax";
            public const string LcsY = "ay";
            public const string LcsZ = "az";
            public const string Point = "pt";
                #region POINT / POINTS
            /// <summary>
            /// Point tags nested inside the TREE region. Vector and IsVector are separate strings,
            /// as are IsEnvelope and the Extreme tag further down. Nothing in this class ties these
            /// tags to the EEnvelope or EEnvelopeType enums.
            /// </summary>
            public const string IdPoint = "idp";
            public const string CoordX = "x";
            public const string CoordY = "y";
            public const string CoordZ = "z";
            public const string Vector = "vec";
            public const string IsVector = "isv";
            public const string IsEnvelope = "isenv";

            #endregion
            /// <summary>
            /// Load case tags. GetResultFileName, the one member here that builds file names,
            /// writes them as "&lt;load case&gt;_&lt;physical id&gt;.xml", for example "3_172.xml".
            /// </summary>
            public const string CaseTable = "s_case";
            public const string Case = "lc";
            public const string FileName = "fn";
            public const string Name = "name";
            #endregion
            #region RESULT
            /// <summary>
            /// Result tags. Unit is the tag name "unit", not a unit. The unit names themselves are
            /// the inner keys of Units, such as "kN" or "N/mm²". Those keys are matched
            /// case-sensitively and include non-ASCII characters such as "²" and "°", so text from
            /// a file must match them exactly.
            /// </summary>
            public const string Unit = "unit";
            public const string Coeff = "cf";
            public const string ValueMin = "min";
            public const string ValueMax = "max";

            public const string Index = "idx";
            public const string ResultsInfo = "resinf";
            public const string Result = "res";
            public const string QuantityType = "qnt";
            public const string Value = "v";
            public const string Extreme = "ex";
            #endregion
            /// <summary>
            /// Declared after the RESULT region closes. This string plays no part in Units, whose
            /// outer keys are EMeasure integers and not tag strings.
            /// </summary>
            public const string UnitsTable = "s_unit";
        }

        /// <summary>
        /// Keys of Physical. Members take implicit values 0 to 10 in declaration order: REACTIONS
        /// is 1, RESULT_BAR 2, RESULT_SURFACE 3 and so on. Inserting a member therefore renumbers
        /// every member after it wherever these values are stored as ints. Physical has entries for
        /// eight groups. I_VG_NULL, I_VG_RESULT_REINFORCEMENT and I_VG_OTHER have none, so the
        /// indexer throws KeyNotFoundException for them. Bar reinforcement ids are listed under
        /// I_VG_RESULT_BAR and surface areas under I_VG_RESULT_SURFACE.
        /// </summary>
        public enum EGroup
        {
            I_VG_NULL = 0,
            I_VG_REACTIONS,
            I_VG_RESULT_BAR,
            I_VG_RESULT_SURFACE,
            I_VG_RESULT_REINFORCEMENT,
            I_VG_RESULT_DEFORMATION,
            I_VG_OTHER,
            I_VG_LTD_BAR,
            I_VG_LTD_SURF,
            I_VG_LTD_LIVE_LOAD_REDUCTION,
            I_VG_LTD_REACTIONS
        }

        /// <summary>
        /// Display kinds with implicit values 0 to 4, where NONE is default(EDisplaType). No table
        /// or method in this class maps a component or group to a display kind. Adding a member
        /// before DEFORMATION would shift the numbers of the members after it.
        /// </summary>
        public enum EDisplaType
        {
            NONE = 0,
            VECTOR,
            DIAGRAM,
            MAP,
            DEFORMATION
        }

        /// <summary>
        /// Result component ids. Their integer values are written into file names by
        /// GetResultFileName and arrive as ints at GetResultFromIdEnvelope, so each number is part
        /// of the data format. Most components form a triple: base n, n+1 for _BOTTOM and n+2 for
        /// _TOP. Only the first member of each block is numbered explicitly and the rest count up
        /// from it, so adding a member inside a block shifts every later implicit value there. C#
        /// allows duplicate enum values, so a collision with the next explicit number compiles
        /// silently.
        /// </summary>
        public enum EPhysical
        {
            /// <summary>
            /// Zero is default(EPhysical). It is what GetResultFromIdEnvelope returns for any id
            /// that is not a bottom or top variant it knows. It is a key in none of the tables
            /// below.
            /// </summary>
            I_NULL = 0,
            // reactions
            I_EVT_REACTION_FX = 109,
            /// <summary>
            /// Reaction block: FX is 109, so FX_BOTTOM is 110, FX_TOP 111 and FY 112, and MZ_TOP
            /// closes the block at 126. All eighteen ids belong to I_VG_REACTIONS, and
            /// PhysicalMeasure gives them I_UT_REACTION_FORCE (1007) or I_UT_REACTION_MOMENT
            /// (1008).
            /// </summary>
            I_EVT_REACTION_FX_BOTTOM,
            I_EVT_REACTION_FX_TOP,
            I_EVT_REACTION_FY,
            I_EVT_REACTION_FY_BOTTOM,
            I_EVT_REACTION_FY_TOP,
            I_EVT_REACTION_FZ,
            I_EVT_REACTION_FZ_BOTTOM,
            I_EVT_REACTION_FZ_TOP,
            I_EVT_REACTION_MX,
            I_EVT_REACTION_MX_BOTTOM,
            I_EVT_REACTION_MX_TOP,
            I_EVT_REACTION_MY,
            I_EVT_REACTION_MY_BOTTOM,
            I_EVT_REACTION_MY_TOP,
            I_EVT_REACTION_MZ,
            I_EVT_REACTION_MZ_BOTTOM,
            I_EVT_REACTION_MZ_TOP,
            
            // displacements
            I_EVT_DISPLACEMENT_NODE_UX = 141,
            /// <summary>
            /// Node displacement block starting at 141: UX_BOTTOM is 142, UX_TOP 143, and RZ_TOP
            /// ends the block at 158. PhysicalMeasure gives the U members I_UT_DISPLACEMENT (100)
            /// and the R members I_UT_ROTATION (101). PhysicaName labels them only "Displacement"
            /// or "Rotation", with no axis or side.
            /// </summary>
            I_EVT_DISPLACEMENT_NODE_UX_BOTTOM,
            I_EVT_DISPLACEMENT_NODE_UX_TOP,
            I_EVT_DISPLACEMENT_NODE_UY,
            I_EVT_DISPLACEMENT_NODE_UY_BOTTOM,
            I_EVT_DISPLACEMENT_NODE_UY_TOP,
            I_EVT_DISPLACEMENT_NODE_UZ,
            I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM,
            I_EVT_DISPLACEMENT_NODE_UZ_TOP,
            I_EVT_DISPLACEMENT_NODE_RX,
            I_EVT_DISPLACEMENT_NODE_RX_BOTTOM,
            I_EVT_DISPLACEMENT_NODE_RX_TOP,
            I_EVT_DISPLACEMENT_NODE_RY,
            I_EVT_DISPLACEMENT_NODE_RY_BOTTOM,
            I_EVT_DISPLACEMENT_NODE_RY_TOP,
            I_EVT_DISPLACEMENT_NODE_RZ,
            I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM,
            I_EVT_DISPLACEMENT_NODE_RZ_TOP,

            /// <summary>
            /// Bar displacements run from 161 to UZ_TOP at 169, and the next explicit value, 170,
            /// follows directly. Any member added after UZ_TOP would implicitly take 170 and alias
            /// I_EVT_FORCE_BAR_FX. These ids use I_UT_BAR_DISPLACEMENT (2000), not the node measure
            /// 100.
            /// </summary>
            I_EVT_DISPLACEMENT_BAR_UX = 161,
            I_EVT_DISPLACEMENT_BAR_UX_BOTTOM,
            I_EVT_DISPLACEMENT_BAR_UX_TOP,
            I_EVT_DISPLACEMENT_BAR_UY,
            I_EVT_DISPLACEMENT_BAR_UY_BOTTOM,
            I_EVT_DISPLACEMENT_BAR_UY_TOP,
            I_EVT_DISPLACEMENT_BAR_UZ,
            I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM,
            I_EVT_DISPLACEMENT_BAR_UZ_TOP,

            /// <summary>
            /// Bar forces: FX 170, FX_BOTTOM 171, FX_TOP 172, through MZ_TOP at 187. For example,
            /// MY is 182, so GetResultFileName("4", I_EVT_FORCE_BAR_MY_TOP) yields "4_184.xml". F
            /// members take I_UT_FORCE (7) and M members I_UT_MOMENT (8).
            /// </summary>
            I_EVT_FORCE_BAR_FX = 170,
            I_EVT_FORCE_BAR_FX_BOTTOM,
            I_EVT_FORCE_BAR_FX_TOP,
            I_EVT_FORCE_BAR_FY,
            I_EVT_FORCE_BAR_FY_BOTTOM,
            I_EVT_FORCE_BAR_FY_TOP,
            I_EVT_FORCE_BAR_FZ,
            I_EVT_FORCE_BAR_FZ_BOTTOM,
            I_EVT_FORCE_BAR_FZ_TOP,
            I_EVT_FORCE_BAR_MX,
            I_EVT_FORCE_BAR_MX_BOTTOM,
            I_EVT_FORCE_BAR_MX_TOP,
            I_EVT_FORCE_BAR_MY,
            I_EVT_FORCE_BAR_MY_BOTTOM,
            I_EVT_FORCE_BAR_MY_TOP,
            I_EVT_FORCE_BAR_MZ,
            I_EVT_FORCE_BAR_MZ_BOTTOM,
            I_EVT_FORCE_BAR_MZ_TOP,

            /// <summary>
            /// Bar rotations run from 190 to RZ_TOP at 198. They share I_UT_ROTATION with the node
            /// rotations, so both use the "rad", "°" and "grad" table under key 101.
            /// </summary>
            I_EVT_ROTATION_BAR_RX = 190,
            I_EVT_ROTATION_BAR_RX_BOTTOM,
            I_EVT_ROTATION_BAR_RX_TOP,
            I_EVT_ROTATION_BAR_RY,
            I_EVT_ROTATION_BAR_RY_BOTTOM,
            I_EVT_ROTATION_BAR_RY_TOP,
            I_EVT_ROTATION_BAR_RZ,
            I_EVT_ROTATION_BAR_RZ_BOTTOM,
            I_EVT_ROTATION_BAR_RZ_TOP,
            /// <summary>
            /// KY and KZ continue the count at 199 and 200, with no bottom or top variants. They
            /// have PhysicaName labels and are keys in PhysicalTooLinearResult, but they are in no
            /// Physical group and have no entry in PhysicalMeasure.
            /// </summary>
            I_BAR_REACTION_KY,
            I_BAR_REACTION_KZ,

            // stresses
            I_EVT_STRESS_BAR_SMAX = 210,
            /// <summary>
            /// Stress block: SMAX 210, SMAX_BOTTOM 211, SMAX_TOP 212, through SMIN_MZ_TOP at 227.
            /// Every id here and in the SFX block maps to I_UT_STRESS (9). In that Units table,
            /// "MPa", "MN/m²" and "N/mm²" have factor 1.
            /// </summary>
            I_EVT_STRESS_BAR_SMAX_BOTTOM,
            I_EVT_STRESS_BAR_SMAX_TOP,
            I_EVT_STRESS_BAR_SMIN,
            I_EVT_STRESS_BAR_SMIN_BOTTOM,
            I_EVT_STRESS_BAR_SMIN_TOP,
            I_EVT_STRESS_BAR_SMAX_MY,
            I_EVT_STRESS_BAR_SMAX_MY_BOTTOM,
            I_EVT_STRESS_BAR_SMAX_MY_TOP,
            I_EVT_STRESS_BAR_SMAX_MZ,
            I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM,
            I_EVT_STRESS_BAR_SMAX_MZ_TOP,
            I_EVT_STRESS_BAR_SMIN_MY,
            I_EVT_STRESS_BAR_SMIN_MY_BOTTOM,
            I_EVT_STRESS_BAR_SMIN_MY_TOP,
            I_EVT_STRESS_BAR_SMIN_MZ,
            I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM,
            I_EVT_STRESS_BAR_SMIN_MZ_TOP,

            /// <summary>
            /// SFX is pinned at 228, straight after 227, so the two stress blocks form one unbroken
            /// range, 210 to 236. The range up to 491 holds no members.
            /// </summary>
            I_EVT_STRESS_BAR_SFX = 228,
            I_EVT_STRESS_BAR_SFX_BOTTOM,
            I_EVT_STRESS_BAR_SFX_TOP,
            I_EVT_STRESS_BAR_SHEAR_Y,
            I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM,
            I_EVT_STRESS_BAR_SHEAR_Y_TOP,
            I_EVT_STRESS_BAR_SHEAR_Z,
            I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM,
            I_EVT_STRESS_BAR_SHEAR_Z_TOP,

            //shell details
            I_FRT_DETAILED_NXX = 492,
            /// <summary>
            /// Shell block starting at NXX 492 and running through MXY_TOP at 509. PhysicalMeasure
            /// gives the N members I_UT_LINEAR_FORCE (107) and the M members I_UT_LINEAR_MOMENT
            /// (108). PhysicaName labels the N members "Fxx", "Fyy" and "Fxy", not N-based names.
            /// </summary>
            I_FRT_DETAILED_NXX_BOTTOM,
            I_FRT_DETAILED_NXX_TOP,
            I_FRT_DETAILED_NYY,
            I_FRT_DETAILED_NYY_BOTTOM,
            I_FRT_DETAILED_NYY_TOP,
            I_FRT_DETAILED_NXY,
            I_FRT_DETAILED_NXY_BOTTOM,
            I_FRT_DETAILED_NXY_TOP,
            I_FRT_DETAILED_MXX,
            I_FRT_DETAILED_MXX_BOTTOM,
            I_FRT_DETAILED_MXX_TOP,
            I_FRT_DETAILED_MYY,
            I_FRT_DETAILED_MYY_BOTTOM,
            I_FRT_DETAILED_MYY_TOP,
            I_FRT_DETAILED_MXY,
            I_FRT_DETAILED_MXY_BOTTOM,
            I_FRT_DETAILED_MXY_TOP,
            /// <summary>
            /// QXX is pinned at 519, which leaves 510 to 518 unused after MXY_TOP. QYY_TOP ends at
            /// 524, and Q members also use I_UT_LINEAR_FORCE.
            /// </summary>
            I_FRT_DETAILED_QXX = 519,
            I_FRT_DETAILED_QXX_BOTTOM,
            I_FRT_DETAILED_QXX_TOP,
            I_FRT_DETAILED_QYY,
            I_FRT_DETAILED_QYY_BOTTOM,
            I_FRT_DETAILED_QYY_TOP,
            
            /// <summary>
            /// SXX is pinned at 525, directly after QYY_TOP, and the block reaches SXY_TOP at 533.
            /// PhysicalMeasure gives S and T members I_UT_LINEAR_STRESS (109), whose Units table
            /// repeats the factors of key 9.
            /// </summary>
            I_FRT_DETAILED_SXX = 525,
            I_FRT_DETAILED_SXX_BOTTOM,
            I_FRT_DETAILED_SXX_TOP,
            I_FRT_DETAILED_SYY,
            I_FRT_DETAILED_SYY_BOTTOM,
            I_FRT_DETAILED_SYY_TOP,
            I_FRT_DETAILED_SXY,
            I_FRT_DETAILED_SXY_BOTTOM,
            I_FRT_DETAILED_SXY_TOP,

            /// <summary>
            /// TXX is pinned at 534, and TYY_TOP ends the block at 539. The base TXX and TYY take
            /// their PhysicaName labels from SurfaceResultType names, while their side variants use
            /// literals such as "Txx_Top".
            /// </summary>
            I_FRT_DETAILED_TXX = 534,
            I_FRT_DETAILED_TXX_BOTTOM,
            I_FRT_DETAILED_TXX_TOP,
            I_FRT_DETAILED_TYY,
            I_FRT_DETAILED_TYY_BOTTOM,
            I_FRT_DETAILED_TYY_TOP,

            //PLATE PRINCIPALS & ATTACHED VALUES
            I_FRT_PRINCIPAL_UGX = 1302,
            /// <summary>
            /// UGX is 1302, UGY 1303 and UGZ 1304, with no side variants. They have labels ("UX",
            /// "UY", "UZ") and the measure I_UT_SURFACE_NODE_DISPLACEMENT (3000). They belong to no
            /// Physical group and map to no SurfaceResultType.
            /// </summary>
            I_FRT_PRINCIPAL_UGY,
            I_FRT_PRINCIPAL_UGZ,

            /// <summary>
            /// Surface node displacements: UX 1501, UX_BOTTOM 1502, UX_TOP 1503, UY 1504, through
            /// UZ_TOP at 1509. SurfaceResultType.Ux, Uy and Uz map to these ids, while
            /// SurfaceResultType.Rx to Rz map to the node block at 141.
            /// </summary>
            I_FRT_DISPLACEMENT_NODE_UX = 1501,
            I_FRT_DISPLACEMENT_NODE_UX_BOTTOM,
            I_FRT_DISPLACEMENT_NODE_UX_TOP,

            I_FRT_DISPLACEMENT_NODE_UY,
            I_FRT_DISPLACEMENT_NODE_UY_BOTTOM,
            I_FRT_DISPLACEMENT_NODE_UY_TOP,

            I_FRT_DISPLACEMENT_NODE_UZ,
            I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM,
            I_FRT_DISPLACEMENT_NODE_UZ_TOP,

            /// <summary>
            /// Continues the count at 1510. SurfaceResultType.ReactionKz reaches it through
            /// ResultSurfaceToPhysical, and PhysicalToSurfaceResult maps it back. It has no
            /// PhysicaName label and no PhysicalMeasure entry.
            /// </summary>
            I_FRT_DETAILED_SOIL_REACTION_KZ,

            //PLATE ATTACHED VALUES
            I_AREA_AX_TOP = 2001,
            /// <summary>
            /// Area block: AX_TOP 2001, AY_TOP 2002, AX_BOTTOM 2003, AY_BOTTOM 2004. The tops come
            /// first and there is no base member, so the n/n+1/n+2 pattern does not hold here.
            /// GetEnvelopeTypeFromPhysical returns I_ENV_UNKNOWN for all four.
            /// </summary>
            I_AREA_AY_TOP,
            I_AREA_AX_BOTTOM,
            I_AREA_AY_BOTTOM,

            //REINFORCEMENT RELATED VALUES
            I_REINF_BAR_AS_BOTTOM = 3001,
            /// <summary>
            /// AS_BOTTOM 3001, AS_TOP 3002, AS_LEFT 3003, AS_RIGHT 3004 and TRANS_DENSITY 3005, all
            /// single ids without side variants. The As members use I_UT_REINF_AREA_BAR (1009) and
            /// TRANS_DENSITY uses I_UT_REINF_TRANS_DENSITY (1011).
            /// </summary>
            I_REINF_BAR_AS_TOP,
            I_REINF_BAR_AS_LEFT,
            I_REINF_BAR_AS_RIGHT,
            I_REINF_BAR_TRANS_DENSITY,

            
            /// <summary>
            /// 3500, the same number as EMeasure.I_UT_DEFORMATION. The two are separate enum types,
            /// and PhysicalMeasure is what pairs them.
            /// </summary>
            I_RES_DEFORMATION = 3500,
            /// <summary>
            /// Both aliases equal 3500, the same value as I_RES_DEFORMATION. A dictionary keyed by
            /// EPhysical can hold only one of the three, a switch cannot list two of them as cases,
            /// and ToString on 3500 may print any of the three names. GetResultFileName writes 3500
            /// for every one of them.
            /// </summary>
            I_RES_NODE_DEFORMED_LOCATION = I_RES_DEFORMATION,
            I_RES_DEFORM_TRANSLATION = I_RES_DEFORMATION,
            /// <summary>
            /// 3600 matches EMeasureCivil.I_UT_DENSITY_ED, not any EMeasure member. This id is a
            /// key in no table of this class.
            /// </summary>
            I_RES_DENSITY_ENERGY_DISSIP = 3600,

            /// <summary>
            /// The OTHER ids are spaced 1000 apart. PhysicalMeasure pairs OTHER_BAR with 4000 and
            /// OTHER_SURF with 5000, both of which have Units tables. OTHER_NODE maps to 6000 and
            /// OTHER_SCALAR to 7000, and neither has a Units key, so a unit lookup for those two
            /// finds nothing.
            /// </summary>
            I_RES_OTHER_NODE = 4000,
            I_RES_OTHER_BAR = 5000,
            I_RES_OTHER_SURF = 6000,
            I_RES_OTHER_SCALAR = 7000,

            //LIVE LOAD DEFINITIONS
            I_LTD_LOAD_BAR_FZ = 902,
            /// <summary>
            /// Live-load ids are pinned one by one: LOAD_BAR_FZ is 902 and POINT_LOAD_BAR_FZ 1002,
            /// with 1003 to 1006 following. They lie below the 1302 and 1501 blocks declared
            /// earlier, because enum values need not follow declaration order.
            /// </summary>
            I_LTD_POINT_LOAD_BAR_FZ = 1002,
            I_LTD_REDUCTION_FACTORS = 1003,

            /// <summary>
            /// REDUCTION_FACTORS (1003) and this 1004 make up I_VG_LTD_LIVE_LOAD_REDUCTION. Both
            /// map to LinearResultType.LinearReductionFactorForLiveLoad, while the name
            /// "ReductionPercentage" maps back to this id alone.
            /// </summary>
            I_LTD_REDUCTION_PERCENTAGE = 1004,

            /// <summary>
            /// REACTIONS_POINT (1005) and REACTIONS_LINEAR (1006) form I_VG_LTD_REACTIONS.
            /// PhysicalToSurfaceResult maps REACTIONS_POINT to ReactionFZ, the same type
            /// I_EVT_REACTION_FZ maps to. ResultSurfaceToPhysical sends ReactionFZ only to
            /// I_EVT_REACTION_FZ, so a round trip that starts at 1005 ends at 115.
            /// </summary>
            I_LTD_REACTIONS_POINT = 1005,
            I_LTD_REACTIONS_LINEAR = 1006,

             //SURFACE LIVE LOAD DEFINITIONS
            I_LTD_LOAD_SURF_FZ = 1012,
             
            /// <summary>
            /// Surface live loads are 1012 and 1015, with no members at 1013 or 1014. Their
            /// PhysicaName labels are the SurfaceResultType name plus "surf", as in
            /// "LoadValueSurfacesurf", so the labels differ from the keys used in
            /// ResultSurfaceToPhysical.
            /// </summary>
            I_LTD_POINT_LOAD_SURF_FZ = 1015,
        }

        /// <summary>
        /// Ids for non-result items, all zero or negative and grouped by hundreds: -100 alone, -200
        /// to -203 and -300 to -303. Every non-zero EPhysical value is positive, so an int id can
        /// carry either kind without a clash; only 0 is shared, with EPhysical.I_NULL. Casting one
        /// of these to EPhysical and passing it to GetResultFromIdEnvelope gives I_NULL.
        /// </summary>
        public enum EFalsePhysical
        {
            I_FLS_NULL = 0,
            I_FLS_SPAN_DIRECTION = -100,

            I_FLS_GLOBAL_SYSTEM = -200,
            I_FLS_GLOBAL_SYSTEM_DIR_X = -201,
            I_FLS_GLOBAL_SYSTEM_DIR_Y = -202,
            I_FLS_GLOBAL_SYSTEM_DIR_Z = -203,

            I_FLS_LOCAL_SYSTEM = -300,
            I_FLS_LOCAL_SYSTEM_DIR_X = -301,
            I_FLS_LOCAL_SYSTEM_DIR_Y = -302,
            I_FLS_LOCAL_SYSTEM_DIR_Z = -303
        }

        /// <summary>
        /// Side returned by GetEnvelopeTypeFromPhysical, where 0 is the default for ids without a
        /// side. BOTTOM is 1 and TOP 2, the same offsets the EPhysical triples use. Within those
        /// blocks, id minus this value is the base id: 184 − 2 = 182, FORCE_BAR_MY. The areas at
        /// 2001 to 2004 do not follow this and yield UNKNOWN.
        /// </summary>
        public enum EEnvelopeType
        {
            I_ENV_UNKNOWN = 0,
            I_ENV_BOTTOM,
            I_ENV_TOP
        }

        /// <summary>
        /// Negative codes in which each pair puts TOP at an odd value and BOTTOM at the next even
        /// one: -1/-2, -3/-4 and -5/-6. No method in this class converts between this enum and
        /// EEnvelopeType or EPhysical.
        /// </summary>
        public enum EEnvelope
        {
            I_ENV_NULL = 0,
            I_ENV_SIMPLECASE_TOP = -1,
            I_ENV_SIMPLECASE_BOTTOM = -2,
            I_ENV_COMBINATION_ULS_TOP = -3,
            I_ENV_COMBINATION_ULS_BOTTOM = -4,
            I_ENV_COMBINATION_SLS_TOP = -5,
            I_ENV_COMBINATION_SLS_BOTTOM = -6
        }

        /// <summary>
        /// The int value of a member is the outer key of Units, so (int)I_UT_FORCE = 7 selects the
        /// force table. Members with no Units key are I_UT_NULL, I_UT_ALL, I_UT_REBAR_DIAMETER,
        /// I_UT_MESH_CODE, I_UT_REBAR_NUMBER, I_UT_REBAR_SPACING, I_UT_OTHER_VECTOR and
        /// I_UT_OTHER_SCALAR. Changing a number here moves its member to a different table, or to
        /// none.
        /// </summary>
        public enum EMeasure
        {
            //------------------------------------------- 1XX -------------------------------------------

            /// <summary>
            /// Unknown type.
            /// </summary>
            I_UT_NULL = 0,
            /// <summary>
            /// Force (7) and reaction force (1007) are separate members whose Units tables hold
            /// identical factors, and the same holds for moment (8) and reaction moment (1008).
            /// PhysicalMeasure uses 7 and 8 for bar forces and 1007 and 1008 for reactions.
            /// </summary>
            I_UT_FORCE = 7,                                    //N               
            I_UT_MOMENT = 8,                                   //Nm              
            I_UT_STRESS = 9,                                   //N/m2
            /// <summary>
            /// One of three displacement measures: 100 for node ids, 2000 for bar ids and 3000 for
            /// surface node ids. PhysicalMeasure chooses among them by component. Their Units
            /// tables, together with those of 3500 and 4000, repeat the same length factors, so
            /// editing one copy leaves the others unchanged.
            /// </summary>
            I_UT_DISPLACEMENT = 100,                           //m
            I_UT_ROTATION = 101,                               //rad
            I_UT_LINEAR_FORCE = 107,                           //N/m             
            I_UT_LINEAR_MOMENT = 108,                          //Nm/m            
            I_UT_LINEAR_STRESS = 109,                          //N/m2

            //------------------------------------------ 10XX ------------------------------------------

            I_UT_ALL = 1000,
            I_UT_REACTION_FORCE = 1007,                        //N
            I_UT_REACTION_MOMENT = 1008,                       //Nm

            /// <summary>
            /// Reinforcement area measures. The 1009 table has "cm²" at 10000, since 1 m² is 10000
            /// cm², but no entry with factor 1. The 1010 and 1011 tables are identical and include
            /// "m²/m" at 1.
            /// </summary>
            I_UT_REINF_AREA_BAR = 1009,                        //m2
            I_UT_REINF_AREA_SURFACE = 1010,                    //m2/m
            I_UT_REINF_TRANS_DENSITY = 1011,                   //m2/m
            I_UT_REBAR_DIAMETER = 1012,                        //m
            I_UT_MESH_CODE = 1013,                             //-
            I_UT_REBAR_NUMBER = 1014,                          //-
            I_UT_REBAR_SPACING = 1015,                         //m
            
            //------------------------------------------ 15XX ------------------------------------------

            I_UT_LTD_LINEAR_BAR = 1500,                        //N/m
            /// <summary>
            /// Live-load measures 1500 to 1507 each have their own Units key. 1500, 1502 and 1506
            /// use the N/m factor table, and 1501, 1503 and 1507 the N table. 1504 has only "-" and
            /// 1505 only "%", each at factor 1.
            /// </summary>
            I_UT_LTD_CONCENTRATED_BAR = 1501,                  //N
            I_UT_LTD_LINEAR_SURFACE = 1502,                    //N/m2
            I_UT_LTD_CONCENTRATED_SURFACE = 1503,              //N/m2
            I_UT_LTD_REDUCTION_FACTOR = 1504,                  //-
            I_UT_LTD_REDUCTION_PERCENTAGE = 1505,              //percent

            I_UT_LTD_LINEAR_REACTIONS = 1506,                  //N/m
            I_UT_LTD_CONCENTRATED_REACTIONS = 1507,            //N

            //------------------------------------------ 20XX ------------------------------------------

            I_UT_BAR_DISPLACEMENT = 2000,                      //m

            //------------------------------------------ 30XX ------------------------------------------

            I_UT_SURFACE_NODE_DISPLACEMENT = 3000,

            // --------------------------------------- 3.5XXX ------------------------------------------

            /// <summary>
            /// Deformation magnitude.
            /// </summary>
            I_UT_DEFORMATION = 3500,
            /// <summary>
            /// Alias of I_UT_DEFORMATION: both equal 3500 and select the same Units table. A test
            /// for one matches the other, and ToString on 3500 may print either name.
            /// </summary>
            I_UT_LENGTH = I_UT_DEFORMATION,

            //------------------------------------------ 40XX ------------------------------------------

            I_UT_OTHER_BAR = 4000,
            //------------------------------------------ 50XX ------------------------------------------

            I_UT_OTHER_SURFACE = 5000,
            //------------------------------------------ 60XX ------------------------------------------

            I_UT_OTHER_VECTOR = 6000,
            //------------------------------------------ 70XX ------------------------------------------

            I_UT_OTHER_SCALAR = 7000
        }
        /// <summary>
        /// A separate enum for 3600, numerically equal to EPhysical.I_RES_DENSITY_ENERGY_DISSIP.
        /// PhysicalMeasure is typed on EMeasure, so it cannot hold this member, and Units has no
        /// 3600 key.
        /// </summary>
        public enum EMeasureCivil
        {
            I_UT_DENSITY_ED = 3600                             //J/m3
        }
        #endregion

        /// <summary>
        /// Returns the index of guid in sdxGuid: 0 or 1 for the two listed strings and -1 for
        /// anything else. The version of a string depends only on its position in that list. A null
        /// argument finds no entry and also returns -1.
        /// </summary>
        public static int GetVersion(string guid)
        {
            // Contains uses default ordinal string equality, so a lowercase copy of a listed
            // string, or one with surrounding whitespace, is not recognised.
            if (sdxGuid.Contains(guid))
            {
                return sdxGuid.IndexOf(guid);
            }

            // -1 lies outside the valid range 0..Count−1, so it cannot be confused with a real
            // version.
            return -1;
        }

        /// <summary>
        /// Returns the last entry of sdxGuid, which GetVersion numbers Count − 1, that is 1 with
        /// the two entries shown. GetVersion(GetCurrentGuid()) is therefore the highest version.
        /// Last() throws InvalidOperationException only if the list has been emptied.
        /// </summary>
        public static string GetCurrentGuid()
        {
            return sdxGuid.Last();
        }

        /// <summary>
        /// The enum is cast to its int value and passed on. GetResultFileName("12",
        /// EPhysical.I_EVT_REACTION_FZ) goes through 115 to "12_115.xml", and the three aliases at
        /// 3500 all produce "…_3500.xml".
        /// </summary>
        public static string GetResultFileName(string idLoadCase, EPhysical physical)
        {
            return GetResultFileName(idLoadCase, (int)physical);
        }

        /// <summary>
        /// The int becomes text through ToString(), which uses the current culture. The
        /// non-negative EPhysical values come out as plain digits, so 2001 gives "2001". Any int is
        /// accepted, including values that have no EPhysical member.
        /// </summary>
        public static string GetResultFileName(string idLoadCase, int idPhysical)
        {
            return GetResultFileName(idLoadCase, idPhysical.ToString());
        }

        /// <summary>
        /// Every overload ends here. The result is "{load case}_{physical}.xml", so ("3", "172")
        /// gives "3_172.xml". Neither part is checked or escaped. An underscore or dot inside
        /// idLoadCase passes into the name unchanged, and splitting the name on the first "_" would
        /// then cut inside the load case.
        /// </summary>
        public static string GetResultFileName(string idLoadCase, string idPhysical)
        {
            return string.Format("{0}_{1}.{2}", idLoadCase, idPhysical, ExtensionXml);
        }

        /// <summary>
        /// Lists, for each group, every id that belongs to it, side variants included. The bar
        /// group has 68 ids: forces, displacements, rotations, stresses and reinforcement. The
        /// surface group has 52: N, M, Q, node displacements, S, T and the four areas. The reaction
        /// group has 36, pairing reaction forces and moments with node displacements and rotations.
        /// No id appears under two groups, while ids such as KY, KZ, UGX and the OTHER values
        /// appear under none.
        /// </summary>
        private static Dictionary<EGroup, List<EPhysical>> physical = new Dictionary<EGroup, List<EPhysical>>
        {
            {
                EGroup.I_VG_RESULT_BAR,
                new List<EPhysical>
                {
                    EPhysical.I_EVT_FORCE_BAR_FX,
                    EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM,
                    EPhysical.I_EVT_FORCE_BAR_FX_TOP,
                    EPhysical.I_EVT_FORCE_BAR_FY,
                    EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM,
                    EPhysical.I_EVT_FORCE_BAR_FY_TOP,
                    EPhysical.I_EVT_FORCE_BAR_FZ,
                    EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM,
                    EPhysical.I_EVT_FORCE_BAR_FZ_TOP,
                    EPhysical.I_EVT_FORCE_BAR_MX,
                    EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM,
                    EPhysical.I_EVT_FORCE_BAR_MX_TOP,
                    EPhysical.I_EVT_FORCE_BAR_MY,
                    EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM,
                    EPhysical.I_EVT_FORCE_BAR_MY_TOP,
                    EPhysical.I_EVT_FORCE_BAR_MZ,
                    EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM,
                    EPhysical.I_EVT_FORCE_BAR_MZ_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UX,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UY,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UZ,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP,
                    EPhysical.I_EVT_ROTATION_BAR_RX,
                    EPhysical.I_EVT_ROTATION_BAR_RX_BOTTOM,
                    EPhysical.I_EVT_ROTATION_BAR_RX_TOP,
                    EPhysical.I_EVT_ROTATION_BAR_RY,
                    EPhysical.I_EVT_ROTATION_BAR_RY_BOTTOM,
                    EPhysical.I_EVT_ROTATION_BAR_RY_TOP,
                    EPhysical.I_EVT_ROTATION_BAR_RZ,
                    EPhysical.I_EVT_ROTATION_BAR_RZ_BOTTOM,
                    EPhysical.I_EVT_ROTATION_BAR_RZ_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SMAX,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SMIN,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_MY,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_MZ,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_MY,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_MZ,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SFX,
                    EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SFX_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SHEAR_Y,
                    EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP,
                    EPhysical.I_EVT_STRESS_BAR_SHEAR_Z,
                    EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM,
                    EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP,
                    EPhysical.I_REINF_BAR_AS_BOTTOM,
                    EPhysical.I_REINF_BAR_AS_TOP,
                    EPhysical.I_REINF_BAR_AS_LEFT,
                    EPhysical.I_REINF_BAR_AS_RIGHT,
                    EPhysical.I_REINF_BAR_TRANS_DENSITY
                }
            },
            {
                EGroup.I_VG_RESULT_SURFACE,
                new List<EPhysical>
                {
                    EPhysical.I_FRT_DETAILED_NXX,
                    EPhysical.I_FRT_DETAILED_NXX_BOTTOM,
                    EPhysical.I_FRT_DETAILED_NXX_TOP,
                    EPhysical.I_FRT_DETAILED_NYY,
                    EPhysical.I_FRT_DETAILED_NYY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_NYY_TOP,
                    EPhysical.I_FRT_DETAILED_NXY,
                    EPhysical.I_FRT_DETAILED_NXY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_NXY_TOP,
                    EPhysical.I_FRT_DETAILED_MXX,
                    EPhysical.I_FRT_DETAILED_MXX_BOTTOM,
                    EPhysical.I_FRT_DETAILED_MXX_TOP,
                    EPhysical.I_FRT_DETAILED_MYY,
                    EPhysical.I_FRT_DETAILED_MYY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_MYY_TOP,
                    EPhysical.I_FRT_DETAILED_MXY,
                    EPhysical.I_FRT_DETAILED_MXY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_MXY_TOP,
                    EPhysical.I_FRT_DETAILED_QXX,
                    EPhysical.I_FRT_DETAILED_QXX_BOTTOM,
                    EPhysical.I_FRT_DETAILED_QXX_TOP,
                    EPhysical.I_FRT_DETAILED_QYY,
                    EPhysical.I_FRT_DETAILED_QYY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_QYY_TOP,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UX,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UY,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UZ,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM,
                    EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP,
                    EPhysical.I_FRT_DETAILED_SXX,
                    EPhysical.I_FRT_DETAILED_SXX_BOTTOM,
                    EPhysical.I_FRT_DETAILED_SXX_TOP,
                    EPhysical.I_FRT_DETAILED_SYY,
                    EPhysical.I_FRT_DETAILED_SYY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_SYY_TOP,
                    EPhysical.I_FRT_DETAILED_SXY,
                    EPhysical.I_FRT_DETAILED_SXY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_SXY_TOP,
                    EPhysical.I_FRT_DETAILED_TXX,
                    EPhysical.I_FRT_DETAILED_TXX_BOTTOM,
                    EPhysical.I_FRT_DETAILED_TXX_TOP,
                    EPhysical.I_FRT_DETAILED_TYY,
                    EPhysical.I_FRT_DETAILED_TYY_BOTTOM,
                    EPhysical.I_FRT_DETAILED_TYY_TOP,
                    EPhysical.I_AREA_AX_BOTTOM,
                    EPhysical.I_AREA_AX_TOP,
                    EPhysical.I_AREA_AY_BOTTOM,
                    EPhysical.I_AREA_AY_TOP
                }
            },
            {
                EGroup.I_VG_REACTIONS,
                new List<EPhysical>
                {
                    EPhysical.I_EVT_REACTION_FX,
                    EPhysical.I_EVT_REACTION_FX_BOTTOM,
                    EPhysical.I_EVT_REACTION_FX_TOP,
                    EPhysical.I_EVT_REACTION_FY,
                    EPhysical.I_EVT_REACTION_FY_BOTTOM,
                    EPhysical.I_EVT_REACTION_FY_TOP,
                    EPhysical.I_EVT_REACTION_FZ,
                    EPhysical.I_EVT_REACTION_FZ_BOTTOM,
                    EPhysical.I_EVT_REACTION_FZ_TOP,
                    EPhysical.I_EVT_REACTION_MX,
                    EPhysical.I_EVT_REACTION_MX_BOTTOM,
                    EPhysical.I_EVT_REACTION_MX_TOP,
                    EPhysical.I_EVT_REACTION_MY,
                    EPhysical.I_EVT_REACTION_MY_BOTTOM,
                    EPhysical.I_EVT_REACTION_MY_TOP,
                    EPhysical.I_EVT_REACTION_MZ,
                    EPhysical.I_EVT_REACTION_MZ_BOTTOM,
                    EPhysical.I_EVT_REACTION_MZ_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UX,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UY,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UZ,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RX,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RY,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RZ,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM,
                    EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP
                }
            },
            {
                EGroup.I_VG_RESULT_DEFORMATION,
                new List<EPhysical>
                {
                    EPhysical.I_RES_DEFORMATION
                }
            },
            {
                EGroup.I_VG_LTD_BAR,
                new List<EPhysical>
                {
                    EPhysical.I_LTD_LOAD_BAR_FZ, 
                    EPhysical.I_LTD_POINT_LOAD_BAR_FZ
                }
            },
            {
                EGroup.I_VG_LTD_SURF,
                new List<EPhysical>
                {
                    EPhysical.I_LTD_LOAD_SURF_FZ, 
                    EPhysical.I_LTD_POINT_LOAD_SURF_FZ
                }
            },
            {
                EGroup.I_VG_LTD_LIVE_LOAD_REDUCTION,
                new List<EPhysical>
                {
                    EPhysical.I_LTD_REDUCTION_FACTORS,
                    EPhysical.I_LTD_REDUCTION_PERCENTAGE
                }
            },
             {
                EGroup.I_VG_LTD_REACTIONS,
                new List<EPhysical>
                {
                    EPhysical.I_LTD_REACTIONS_POINT,
                    EPhysical.I_LTD_REACTIONS_LINEAR
                }
            }
        };
        /// <summary>
        /// Returns the shared dictionary together with its shared lists, so adding an id to a list
        /// through this property changes group membership for every reader. The indexer throws
        /// KeyNotFoundException for the three groups without entries.
        /// </summary>
        public static Dictionary<EGroup, List<EPhysical>> Physical { get { return physical; } }

        /// <summary>
        /// Turns a bar result name from LinearResultType.ToString() into a base EPhysical id; for
        /// example "Fx" gives I_EVT_FORCE_BAR_FX (170). Values are always base ids, never _BOTTOM
        /// or _TOP. The three deformation names all give I_RES_DEFORMATION, so the map cannot be
        /// inverted. The key "ReductionPercentage" is a literal, not an enum name, and equals the
        /// PhysicaName label of I_LTD_REDUCTION_PERCENTAGE. Reaction names lead to the same
        /// I_EVT_REACTION ids that the surface table uses.
        /// </summary>
        private static Dictionary<string, EPhysical> resultBarToPhysical = new Dictionary<string, EPhysical>
        {
            {LinearResultType.Fx.ToString(), EPhysical.I_EVT_FORCE_BAR_FX},
            {LinearResultType.Fy.ToString(), EPhysical.I_EVT_FORCE_BAR_FY},
            {LinearResultType.Fz.ToString(), EPhysical.I_EVT_FORCE_BAR_FZ},
            {LinearResultType.Mx.ToString(), EPhysical.I_EVT_FORCE_BAR_MX},
            {LinearResultType.My.ToString(), EPhysical.I_EVT_FORCE_BAR_MY},
            {LinearResultType.Mz.ToString(), EPhysical.I_EVT_FORCE_BAR_MZ},
            {LinearResultType.Ux.ToString(), EPhysical.I_EVT_DISPLACEMENT_BAR_UX},
            {LinearResultType.Uy.ToString(), EPhysical.I_EVT_DISPLACEMENT_BAR_UY},
            {LinearResultType.Uz.ToString(), EPhysical.I_EVT_DISPLACEMENT_BAR_UZ},
            {LinearResultType.Rx.ToString(), EPhysical.I_EVT_ROTATION_BAR_RX},
            {LinearResultType.Ry.ToString(), EPhysical.I_EVT_ROTATION_BAR_RY},
            {LinearResultType.Rz.ToString(), EPhysical.I_EVT_ROTATION_BAR_RZ},
            {LinearResultType.AxialDeformation.ToString(), EPhysical.I_RES_DEFORMATION},
            {LinearResultType.ShearXZDeformation.ToString(), EPhysical.I_RES_DEFORMATION},
            {LinearResultType.ShearYZDeformation.ToString(), EPhysical.I_RES_DEFORMATION},
            {LinearResultType.AsTop.ToString(), EPhysical.I_REINF_BAR_AS_TOP},
            {LinearResultType.AsBottom.ToString(), EPhysical.I_REINF_BAR_AS_BOTTOM},
            {LinearResultType.AsLeft.ToString(), EPhysical.I_REINF_BAR_AS_LEFT},
            {LinearResultType.AsRight.ToString(), EPhysical.I_REINF_BAR_AS_RIGHT},
            {LinearResultType.TransDensity.ToString(), EPhysical.I_REINF_BAR_TRANS_DENSITY},
            {LinearResultType.ReactionKy.ToString(), EPhysical.I_BAR_REACTION_KY},
            {LinearResultType.ReactionKz.ToString(), EPhysical.I_BAR_REACTION_KZ},
            {LinearResultType.Smax.ToString(), EPhysical.I_EVT_STRESS_BAR_SMAX},
            {LinearResultType.Smin.ToString(), EPhysical.I_EVT_STRESS_BAR_SMIN},
            {LinearResultType.SmaxMy.ToString(), EPhysical.I_EVT_STRESS_BAR_SMAX_MY},
            {LinearResultType.SmaxMz.ToString(), EPhysical.I_EVT_STRESS_BAR_SMAX_MZ},
            {LinearResultType.SminMy.ToString(), EPhysical.I_EVT_STRESS_BAR_SMIN_MY},
            {LinearResultType.SminMz.ToString(), EPhysical.I_EVT_STRESS_BAR_SMIN_MZ},
            {LinearResultType.S.ToString(), EPhysical.I_EVT_STRESS_BAR_SFX},
            {LinearResultType.SheatY.ToString(), EPhysical.I_EVT_STRESS_BAR_SHEAR_Y},
            {LinearResultType.ShearZ.ToString(), EPhysical.I_EVT_STRESS_BAR_SHEAR_Z},
            {LinearResultType.ReactionFX.ToString(), EPhysical.I_EVT_REACTION_FX},
            {LinearResultType.ReactionFY.ToString(), EPhysical.I_EVT_REACTION_FY},
            {LinearResultType.ReactionFZ.ToString(), EPhysical.I_EVT_REACTION_FZ},
            {LinearResultType.ReactionMX.ToString(), EPhysical.I_EVT_REACTION_MX},
            {LinearResultType.ReactionMY.ToString(), EPhysical.I_EVT_REACTION_MY},
            {LinearResultType.ReactionMZ.ToString(), EPhysical.I_EVT_REACTION_MZ},
            {LinearResultType.LinearReaction.ToString(), EPhysical.I_LTD_REACTIONS_LINEAR},
            {LinearResultType.LoadValueLinear.ToString(), EPhysical.I_LTD_LOAD_BAR_FZ },
            {LinearResultType.ConcentratedValueLinear.ToString(), EPhysical.I_LTD_POINT_LOAD_BAR_FZ },
            {LinearResultType.LinearReductionFactorForLiveLoad.ToString(), EPhysical.I_LTD_REDUCTION_FACTORS },
            {"ReductionPercentage", EPhysical.I_LTD_REDUCTION_PERCENTAGE }
        };
        /// <summary>
        /// 42 keys, matched case-sensitively. The indexer throws KeyNotFoundException for any other
        /// name, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<string, EPhysical> ResultBarToPhysical { get { return resultBarToPhysical; } }

        /// <summary>
        /// The surface counterpart of ResultBarToPhysical, keyed by SurfaceResultType names.
        /// Translations map to the I_FRT_DISPLACEMENT_NODE ids, but rotations Rx to Rz map to the
        /// node ids at 150 to 156. Reactions map to the same I_EVT_REACTION ids the bar table
        /// yields, so the EPhysical alone does not show whether it came from a bar or a surface.
        /// The three strain deformation names all give I_RES_DEFORMATION, and ReactionKz gives
        /// 1510.
        /// </summary>
        private static Dictionary<string, EPhysical> resultSurfaceToPhysical = new Dictionary<string, EPhysical>
        {
            {SurfaceResultType.NXX.ToString(), EPhysical.I_FRT_DETAILED_NXX },
            {SurfaceResultType.NYY.ToString(), EPhysical.I_FRT_DETAILED_NYY },
            {SurfaceResultType.NXY.ToString(), EPhysical.I_FRT_DETAILED_NXY },
            {SurfaceResultType.QXX.ToString(), EPhysical.I_FRT_DETAILED_QXX },
            {SurfaceResultType.QYY.ToString(), EPhysical.I_FRT_DETAILED_QYY },
            {SurfaceResultType.MXX.ToString(), EPhysical.I_FRT_DETAILED_MXX },
            {SurfaceResultType.MYY.ToString(), EPhysical.I_FRT_DETAILED_MYY },
            {SurfaceResultType.MXY.ToString(), EPhysical.I_FRT_DETAILED_MXY },
            {SurfaceResultType.Ux.ToString(), EPhysical.I_FRT_DISPLACEMENT_NODE_UX },
            {SurfaceResultType.Uy.ToString(), EPhysical.I_FRT_DISPLACEMENT_NODE_UY },
            {SurfaceResultType.Uz.ToString(), EPhysical.I_FRT_DISPLACEMENT_NODE_UZ },
            {SurfaceResultType.Rx.ToString(), EPhysical.I_EVT_DISPLACEMENT_NODE_RX },
            {SurfaceResultType.Ry.ToString(), EPhysical.I_EVT_DISPLACEMENT_NODE_RY },
            {SurfaceResultType.Rz.ToString(), EPhysical.I_EVT_DISPLACEMENT_NODE_RZ },
            {SurfaceResultType.MembraneStrainDeformation.ToString(), EPhysical.I_RES_DEFORMATION },
            {SurfaceResultType.ShearStrainDeformation.ToString(), EPhysical.I_RES_DEFORMATION },
            {SurfaceResultType.BendingStrainDeformation.ToString(), EPhysical.I_RES_DEFORMATION },
            {SurfaceResultType.AxxTop.ToString(), EPhysical.I_AREA_AX_TOP},
            {SurfaceResultType.AxxBottom.ToString(), EPhysical.I_AREA_AX_BOTTOM},
            {SurfaceResultType.AyyTop.ToString(), EPhysical.I_AREA_AY_TOP},
            {SurfaceResultType.AyyBottom.ToString(), EPhysical.I_AREA_AY_BOTTOM},
            {SurfaceResultType.SXX.ToString(), EPhysical.I_FRT_DETAILED_SXX },
            {SurfaceResultType.SYY.ToString(), EPhysical.I_FRT_DETAILED_SYY },
            {SurfaceResultType.SXY.ToString(), EPhysical.I_FRT_DETAILED_SXY },
            {SurfaceResultType.TXX.ToString(), EPhysical.I_FRT_DETAILED_TXX },
            {SurfaceResultType.TYY.ToString(), EPhysical.I_FRT_DETAILED_TYY },
            {SurfaceResultType.ReactionKz.ToString(), EPhysical.I_FRT_DETAILED_SOIL_REACTION_KZ},
            {SurfaceResultType.ReactionFX.ToString(), EPhysical.I_EVT_REACTION_FX},
            {SurfaceResultType.ReactionFY.ToString(), EPhysical.I_EVT_REACTION_FY},
            {SurfaceResultType.ReactionFZ.ToString(), EPhysical.I_EVT_REACTION_FZ},
            {SurfaceResultType.ReactionMX.ToString(), EPhysical.I_EVT_REACTION_MX},
            {SurfaceResultType.ReactionMY.ToString(), EPhysical.I_EVT_REACTION_MY},
            {SurfaceResultType.ReactionMZ.ToString(), EPhysical.I_EVT_REACTION_MZ},
            {SurfaceResultType.LoadValueSurface.ToString(), EPhysical.I_LTD_LOAD_SURF_FZ},
            {SurfaceResultType.PointLoadValueSurface.ToString(), EPhysical.I_LTD_POINT_LOAD_SURF_FZ},
            {SurfaceResultType.LinearReaction.ToString(), EPhysical.I_LTD_REACTIONS_LINEAR }
        };
        /// <summary>
        /// 36 keys. Names outside them throw with the indexer, and TryGetValue returns false for
        /// them.
        /// </summary>
        public static Dictionary<string, EPhysical> ResultSurfaceToPhysical { get { return resultSurfaceToPhysical; } }

        /// <summary>
        /// Reverse of ResultBarToPhysical for base ids only. Side variants are not keys, so
        /// GetResultFromIdEnvelope must first reduce them, for example 184 to 182, before lookup
        /// gives LinearResultType.My. I_RES_DEFORMATION is absent because three bar types share it.
        /// Both REDUCTION_FACTORS and REDUCTION_PERCENTAGE map to LinearReductionFactorForLiveLoad,
        /// and going back from that type gives REDUCTION_FACTORS.
        /// </summary>
        private static Dictionary<EPhysical, LinearResultType> physicalToLinearResults = new Dictionary<EPhysical, LinearResultType>
        {
            {EPhysical.I_EVT_FORCE_BAR_FX, LinearResultType.Fx},
            {EPhysical.I_EVT_FORCE_BAR_FY, LinearResultType.Fy},
            {EPhysical.I_EVT_FORCE_BAR_FZ, LinearResultType.Fz},
            {EPhysical.I_EVT_FORCE_BAR_MX, LinearResultType.Mx},
            {EPhysical.I_EVT_FORCE_BAR_MY, LinearResultType.My},
            {EPhysical.I_EVT_FORCE_BAR_MZ, LinearResultType.Mz},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UX, LinearResultType.Ux},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UY, LinearResultType.Uy},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ, LinearResultType.Uz},
            {EPhysical.I_EVT_ROTATION_BAR_RX, LinearResultType.Rx},
            {EPhysical.I_EVT_ROTATION_BAR_RY, LinearResultType.Ry},
            {EPhysical.I_EVT_ROTATION_BAR_RZ, LinearResultType.Rz},
            {EPhysical.I_REINF_BAR_AS_TOP, LinearResultType.AsTop},
            {EPhysical.I_REINF_BAR_AS_BOTTOM, LinearResultType.AsBottom},
            {EPhysical.I_REINF_BAR_AS_LEFT, LinearResultType.AsLeft},
            {EPhysical.I_REINF_BAR_AS_RIGHT, LinearResultType.AsRight},
            {EPhysical.I_REINF_BAR_TRANS_DENSITY, LinearResultType.TransDensity},
            {EPhysical.I_BAR_REACTION_KY, LinearResultType.ReactionKy},
            {EPhysical.I_BAR_REACTION_KZ, LinearResultType.ReactionKz},
            {EPhysical.I_EVT_STRESS_BAR_SMAX, LinearResultType.Smax},
            {EPhysical.I_EVT_STRESS_BAR_SMIN, LinearResultType.Smin},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MY, LinearResultType.SmaxMy},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ, LinearResultType.SmaxMz},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MY, LinearResultType.SminMy},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ, LinearResultType.SminMz},
            {EPhysical.I_EVT_STRESS_BAR_SFX, LinearResultType.S},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y, LinearResultType.SheatY},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z, LinearResultType.ShearZ},
            {EPhysical.I_EVT_REACTION_FX, LinearResultType.ReactionFX},
            {EPhysical.I_EVT_REACTION_FY, LinearResultType.ReactionFY},
            {EPhysical.I_EVT_REACTION_FZ, LinearResultType.ReactionFZ},
            {EPhysical.I_EVT_REACTION_MX, LinearResultType.ReactionMX},
            {EPhysical.I_EVT_REACTION_MY, LinearResultType.ReactionMY},
            {EPhysical.I_EVT_REACTION_MZ, LinearResultType.ReactionMZ},
            
            {EPhysical.I_LTD_REACTIONS_LINEAR, LinearResultType.LinearReaction},
            {EPhysical.I_LTD_LOAD_BAR_FZ, LinearResultType.LoadValueLinear},
            {EPhysical.I_LTD_POINT_LOAD_BAR_FZ, LinearResultType.ConcentratedValueLinear},
            {EPhysical.I_LTD_REDUCTION_FACTORS, LinearResultType.LinearReductionFactorForLiveLoad},
            {EPhysical.I_LTD_REDUCTION_PERCENTAGE, LinearResultType.LinearReductionFactorForLiveLoad}
        };
        /// <summary>
        /// 39 keys. I_EVT_REACTION_FX to MZ are also keys of PhysicalToSurfaceResult, so the
        /// element kind, not the id, decides which reverse table applies.
        /// </summary>
        public static Dictionary<EPhysical, LinearResultType> PhysicalTooLinearResult { get { return physicalToLinearResults; } }

        /// <summary>
        /// Reverse of ResultSurfaceToPhysical for base ids, without I_RES_DEFORMATION, with node
        /// rotations keyed under 150, 153 and 156 as in the forward table. I_LTD_REACTIONS_POINT is
        /// a key here, mapping to ReactionFZ, although no name in ResultSurfaceToPhysical leads to
        /// it. There are 34 keys in all.
        /// </summary>
        private static Dictionary<EPhysical, SurfaceResultType> physicalToSurfaceResults = new Dictionary<EPhysical, SurfaceResultType>
        {
            {EPhysical.I_FRT_DETAILED_NXX, SurfaceResultType.NXX },
            {EPhysical.I_FRT_DETAILED_NYY, SurfaceResultType.NYY },
            {EPhysical.I_FRT_DETAILED_NXY, SurfaceResultType.NXY },
            {EPhysical.I_FRT_DETAILED_QXX, SurfaceResultType.QXX },
            {EPhysical.I_FRT_DETAILED_QYY, SurfaceResultType.QYY },
            {EPhysical.I_FRT_DETAILED_MXX, SurfaceResultType.MXX },
            {EPhysical.I_FRT_DETAILED_MYY, SurfaceResultType.MYY },
            {EPhysical.I_FRT_DETAILED_MXY, SurfaceResultType.MXY },
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UX, SurfaceResultType.Ux },
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UY, SurfaceResultType.Uy },
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ, SurfaceResultType.Uz },
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RX, SurfaceResultType.Rx },
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RY, SurfaceResultType.Ry },
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ, SurfaceResultType.Rz },
            {EPhysical.I_FRT_DETAILED_SXX, SurfaceResultType.SXX },
            {EPhysical.I_FRT_DETAILED_SYY, SurfaceResultType.SYY },
            {EPhysical.I_FRT_DETAILED_SXY, SurfaceResultType.SXY },
            {EPhysical.I_FRT_DETAILED_TXX, SurfaceResultType.TXX },
            {EPhysical.I_FRT_DETAILED_TYY, SurfaceResultType.TYY },
            {EPhysical.I_AREA_AX_TOP, SurfaceResultType.AxxTop},
            {EPhysical.I_AREA_AX_BOTTOM, SurfaceResultType.AxxBottom},
            {EPhysical.I_AREA_AY_TOP, SurfaceResultType.AyyTop},
            {EPhysical.I_AREA_AY_BOTTOM, SurfaceResultType.AyyBottom},
            {EPhysical.I_FRT_DETAILED_SOIL_REACTION_KZ, SurfaceResultType.ReactionKz},
            {EPhysical.I_EVT_REACTION_FX, SurfaceResultType.ReactionFX},
            {EPhysical.I_EVT_REACTION_FY, SurfaceResultType.ReactionFY},
            {EPhysical.I_EVT_REACTION_FZ, SurfaceResultType.ReactionFZ},
            {EPhysical.I_EVT_REACTION_MX, SurfaceResultType.ReactionMX},
            {EPhysical.I_EVT_REACTION_MY, SurfaceResultType.ReactionMY},
            {EPhysical.I_EVT_REACTION_MZ, SurfaceResultType.ReactionMZ},
            {EPhysical.I_LTD_REACTIONS_POINT, SurfaceResultType.ReactionFZ},
            {EPhysical.I_LTD_LOAD_SURF_FZ, SurfaceResultType.LoadValueSurface},
            {EPhysical.I_LTD_POINT_LOAD_SURF_FZ, SurfaceResultType.PointLoadValueSurface},
            {EPhysical.I_LTD_REACTIONS_LINEAR, SurfaceResultType.LinearReaction}
        };
        /// <summary>
        /// Same instance as the field. Ids with no surface type, such as UGX or the OTHER values,
        /// throw with the indexer.
        /// </summary>
        public static Dictionary<EPhysical, SurfaceResultType> PhysicalToSurfaceResult { get { return physicalToSurfaceResults; } }

        /// <summary>
        /// Unit factor tables keyed by (int)EMeasure. Each inner dictionary maps a unit name to how
        /// many of that unit equal one of the table's factor-1 unit. Under key 100, 0.25 "m"
        /// corresponds to 0.25 × 1000 = 250 "mm" and 0.25 × 3.280839895 ≈ 0.82 "ft". Under key 9,
        /// "MPa", "MN/m²" and "N/mm²" have factor 1, so 2.5 of them is 2.5 × 1000 = 2500 "kPa".
        /// Several keys carry identical copies of a table.
        /// </summary>
        private static Dictionary<int, Dictionary<string, double>> units = new Dictionary<int, Dictionary<string, double>>
        {
            //Unit_2Sqr
            {
                3500,
                new Dictionary<string, double>
                {
                    {"m", 1.0 },
                    {"dm", 10.0 },
                    {"cm", 100.0 },
                    {"mm", 1000.0 },
                    {"ft", 3.280839895 },
                    {"in", 39.37007874 }
                }
            },
            //Unit_Dimension
            {
                100,
                new Dictionary<string, double>
                {
                    {"m", 1.0 },
                    {"dm", 10.0 },
                    {"cm", 100.0 },
                    {"mm", 1000.0 },
                    {"ft", 3.280839895 },
                    {"in", 39.37007874 }
                }
            },
            //Unit_Disp
            {
                2000,
                new Dictionary<string, double>
                {
                    {"m", 1.0 },
                    {"dm", 10.0 },
                    {"cm", 100.0 },
                    {"mm", 1000.0 },
                    {"ft", 3.280839895 },
                    {"in", 39.37007874 }
                }
            },
            //m
            {
                3000,
                new Dictionary<string, double>
                {
                    {"m", 1.0 },
                    {"dm", 10.0 },
                    {"cm", 100.0 },
                    {"mm", 1000.0 },
                    {"ft", 3.280839895 },
                    {"in", 39.37007874 }
                }
            },
            //Free / Angle
            {
                101,
                new Dictionary<string, double>
                {
                    {"rad", 1.0 },
                    {"°", 57.295779513 },
                    {"grad", 63.661977237 }
                }
            },
            //Unit_Stress
            {
                9,
                new Dictionary<string, double>
                {
                    {"Pa", 1000000 },
                    {"kPa", 1000 },
                    {"MPa", 1 },
                    {"psi", 145.03773801 },
                    {"bar", 10 },
                    {"N/m²", 1000000 },
                    {"daN/m²", 100000 },
                    {"kN/m²", 1000 },
                    {"MN/m²", 1 },
                    {"kN/cm²", 0.09999999999999999 },
                    {"N/mm²", 1 },
                    {"kN/mm²", 0.001 },
                    {"ksf", 20.885434273 },
                    {"kgf/m²", 101971.6213 },
                    {"Tf/m²", 101.97162130000001 },
                    {"psf", 20885.434273 },
                    {"ksi", 0.14503773801 }
                }
            },
            //Unit_Force
            {
                1007,
                new Dictionary<string, double>
                {
                    {"N", 1           },
                    {"daN", .10       },
                    {"kN", .001       },
                    {"MN", .000001    },
                    {"kip", .00022480894387  },
                    {"kgf", .1019716213      },
                    {"Tf", .00010197162130   },
                    {"lb", .22480894387      }
                }
            },
            //Unit_Moment
            {
                1008,
                new Dictionary<string, double>
                {
                    {"N-m", 1             },
                    {"daN-m", .10         },
                    {"kN-m", .001         },
                    {"MN-m", .000001      },
                    {"kip-ft", .0007375621518015117   },
                    {"kgf-m", .1019716213       },
                    {"Tf-m", .00010197162130    },
                    {"lb-ft", .7375621518015117       }
                }
            },
            //Unit_Force
            {
                7,
                new Dictionary<string, double>
                {
                    {"N", 1           },
                    {"daN", .10       },
                    {"kN", .001       },
                    {"MN", .000001    },
                    {"kip", .00022480894387   },
                    {"kgf", .1019716213       },
                    {"Tf", .00010197162130    },
                    {"lb", .22480894387       }
                }
            },
            //Unit_Moment
            {
                8,
                new Dictionary<string, double>
                {
                    {"N-m", 1             },
                    {"daN-m", .10         },
                    {"kN-m", .001         },
                    {"MN-m", .000001      },
                    {"kip-ft", .0007375621518015117   },
                    {"kgf-m", .1019716213       },
                    {"Tf-m", .00010197162130    },
                    {"lb-ft", .7375621518015117       }
                }
            },
            //Unit_Linedstr
            {
                107,
                new Dictionary<string, double>
                {
                    {"N/m", 1             },
                    {"daN/m", .10         },
                    {"kN/m", .001         },
                    {"MN/m", .000001      },
                    {"kip/ft", .00006852176609185009  },
                    {"kgf/m", .1019716213       },
                    {"Tf/m", .00010197162130    },
                    {"lb/ft", .06852176609185008      },
                    {"kip/in", .000005710147174320841   }
                }
            },
            //Unit_Force_M
            {
                1500,
                new Dictionary<string, double>
                {
                    {"N/m", 1         },
                    {"daN/m", .10     },
                    {"kN/m", .001     },
                    {"MN/m", .000001  },
                    {"kip/ft", .00006852176609185009  },
                    {"kgf/m", .1019716213       },
                    {"Tf/m", .00010197162130    },
                    {"lb/ft", .06852176609185008      },
                    {"kip/in", .000005710147174320841   }
                }
            },
            //Unit_Force_M_Eff
            {
                1501,
                new Dictionary<string, double>
                {
                    {"N", 1           },
                    {"daN", .10       },
                    {"kN", .001       },
                    {"MN", .000001    },
                    {"kip", .00022480894387   },
                    {"kgf", .1019716213       },
                    {"Tf", .00010197162130    },
                    {"lb", .22480894387       }
                }
            },
            //Unit_Force_D
            {
                1502,
                new Dictionary<string, double>
                {
                    {"N/m", 1         },
                    {"daN/m", .10     },
                    {"kN/m", .001     },
                    {"MN/m", .000001  },
                    {"kip/ft", .00006852176609185009  },
                    {"kgf/m", .1019716213       },
                    {"Tf/m", .00010197162130    },
                    {"lb/ft", .06852176609185008      },
                    {"kip/in", .000005710147174320841   }
                }
            },
            //Unit_Force_D_Eff
            {
                1503,
                new Dictionary<string, double>
                {
                    {"N", 1           },
                    {"daN", .10       },
                    {"kN", .001       },
                    {"MN", .000001    },
                    {"kip", .00022480894387   },
                    {"kgf", .1019716213       },
                    {"Tf", .00010197162130    },
                    {"lb", .22480894387       }
                }
            },
            //Decimal split
            {
                1504,
                new Dictionary<string, double>
                {
                    {"-", 1 }
                }
            },
            //Percentage
            {
                1505,
                new Dictionary<string, double>
                {
                    { "%", 1 }
                }
            },
            //Unit_Force_Eff
            {
                1507,
                new Dictionary<string, double>
                {
                    {"N", 1           },
                    {"daN", .10       },
                    {"kN", .001       },
                    {"MN", .000001    },
                    {"kip", .00022480894387   },
                    {"kgf", .1019716213       },
                    {"Tf", .00010197162130    },
                    {"lb", .22480894387       }
                }
            },
            //Unit_Force_G
            {
                1506,
                new Dictionary<string, double>
                {
                    {"N/m", 1         },
                    {"daN/m", .10     },
                    {"kN/m", .001     },
                    {"MN/m", .000001  },
                    {"kip/ft", .00006852176609185009  },
                    {"kgf/m", .1019716213       },
                    {"Tf/m", .00010197162130    },
                    {"lb/ft", .06852176609185008      },
                    {"kip/in", .000005710147174320841   }
                }
            },
            //Unit_Disp_R_D
            {
                108,
                new Dictionary<string, double>
                {
                    {"N-m/m", 1           },
                    {"daN-m/m", .10       },
                    {"kN-m/m", .001       },
                    {"MN-m/m", .000001    },
                    {"kip-ft/ft", .00022480894387     },
                    {"kgf-m/m", .1019716213     },
                    {"Tf-m/m", .00010197162130  },
                    {"lb-ft/ft", .22480894387       }
                }
            },
            //Unit_Stress_Dir_R_D
            {
                109,
                new Dictionary<string, double>
                {
                    {"Pa", 1000000 },
                    {"kPa", 1000 },
                    {"MPa", 1 },
                    {"psi", 145.03773801 },
                    {"bar", 10 },
                    {"N/m²", 1000000 },
                    {"daN/m²", 100000 },
                    {"kN/m²", 1000 },
                    {"MN/m²", 1 },
                    {"kN/cm²", 0.09999999999999999 },
                    {"N/mm²", 1 },
                    {"kN/mm²", 0.001 },
                    {"ksf", 20.885434273 },
                    {"kgf/m²", 101971.6213 },
                    {"Tf/m²", 101.97162130000001 },
                    {"psf", 20885.434273 },
                    {"ksi", 0.14503773801 }
                }
            },
            //Unit_Surface
            {
                1009,
                new Dictionary<string, double>
                {
                    {"SF", 10.7639104167 },
                    {"in²", 1550.0031000062 },
                    {"cm²", 10000 },
                    {"mm²", 1000000 }
                }
            },
            //Unit_Linedarea
            {
                1010,
                new Dictionary<string, double>
                {
                    {"ft²/ft", 3.280839895013123 },
                    {"in²/ft", 472.44094488188983 },
                    {"mm²/m", 1000000 },
                    {"cm²/m", 10000 },
                    {"m²/m", 1 }
                }
            },
            //Unit_Linedeffective
            {
                1011,
                new Dictionary<string, double>
                {
                    {"ft²/ft", 3.280839895013123 },
                    {"in²/ft", 472.44094488188983 },
                    {"mm²/m", 1000000 },
                    {"cm²/m", 10000 },
                    {"m²/m", 1 }
                }
            },
            //Unit_Length
            {
                4000,
                new Dictionary<string, double>
                {
                    {"m", 1.0 },
                    {"dm", 10.0 },
                    {"cm", 100.0 },
                    {"mm", 1000.0 },
                    {"ft", 3.280839895 },
                    {"in", 39.37007874 }
                }
            },
            //Unit_Linedstr
            {
                5000,
                new Dictionary<string, double>
                {
                    {"N/m", 1             },
                    {"daN/m", .10         },
                    {"kN/m", .001         },
                    {"MN/m", .000001      },
                    {"kip/ft", .00006852176609185009  },
                    {"kgf/m", .1019716213       },
                    {"Tf/m", .00010197162130    },
                    {"lb/ft", .06852176609185008      },
                    {"kip/in", .000005710147174320841   }
                }
            }

        };
        /// <summary>
        /// The keys are plain ints, so lookups pass a cast.
        /// Units[(int)PhysicalMeasure[EPhysical.I_EVT_FORCE_BAR_MY_TOP]] goes 184 → I_UT_MOMENT → 8
        /// and reaches the moment table, where "kN-m" is .001: 1500 N-m × .001 = 1.5 kN-m. Measures
        /// 6000 and 7000, reached from I_RES_OTHER_NODE and I_RES_OTHER_SCALAR, have no key here.
        /// Unit names are case-sensitive, so "KN" does not find "kN".
        /// </summary>
        public static Dictionary<int, Dictionary<string, double>> Units
        {
            get
            {
                // Returns the shared dictionary, whose inner dictionaries are shared too, so
                // changing a factor changes it for every later conversion by any caller.
                return units;
            }
        }

        /// <summary>
        /// Display label for each id. Bar ids, side variants included, get distinct labels. Every
        /// reaction id is labelled "Force" or "Moment", every node displacement id "Displacement"
        /// or "Rotation", and I_LTD_REACTIONS_POINT is also "Force", so a label does not identify
        /// an id. Some labels come from LinearResultType or SurfaceResultType ToString() and follow
        /// those member names, while the rest are literals. Ids with no label include I_NULL, the
        /// OTHER ids, I_RES_DENSITY_ENERGY_DISSIP and I_FRT_DETAILED_SOIL_REACTION_KZ.
        /// </summary>
        private static Dictionary<EPhysical, string> physicalName = new Dictionary<EPhysical, string>
        {
             {EPhysical.I_EVT_REACTION_FX,"Force"},
             {EPhysical.I_EVT_REACTION_FX_BOTTOM,"Force"},
             {EPhysical.I_EVT_REACTION_FX_TOP,"Force"},
             {EPhysical.I_EVT_REACTION_FY,"Force"},
             {EPhysical.I_EVT_REACTION_FY_BOTTOM,"Force"},
             {EPhysical.I_EVT_REACTION_FY_TOP,"Force"},
             {EPhysical.I_EVT_REACTION_FZ,"Force"},
             {EPhysical.I_EVT_REACTION_FZ_BOTTOM,"Force"},
             {EPhysical.I_EVT_REACTION_FZ_TOP,"Force"},
             {EPhysical.I_EVT_REACTION_MX,"Moment"},
             {EPhysical.I_EVT_REACTION_MX_BOTTOM,"Moment"},
             {EPhysical.I_EVT_REACTION_MX_TOP,"Moment"},
             {EPhysical.I_EVT_REACTION_MY,"Moment"},
             {EPhysical.I_EVT_REACTION_MY_BOTTOM,"Moment"},
             {EPhysical.I_EVT_REACTION_MY_TOP,"Moment"},
             {EPhysical.I_EVT_REACTION_MZ,"Moment"},
             {EPhysical.I_EVT_REACTION_MZ_BOTTOM,"Moment"},
             {EPhysical.I_EVT_REACTION_MZ_TOP,"Moment"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UX,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UY,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UZ,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP,"Displacement"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RX,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RY,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM,"Rotation"},
             {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP,"Rotation"},
             {EPhysical.I_EVT_FORCE_BAR_FX,"Fx"},
             {EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM,"Fx_Bottom"},
             {EPhysical.I_EVT_FORCE_BAR_FX_TOP,"Fx_Top"},
             {EPhysical.I_EVT_FORCE_BAR_FY,"Fy"},
             {EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM,"Fy_Bottom"},
             {EPhysical.I_EVT_FORCE_BAR_FY_TOP,"Fy_Top"},
             {EPhysical.I_EVT_FORCE_BAR_FZ,"Fz"},
             {EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM,"Fz_Bottom"},
             {EPhysical.I_EVT_FORCE_BAR_FZ_TOP,"Fz_Top"},
             {EPhysical.I_EVT_FORCE_BAR_MX,"Mx"},
             {EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM,"Mx_Bottom"},
             {EPhysical.I_EVT_FORCE_BAR_MX_TOP,"Mx_Top"},
             {EPhysical.I_EVT_FORCE_BAR_MY,"My"},
             {EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM,"My_Bottom"},
             {EPhysical.I_EVT_FORCE_BAR_MY_TOP,"My_Top"},
             {EPhysical.I_EVT_FORCE_BAR_MZ,"Mz"},
             {EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM,"Mz_Bottom"},
             {EPhysical.I_EVT_FORCE_BAR_MZ_TOP,"Mz_Top"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UX,"Ux"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM,"Ux_Bottom"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP,"Ux_Top"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UY,"Uy"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM,"Uy_Bottom"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP,"Uy_Top"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ,"Uz"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM,"Uz_Bottom"},
             {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP,"Uz_Top"},
             {EPhysical.I_EVT_ROTATION_BAR_RX,"Rx"},
             {EPhysical.I_EVT_ROTATION_BAR_RX_BOTTOM,"Rx_Bottom"},
             {EPhysical.I_EVT_ROTATION_BAR_RX_TOP,"Rx_Top"},
             {EPhysical.I_EVT_ROTATION_BAR_RY,"Ry"},
             {EPhysical.I_EVT_ROTATION_BAR_RY_BOTTOM,"Ry_Bottom"},
             {EPhysical.I_EVT_ROTATION_BAR_RY_TOP,"Ry_Top"},
             {EPhysical.I_EVT_ROTATION_BAR_RZ,"Rz"},
             {EPhysical.I_EVT_ROTATION_BAR_RZ_BOTTOM,"Rz_Bottom"},
             {EPhysical.I_EVT_ROTATION_BAR_RZ_TOP,"Rz_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SMAX,LinearResultType.Smax.ToString() },
             {EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM,"Smax_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_TOP,"Smax_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SMIN,LinearResultType.Smin.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM,"Smin_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_TOP,"Smin_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_MY,LinearResultType.SmaxMy.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM,"SmaxMy_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP,"SmaxMy_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_MY,LinearResultType.SminMy.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM,"SminMy_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP,"SminMy_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ,LinearResultType.SmaxMz.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM,"SmaxMz_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP,"SmaxMz_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ,LinearResultType.SminMz.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM,"SminMz_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP,"SminMz_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SFX,LinearResultType.S.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM,"SFx_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SFX_TOP,"SFx_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y,LinearResultType.SheatY.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM,"ShearY_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP,"ShearY_Top"},
             {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z,LinearResultType.ShearZ.ToString()},
             {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM,"ShearZ_Bottom"},
             {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP,"ShearZ_Top"},
             {EPhysical.I_BAR_REACTION_KY,LinearResultType.ReactionKy.ToString()},
             {EPhysical.I_BAR_REACTION_KZ,LinearResultType.ReactionKz.ToString()},
             {EPhysical.I_FRT_DETAILED_NXX,"Fxx"},
             {EPhysical.I_FRT_DETAILED_NXX_BOTTOM,"Fxx_Bottom"},
             {EPhysical.I_FRT_DETAILED_NXX_TOP,"Fxx_Top"},
             {EPhysical.I_FRT_DETAILED_NYY,"Fyy"},
             {EPhysical.I_FRT_DETAILED_NYY_BOTTOM,"Fyy_Bottom"},
             {EPhysical.I_FRT_DETAILED_NYY_TOP,"Fyy_Top"},
             {EPhysical.I_FRT_DETAILED_NXY,"Fxy"},
             {EPhysical.I_FRT_DETAILED_NXY_BOTTOM,"Fxy_Bottom"},
             {EPhysical.I_FRT_DETAILED_NXY_TOP,"Fxy_Top"},
             {EPhysical.I_FRT_DETAILED_QXX,"Qxx"},
             {EPhysical.I_FRT_DETAILED_QXX_BOTTOM,"Qxx_Bottom"},
             {EPhysical.I_FRT_DETAILED_QXX_TOP,"Qxx_Top"},
             {EPhysical.I_FRT_DETAILED_QYY,"Qyy"},
             {EPhysical.I_FRT_DETAILED_QYY_BOTTOM,"Qyy_Bottom"},
             {EPhysical.I_FRT_DETAILED_QYY_TOP,"Qyy_Top"},
             {EPhysical.I_FRT_DETAILED_MXX,"Mxx"},
             {EPhysical.I_FRT_DETAILED_MXX_BOTTOM,"Mxx_Bottom"},
             {EPhysical.I_FRT_DETAILED_MXX_TOP,"Mxx_Top"},
             {EPhysical.I_FRT_DETAILED_MYY,"Myy"},
             {EPhysical.I_FRT_DETAILED_MYY_BOTTOM,"Myy_Bottom"},
             {EPhysical.I_FRT_DETAILED_MYY_TOP,"Myy_Top"},
             {EPhysical.I_FRT_DETAILED_MXY,"Mxy"},
             {EPhysical.I_FRT_DETAILED_MXY_BOTTOM,"Mxy_Bottom"},
             {EPhysical.I_FRT_DETAILED_MXY_TOP,"Mxy_Top"},
             {EPhysical.I_FRT_DETAILED_SXX,SurfaceResultType.SXX.ToString()},
             {EPhysical.I_FRT_DETAILED_SXX_BOTTOM,"Sxx_Bottom"},
             {EPhysical.I_FRT_DETAILED_SXX_TOP,"Sxx_Top"},
             {EPhysical.I_FRT_DETAILED_SYY,SurfaceResultType.SYY.ToString() },
             {EPhysical.I_FRT_DETAILED_SYY_BOTTOM,"Syy_Bottom"},
             {EPhysical.I_FRT_DETAILED_SYY_TOP,"Syy_Top"},
             {EPhysical.I_FRT_DETAILED_SXY,SurfaceResultType.SXY.ToString() },
             {EPhysical.I_FRT_DETAILED_SXY_BOTTOM,"Sxy_Bottom"},
             {EPhysical.I_FRT_DETAILED_SXY_TOP,"Sxy_Top"},
             {EPhysical.I_FRT_DETAILED_TXX,SurfaceResultType.TXX.ToString() },
             {EPhysical.I_FRT_DETAILED_TXX_BOTTOM,"Txx_Bottom"},
             {EPhysical.I_FRT_DETAILED_TXX_TOP,"Txx_Top"},
             {EPhysical.I_FRT_DETAILED_TYY,SurfaceResultType.TYY.ToString() },
             {EPhysical.I_FRT_DETAILED_TYY_BOTTOM,"Tyy_Bottom"},
             {EPhysical.I_FRT_DETAILED_TYY_TOP,"Tyy_Top"},
             {EPhysical.I_FRT_PRINCIPAL_UGX,"UX"},
             {EPhysical.I_FRT_PRINCIPAL_UGY,"UY"},
             {EPhysical.I_FRT_PRINCIPAL_UGZ,"UZ"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UX,"NodeUx"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM,"NodeUx_Bottom"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP,"NodeUx_Top"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UY,"NodeUy"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM,"NodeUy_Bottom"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP,"NodeUy_Top"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ,"NodeUz"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM,"NodeUz_Bottom"},
             {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP,"NodeUz_Top"},
             {EPhysical.I_REINF_BAR_AS_TOP,"AsTop"},
             {EPhysical.I_REINF_BAR_AS_BOTTOM,"AsBottom"},
             {EPhysical.I_REINF_BAR_AS_LEFT,"AsLeft"},
             {EPhysical.I_REINF_BAR_AS_RIGHT,"AsRight"},
             {EPhysical.I_REINF_BAR_TRANS_DENSITY,"TransDensity"},
             {EPhysical.I_AREA_AX_BOTTOM,"AxxBottom"},
             {EPhysical.I_AREA_AX_TOP,"AxxTop"},
             {EPhysical.I_AREA_AY_BOTTOM,"AyyBottom"},
             {EPhysical.I_AREA_AY_TOP,"AyyTop"},
             {EPhysical.I_LTD_REACTIONS_LINEAR,LinearResultType.LinearReaction.ToString()},
             {EPhysical.I_LTD_REACTIONS_POINT,"Force"},
             {EPhysical.I_LTD_LOAD_BAR_FZ,LinearResultType.LoadValueLinear.ToString()},
             {EPhysical.I_LTD_POINT_LOAD_BAR_FZ,LinearResultType.ConcentratedValueLinear.ToString()},
             {EPhysical.I_LTD_REDUCTION_FACTORS,LinearResultType.LinearReductionFactorForLiveLoad.ToString()},
             {EPhysical.I_LTD_REDUCTION_PERCENTAGE,"ReductionPercentage"},
             {EPhysical.I_LTD_LOAD_SURF_FZ,SurfaceResultType.LoadValueSurface.ToString()+"surf"},
             {EPhysical.I_LTD_POINT_LOAD_SURF_FZ, SurfaceResultType.PointLoadValueSurface.ToString()+"surf"},
             {EPhysical.I_RES_DEFORMATION,"Deformation"}
        };
        /// <summary>
        /// For base bar ids the label equals the key ResultBarToPhysical uses ("Fx", "Smax",
        /// "AsTop"), so a label-to-id lookup works there. For surface N, M and Q ids it does not:
        /// the label is "Fxx" where ResultSurfaceToPhysical expects "NXX", and "Mxx" where it
        /// expects "MXX".
        /// </summary>
        public static Dictionary<EPhysical, string> PhysicaName { get { return physicalName; } }

        /// <summary>
        /// Measure kind for each id. Side variants share their base's measure, so bottom and top
        /// values use the same unit table as the base. By family: bar forces and moments take 7 and
        /// 8, reactions 1007 and 1008, and node displacements 100. Bar displacements take 2000,
        /// surface node displacements and the UG ids 3000, and all rotations 101. Shell N and Q
        /// take 107, M 108, and S and T 109.
        /// </summary>
        private static Dictionary<EPhysical, EMeasure> physicalMeasure = new Dictionary<EPhysical, EMeasure>
        {
            {EPhysical.I_RES_OTHER_BAR, EMeasure.I_UT_OTHER_BAR},
            {EPhysical.I_RES_OTHER_SURF, EMeasure.I_UT_OTHER_SURFACE},
            {EPhysical.I_RES_OTHER_NODE, EMeasure.I_UT_OTHER_VECTOR},
            {EPhysical.I_RES_OTHER_SCALAR, EMeasure.I_UT_OTHER_SCALAR},
            {EPhysical.I_RES_DEFORMATION, EMeasure.I_UT_DEFORMATION},
            {EPhysical.I_EVT_REACTION_FX, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FX_BOTTOM, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FX_TOP, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FY, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FY_BOTTOM, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FY_TOP, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FZ, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FZ_BOTTOM, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_FZ_TOP, EMeasure.I_UT_REACTION_FORCE},
            {EPhysical.I_EVT_REACTION_MX, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MX_BOTTOM, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MX_TOP, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MY, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MY_BOTTOM, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MY_TOP, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MZ, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MZ_BOTTOM, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_REACTION_MZ_TOP, EMeasure.I_UT_REACTION_MOMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UX, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UY, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UZ, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP, EMeasure.I_UT_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RX, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RY, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_FORCE_BAR_FX, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FX_TOP, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FY, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FY_TOP, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FZ, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_FZ_TOP, EMeasure.I_UT_FORCE},
            {EPhysical.I_EVT_FORCE_BAR_MX, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MX_TOP, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MY, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MY_TOP, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MZ, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_FORCE_BAR_MZ_TOP, EMeasure.I_UT_MOMENT},
            {EPhysical.I_EVT_STRESS_BAR_SMAX, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MY, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MY, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SFX, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SFX_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP, EMeasure.I_UT_STRESS},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UX, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UY, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP, EMeasure.I_UT_BAR_DISPLACEMENT},
            {EPhysical.I_EVT_ROTATION_BAR_RX, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RX_BOTTOM, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RX_TOP, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RY, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RY_BOTTOM, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RY_TOP, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RZ, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RZ_BOTTOM, EMeasure.I_UT_ROTATION},
            {EPhysical.I_EVT_ROTATION_BAR_RZ_TOP, EMeasure.I_UT_ROTATION},
            {EPhysical.I_FRT_DETAILED_NXX, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NXX_BOTTOM, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NXX_TOP, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NYY, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NYY_BOTTOM, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NYY_TOP, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NXY, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NXY_BOTTOM, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_NXY_TOP, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_QXX, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_QXX_BOTTOM, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_QXX_TOP, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_QYY, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_QYY_BOTTOM, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_QYY_TOP, EMeasure.I_UT_LINEAR_FORCE},
            {EPhysical.I_FRT_DETAILED_MXX, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MXX_BOTTOM, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MXX_TOP, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MYY, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MYY_BOTTOM, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MYY_TOP, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MXY, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MXY_BOTTOM, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_MXY_TOP, EMeasure.I_UT_LINEAR_MOMENT},
            {EPhysical.I_FRT_DETAILED_SXX, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SXX_BOTTOM, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SXX_TOP, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SYY, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SYY_BOTTOM, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SYY_TOP, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SXY, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SXY_BOTTOM, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_SXY_TOP, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_TXX, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_TXX_BOTTOM, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_TXX_TOP, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_TYY, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_TYY_BOTTOM, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_DETAILED_TYY_TOP, EMeasure.I_UT_LINEAR_STRESS},
            {EPhysical.I_FRT_PRINCIPAL_UGX, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_PRINCIPAL_UGY, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_PRINCIPAL_UGZ, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UX, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UY, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP, EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT},
            {EPhysical.I_REINF_BAR_AS_TOP, EMeasure.I_UT_REINF_AREA_BAR},
            {EPhysical.I_REINF_BAR_AS_BOTTOM, EMeasure.I_UT_REINF_AREA_BAR},
            {EPhysical.I_REINF_BAR_AS_LEFT, EMeasure.I_UT_REINF_AREA_BAR},
            {EPhysical.I_REINF_BAR_AS_RIGHT, EMeasure.I_UT_REINF_AREA_BAR},
            {EPhysical.I_REINF_BAR_TRANS_DENSITY, EMeasure.I_UT_REINF_TRANS_DENSITY},
            {EPhysical.I_AREA_AX_BOTTOM, EMeasure.I_UT_REINF_AREA_SURFACE},
            {EPhysical.I_AREA_AX_TOP, EMeasure.I_UT_REINF_AREA_SURFACE},
            {EPhysical.I_AREA_AY_BOTTOM, EMeasure.I_UT_REINF_AREA_SURFACE},
            {EPhysical.I_AREA_AY_TOP, EMeasure.I_UT_REINF_AREA_SURFACE},
            {EPhysical.I_LTD_REACTIONS_LINEAR, EMeasure.I_UT_LTD_LINEAR_REACTIONS},
            {EPhysical.I_LTD_REACTIONS_POINT, EMeasure.I_UT_LTD_CONCENTRATED_REACTIONS},
            {EPhysical.I_LTD_LOAD_BAR_FZ, EMeasure.I_UT_LTD_LINEAR_BAR},
            {EPhysical.I_LTD_POINT_LOAD_BAR_FZ, EMeasure.I_UT_LTD_CONCENTRATED_BAR},
            {EPhysical.I_LTD_REDUCTION_FACTORS, EMeasure.I_UT_LTD_REDUCTION_FACTOR},
            {EPhysical.I_LTD_REDUCTION_PERCENTAGE, EMeasure.I_UT_LTD_REDUCTION_PERCENTAGE},
            {EPhysical.I_LTD_LOAD_SURF_FZ, EMeasure.I_UT_LTD_LINEAR_SURFACE},
            {EPhysical.I_LTD_POINT_LOAD_SURF_FZ, EMeasure.I_UT_LTD_CONCENTRATED_SURFACE}
        };

        /// <summary>
        /// The indexer throws for ids with no measure, for example I_BAR_REACTION_KY (199),
        /// I_FRT_DETAILED_SOIL_REACTION_KZ (1510) or I_RES_DENSITY_ENERGY_DISSIP (3600).
        /// TryGetValue returns false for those.
        /// </summary>
        public static Dictionary<EPhysical, EMeasure> PhysicalMeasure { get { return physicalMeasure; } }

        /// <summary>
        /// Reduces a _BOTTOM or _TOP id to its base component: 183 and 184 both give
        /// I_EVT_FORCE_BAR_MY (182). Every other input returns I_NULL, including a base id such as
        /// 182 itself, so the result cannot tell an unknown id from one that was already reduced.
        /// Combined with GetEnvelopeTypeFromPhysical, one id yields both the component and the
        /// side.
        /// </summary>
        public static EPhysical GetResultFromIdEnvelope(int id)
        {
            // Casting an int to an enum succeeds even when no member has that value, so
            // out-of-range ids reach the switch and fall to default rather than throwing.
            EPhysical physical = (EPhysical)id;

            // Each case is an explicit pair rather than id − 1 or id − 2 arithmetic. Ids in blocks
            // without the base/bottom/top pattern, such as areas or reinforcement, therefore never
            // receive a base id and stay at I_NULL.
            switch (physical)
            {
                case EPhysical.I_EVT_REACTION_FX_BOTTOM:
                case EPhysical.I_EVT_REACTION_FX_TOP:
                    physical = EPhysical.I_EVT_REACTION_FX;
                    break;
                case EPhysical.I_EVT_REACTION_FY_BOTTOM:
                case EPhysical.I_EVT_REACTION_FY_TOP:
                    physical = EPhysical.I_EVT_REACTION_FY;
                    break;
                case EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                case EPhysical.I_EVT_REACTION_FZ_TOP:
                    physical = EPhysical.I_EVT_REACTION_FZ;
                    break;
                case EPhysical.I_EVT_REACTION_MX_BOTTOM:
                case EPhysical.I_EVT_REACTION_MX_TOP:
                    physical = EPhysical.I_EVT_REACTION_MX;
                    break;
                case EPhysical.I_EVT_REACTION_MY_BOTTOM:
                case EPhysical.I_EVT_REACTION_MY_TOP:
                    physical = EPhysical.I_EVT_REACTION_MY;
                    break;
                case EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                case EPhysical.I_EVT_REACTION_MZ_TOP:
                    physical = EPhysical.I_EVT_REACTION_MZ;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_NODE_UX;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_NODE_UY;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_NODE_UZ;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_NODE_RX;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_NODE_RY;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_NODE_RZ;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_BAR_UX;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_BAR_UY;
                    break;
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP:
                    physical = EPhysical.I_EVT_DISPLACEMENT_BAR_UZ;
                    break;
                case EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_FX_TOP:
                    physical = EPhysical.I_EVT_FORCE_BAR_FX;
                    break;
                case EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_FY_TOP:
                    physical = EPhysical.I_EVT_FORCE_BAR_FY;
                    break;
                case EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_FZ_TOP:
                    physical = EPhysical.I_EVT_FORCE_BAR_FZ;
                    break;
                case EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_MX_TOP:
                    physical = EPhysical.I_EVT_FORCE_BAR_MX;
                    break;
                case EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_MY_TOP:
                    physical = EPhysical.I_EVT_FORCE_BAR_MY;
                    break;
                case EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_MZ_TOP:
                    physical = EPhysical.I_EVT_FORCE_BAR_MZ;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SMAX;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SMIN;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SMAX_MY;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SMIN_MY;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SMAX_MZ;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SMIN_MZ;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SFX_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SFX;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SHEAR_Y;
                    break;
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP:
                    physical = EPhysical.I_EVT_STRESS_BAR_SHEAR_Z;
                    break;
                case EPhysical.I_FRT_DETAILED_NXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_NXX_TOP:
                    physical = EPhysical.I_FRT_DETAILED_NXX;
                    break;
                case EPhysical.I_FRT_DETAILED_NYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_NYY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_NYY;
                    break;
                case EPhysical.I_FRT_DETAILED_NXY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_NXY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_NXY;
                    break;
                // Surface pairs follow the same rule: 502 (MXX_BOTTOM) and 503 (MXX_TOP) give
                // I_FRT_DETAILED_MXX, which is 501.
                case EPhysical.I_FRT_DETAILED_MXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_MXX_TOP:
                    physical = EPhysical.I_FRT_DETAILED_MXX;
                    break;
                case EPhysical.I_FRT_DETAILED_MYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_MYY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_MYY;
                    break;
                case EPhysical.I_FRT_DETAILED_MXY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_MXY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_MXY;
                    break;
                case EPhysical.I_FRT_DETAILED_QXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_QXX_TOP:
                    physical = EPhysical.I_FRT_DETAILED_QXX;
                    break;
                case EPhysical.I_FRT_DETAILED_QYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_QYY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_QYY;
                    break;
                // 1505 and 1506 give I_FRT_DISPLACEMENT_NODE_UY (1504), a base id that
                // PhysicalToSurfaceResult then maps to SurfaceResultType.Uy.
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP:
                    physical = EPhysical.I_FRT_DISPLACEMENT_NODE_UX;
                    break;
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP:
                    physical = EPhysical.I_FRT_DISPLACEMENT_NODE_UY;
                    break;
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP:
                    physical = EPhysical.I_FRT_DISPLACEMENT_NODE_UZ;
                    break;
                case EPhysical.I_FRT_DETAILED_SXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_SXX_TOP:
                    physical = EPhysical.I_FRT_DETAILED_SXX;
                    break;
                case EPhysical.I_FRT_DETAILED_SYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_SYY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_SYY;
                    break;
                case EPhysical.I_FRT_DETAILED_SXY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_SXY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_SXY;
                    break;
                case EPhysical.I_FRT_DETAILED_TXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_TXX_TOP:
                    physical = EPhysical.I_FRT_DETAILED_TXX;
                    break;
                case EPhysical.I_FRT_DETAILED_TYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_TYY_TOP:
                    physical = EPhysical.I_FRT_DETAILED_TYY;
                    break;
                // Reached for base ids, I_NULL itself, ids without side variants (areas,
                // reinforcement, live loads, deformation) and any int with no member. Callers
                // receive I_NULL in every one of these cases.
                default:
                    physical = EPhysical.I_NULL;
                    break;
            }
            return physical;
        }

        /// <summary>
        /// Gives the side an id stands for: 502 (I_FRT_DETAILED_MXX_BOTTOM) gives I_ENV_BOTTOM and
        /// 503 gives I_ENV_TOP. Its cases are the same 46 bottom and 46 top ids that
        /// GetResultFromIdEnvelope reduces. Whenever that method returns a base component, this one
        /// returns BOTTOM or TOP, and it returns UNKNOWN in every case where that method returns
        /// I_NULL.
        /// </summary>
        public static EEnvelopeType GetEnvelopeTypeFromPhysical(EPhysical physical)
        {
            // UNKNOWN is the starting value and remains when no case matches, so base ids, I_NULL
            // and unrelated ids all return it without a default label.
            EEnvelopeType envelopetype = EEnvelopeType.I_ENV_UNKNOWN;
            switch (physical)
            {
                // Bottom variants, each being its base id + 1, as with 110 for I_EVT_REACTION_FX
                // at 109.
                case EPhysical.I_EVT_REACTION_FX_BOTTOM:
                case EPhysical.I_EVT_REACTION_FY_BOTTOM:
                case EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                case EPhysical.I_EVT_REACTION_MX_BOTTOM:
                case EPhysical.I_EVT_REACTION_MY_BOTTOM:
                case EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM:
                case EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM:
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM:
                case EPhysical.I_FRT_DETAILED_NXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_NYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_NXY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_MXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_MYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_MXY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_QXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_QYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_SXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_SYY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_SXY_BOTTOM:
                case EPhysical.I_FRT_DETAILED_TXX_BOTTOM:
                case EPhysical.I_FRT_DETAILED_TYY_BOTTOM:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM:
                    envelopetype = EEnvelopeType.I_ENV_BOTTOM;
                    break;
                // Top variants, each being its base id + 2, as with 111 for I_EVT_REACTION_FX at
                // 109.
                case EPhysical.I_EVT_REACTION_FX_TOP:
                case EPhysical.I_EVT_REACTION_FY_TOP:
                case EPhysical.I_EVT_REACTION_FZ_TOP:
                case EPhysical.I_EVT_REACTION_MX_TOP:
                case EPhysical.I_EVT_REACTION_MY_TOP:
                case EPhysical.I_EVT_REACTION_MZ_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP:
                case EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP:
                case EPhysical.I_EVT_FORCE_BAR_FX_TOP:
                case EPhysical.I_EVT_FORCE_BAR_FY_TOP:
                case EPhysical.I_EVT_FORCE_BAR_FZ_TOP:
                case EPhysical.I_EVT_FORCE_BAR_MX_TOP:
                case EPhysical.I_EVT_FORCE_BAR_MY_TOP:
                case EPhysical.I_EVT_FORCE_BAR_MZ_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SFX_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP:
                case EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP:
                case EPhysical.I_FRT_DETAILED_NXX_TOP:
                case EPhysical.I_FRT_DETAILED_NYY_TOP:
                case EPhysical.I_FRT_DETAILED_NXY_TOP:
                case EPhysical.I_FRT_DETAILED_MXX_TOP:
                case EPhysical.I_FRT_DETAILED_MYY_TOP:
                case EPhysical.I_FRT_DETAILED_MXY_TOP:
                case EPhysical.I_FRT_DETAILED_QXX_TOP:
                case EPhysical.I_FRT_DETAILED_QYY_TOP:
                case EPhysical.I_FRT_DETAILED_SXX_TOP:
                case EPhysical.I_FRT_DETAILED_SYY_TOP:
                case EPhysical.I_FRT_DETAILED_SXY_TOP:
                case EPhysical.I_FRT_DETAILED_TXX_TOP:
                case EPhysical.I_FRT_DETAILED_TYY_TOP:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP:
                case EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP:
                    envelopetype = EEnvelopeType.I_ENV_TOP;
                    break;
            }
            return envelopetype;
        }
    }
}
