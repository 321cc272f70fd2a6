/*
 * Turns numeric SDX physical-quantity ids into Revit Results Builder result types, and copies bar
 * displacement results from a Results Builder package into an SdxPhysical collection. Each of the
 * five converters casts an int to SdxData.EPhysical and switches on it. For ids it does not list,
 * a converter returns the zero value of its enum. The envelope variants fold each BOTTOM/TOP pair
 * into one type. DownloadDeformationBars reads the Ux, Uy and Uz line graphs for one result case,
 * places each graph point on the element's analytical curve, and appends one SdxPhysicalValue per
 * point to the caller's collection.
 */
using System.Collections.Generic;
using Res = Autodesk.Revit.DB.ResultsBuilder;
using System.Windows.Forms;
using ResultsExplorer.Sdx;
using ResultsExplorer.Avf;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure; 

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : AvfClient, IWin32Window
    {

        #region Conversions of SDX results to Results Builder types
        /// <summary>
        /// Maps an envelope bar quantity id to a LinearResultType. The BOTTOM and TOP ids of each
        /// quantity fold into the same plate-style local type, so the result alone does not say
        /// which bound was asked for. For example, I_EVT_FORCE_BAR_MX_TOP and
        /// I_EVT_FORCE_BAR_MX_BOTTOM both give PlateInternalForceLocMx. Ids not listed here,
        /// including the non-envelope bar ids, return the zero value of LinearResultType.
        /// </summary>
        private LinearResultType ConvertBarTypeResultsEnvelopeSdxToResBuilder(int id)
        {
            LinearResultType t = 0;
            // The cast accepts any int, including values with no named EPhysical member; such
            // values reach the default branch.
            switch ((SdxData.EPhysical)id)
            {
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FX_TOP: //Forze Nx
                    {
                        t = LinearResultType.PlateInternalForceLocNx;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FY_TOP: //Forze Ny
                    {
                        t = LinearResultType.PlateInternalForceLocNy;
                        break;
                    }
                // The FZ pair maps to PlateInternalForceLocNxy, and the MZ pair further down
                // likewise maps to PlateInternalForceLocMxy.
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_TOP: //Forze Nxy
                    {
                        t = LinearResultType.PlateInternalForceLocNxy;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM: //Momenti Mx
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MX_TOP:
                    {
                        t = LinearResultType.PlateInternalForceLocMx;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM: //Momenti My
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MY_TOP:
                    {
                        t = LinearResultType.PlateInternalForceLocMy;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM: //Momenti Mxy
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_TOP:
                    {
                        t = LinearResultType.PlateInternalForceLocMxy;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM: // Spostamento UX
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP:
                    {
                        t = LinearResultType.PlateDisplacementLocUx;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM: // Spostamento UY
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP:
                    {
                        t = LinearResultType.PlateDisplacementLocUy;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM: // Spostamento UZ
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP:
                    {
                        t = LinearResultType.PlateDisplacementLocUz;
                        break;
                    }
                // The SMAX and SMIN groups map to the PlateVm maximum and minimum types; their MY
                // and MZ variants select the Y- and Z-suffixed types.
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM:  // Tensione Normale del Comb.Rara
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_TOP:
                    {
                        t = LinearResultType.PlateVmMax;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM: // Tensione Normale del Comb.Rara
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP:
                    {
                        t = LinearResultType.PlateVmMaxY;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM: // Tensione Normale del Comb.Rara
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP:
                    {
                        t = LinearResultType.PlateVmMaxZ;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM:  // Tensione Normale del Comb.Rara
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_TOP:
                    {
                        t = LinearResultType.PlateVmMin;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM:  // Tensione Normale del Comb.Rara
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP:
                    {
                        t = LinearResultType.PlateVmMinY;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM:  // Tensione Normale del Comb.Rara
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP:
                    {
                        t = LinearResultType.PlateVmMinZ;
                        break;
                    }
                // SFX is the only id in this method that maps to PlateVmMisesType3AlongX.
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM:  // Tensione Normale del Comb.Sismica
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SFX_TOP:
                    {
                        t = LinearResultType.PlateVmMisesType3AlongX;
                        break;
                    }
                // Shear Y maps to the XZ maximum shear stress and shear Z to the YZ one.
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM:  // Tensione Tagliante (Xz)
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP:
                    {
                        t = LinearResultType.PlateMaximumShearStressXz;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM:  // Tensione Tagliante (yz)
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP:
                    {
                        t = LinearResultType.PlateMaximumShearStressYz;
                        break;
                    }
                default:
                    {
                        // Unmapped ids yield the same zero value the variable was initialised with
                        // at declaration.
                        t = 0;
                        break;
                    }

            }
            return t;
        }

        /// <summary>
        /// Maps a single, non-envelope node quantity id to a NodeResultType, grouping the three
        /// axis components of each quantity into one type. For example, I_EVT_REACTION_FY gives
        /// PointReactions and I_EVT_DISPLACEMENT_NODE_RZ gives AngularDisplacement. The method has
        /// no default branch, so any other id, including the BOTTOM/TOP envelope ids, returns the
        /// zero value set at declaration.
        /// </summary>
        private NodeResultType ConvertNodeTypeResultsSdxToResBuilder(int id)
        {
            NodeResultType t = 0;
            switch ((SdxData.EPhysical)id)
            {
                case SdxData.EPhysical.I_EVT_REACTION_FX:
                case SdxData.EPhysical.I_EVT_REACTION_FY:
                case SdxData.EPhysical.I_EVT_REACTION_FZ:
                // I_LTD_REACTIONS_POINT shares the PointReactions type with the three reaction
                // force components.
                case SdxData.EPhysical.I_LTD_REACTIONS_POINT: //Reazioni
                    {
                        t = NodeResultType.PointReactions;
                        break;
                    }
                // Reaction moments map to PointClosureMoments, a type kept separate from the force
                // reactions above.
                case SdxData.EPhysical.I_EVT_REACTION_MX:
                case SdxData.EPhysical.I_EVT_REACTION_MY:
                case SdxData.EPhysical.I_EVT_REACTION_MZ: //Momenti
                    {
                        t = NodeResultType.PointClosureMoments;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ: //Spostamenti
                    {
                        t = NodeResultType.LinearDisplacement;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ: // Spostamenti Rotazionali
                    {
                        t = NodeResultType.AngularDisplacement;
                        break;
                    }
            }
            return t;
        }

        /// <summary>
        /// Envelope counterpart of the node converter, where each axis component comes as a BOTTOM
        /// and a TOP id. The six force ids, six moment ids, six translation ids and six rotation
        /// ids collapse into four NodeResultType values. I_LTD_REACTIONS_POINT is not listed here,
        /// so it returns zero from this method even though the non-envelope method maps it.
        /// </summary>
        private NodeResultType ConvertNodeTypeResultsEnvelopeSdxToResBuilder(int id)
        {
            NodeResultType t = 0;
            switch ((SdxData.EPhysical)id)
            {
                case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
                case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
                case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP: //Reazioni
                    {
                        t = NodeResultType.PointReactions;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
                case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
                case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP: //Momenti
                    {
                        t = NodeResultType.PointClosureMoments;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP: //Spostamenti
                    {
                        t = NodeResultType.LinearDisplacement;
                        break;
                    }
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP: // Spostamenti Rotazionali
                    {
                        t = NodeResultType.AngularDisplacement;
                        break;
                    }
                // Unlisted ids fall back to zero, the same outcome the non-envelope method reaches
                // by having no default branch.
                default:
                    {
                        t = 0;
                        break;
                    }

            }
            return t;
        }
        /// <summary>
        /// Maps a non-envelope surface (plate) quantity id to a SurfaceResultType one to one. It
        /// covers internal forces, reinforcement areas, nodal displacements, three-layer stresses
        /// and the soil spring reaction. With no default branch, unlisted ids return the zero value
        /// set at declaration.
        /// </summary>
        private SurfaceResultType ConvertSurfTypeResultsSdxToResBuilder(int id)
        {
            SurfaceResultType t = 0;
            switch ((SdxData.EPhysical)id)
            {
                case SdxData.EPhysical.I_FRT_DETAILED_NXX: //Forze Nx
                    {
                        t = SurfaceResultType.PlateInternalForceNx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_NYY: //Forze Ny
                    {
                        t = SurfaceResultType.PlateInternalForceNy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_NXY: //Forze Nxy
                    {
                        t = SurfaceResultType.PlateInternalForceNxy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_QXX: //Forze Vx
                    {
                        t = SurfaceResultType.PlateInternalForceVx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_QYY: //Forze Vy
                    {
                        t = SurfaceResultType.PlateInternalForceVy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_MXX: //Momenti Mx
                    {
                        t = SurfaceResultType.PlateInternalForceMx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_MYY: //Momenti My
                    {
                        t = SurfaceResultType.PlateInternalForceMy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_MXY: //Momenti Mxy
                    {
                        t = SurfaceResultType.PlateInternalForceMxy;
                        break;
                    }
                // Reinforcement ids pair TOP with the Sup types and BOTTOM with the Inf types,
                // separately for the X and Y directions.
                case SdxData.EPhysical.I_AREA_AX_TOP: //Aree di Armatura (armatura superiore)
                    {
                        t = SurfaceResultType.PlateReinforcingAreaSupX;
                        break;
                    }
                case SdxData.EPhysical.I_AREA_AX_BOTTOM:
                    {
                        t = SurfaceResultType.PlateReinforcingAreaInfX;
                        break;
                    }
                case SdxData.EPhysical.I_AREA_AY_TOP:
                    {
                        t = SurfaceResultType.PlateReinforcingAreaSupY;
                        break;
                    }
                case SdxData.EPhysical.I_AREA_AY_BOTTOM:
                    {
                        t = SurfaceResultType.PlateReinforcingAreaInfY;
                        break;
                    }
                // Only the three translational node displacements are mapped for surfaces; no
                // rotational id is listed.
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX: //Spostamenti
                    {
                        t = SurfaceResultType.PlateDisplacementNodeUx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY:
                    {
                        t = SurfaceResultType.PlateDisplacementNodeUy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ:
                    {
                        t = SurfaceResultType.PlateDisplacementNodeUz;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_SXX: //S Tensioni 3 Layers
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSxx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_SYY: //S Tensioni 3 Layers
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSyy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_SXY: //S Tensioni 3 Layers
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSxy;
                        break;
                    }
                // The TXX and TYY ids map to the out-of-plane Sxz and Syz stress components.
                case SdxData.EPhysical.I_FRT_DETAILED_TXX: //S Tensioni 3 Layers
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSxz;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_TYY: //S Tensioni 3 Layers
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSyz;
                        break;
                    }
                // The soil reaction id is handled only here; the envelope surface converter has no
                // case for it, so it returns zero there.
                case SdxData.EPhysical.I_FRT_DETAILED_SOIL_REACTION_KZ: //Reazione vincolo Molla
                    {
                        t = SurfaceResultType.PlateSoilReactionKz;
                        break;
                    }
            }
            return t;
        }
        /// <summary>
        /// Maps I_LTD_LOAD_SURF_FZ to PlateShellLoadFz and I_LTD_REACTIONS_LINEAR to
        /// PlateMemberForces. Every other id returns the zero value set at declaration.
        /// </summary>
        private SurfaceResultType ConvertLineSurfTypeResultsSdxToResBuilder(int id)
        {
            SurfaceResultType t = 0;
            switch ((SdxData.EPhysical)id)
            {
                case SdxData.EPhysical.I_LTD_LOAD_SURF_FZ: //Forze Qs
                    {
                        t = SurfaceResultType.PlateShellLoadFz;
                        break;
                    }
                case SdxData.EPhysical.I_LTD_REACTIONS_LINEAR: //Reazioni (Worsening)
                    {
                        t = SurfaceResultType.PlateMemberForces;
                        break;
                    }
            }
            return t;
        }
        /// <summary>
        /// Envelope counterpart of the surface converter, folding each BOTTOM/TOP pair into the
        /// same SurfaceResultType. For example, I_FRT_DETAILED_SXX_TOP and
        /// I_FRT_DETAILED_SXX_BOTTOM both give PlateCauchyStress3LayersSxx. It lists no
        /// reinforcement-area or soil-reaction ids, so those return zero from this method.
        /// </summary>
        private SurfaceResultType ConvertSurfTypeResultsEnvelopeSdxToResBuilder(int id)
        {
            SurfaceResultType t = 0;
            switch ((SdxData.EPhysical)id)
            {
                case SdxData.EPhysical.I_FRT_DETAILED_NXX_BOTTOM: //Forze Nx
                case SdxData.EPhysical.I_FRT_DETAILED_NXX_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceNx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_NYY_BOTTOM: //Forze Ny
                case SdxData.EPhysical.I_FRT_DETAILED_NYY_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceNy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_NXY_BOTTOM: //Forze Nxy
                case SdxData.EPhysical.I_FRT_DETAILED_NXY_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceNxy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_QXX_BOTTOM: //Forze Vx
                case SdxData.EPhysical.I_FRT_DETAILED_QXX_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceVx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_QYY_BOTTOM: //Forze Vy
                case SdxData.EPhysical.I_FRT_DETAILED_QYY_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceVy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_MXX_BOTTOM: //Momenti Mx
                case SdxData.EPhysical.I_FRT_DETAILED_MXX_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceMx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_MYY_BOTTOM: //Momenti My
                case SdxData.EPhysical.I_FRT_DETAILED_MYY_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceMy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_MXY_BOTTOM: //Momenti Mxy
                case SdxData.EPhysical.I_FRT_DETAILED_MXY_TOP:
                    {
                        t = SurfaceResultType.PlateInternalForceMxy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM: //Spostamenti
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP:
                    {
                        t = SurfaceResultType.PlateDisplacementNodeUx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM:
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP:
                    {
                        t = SurfaceResultType.PlateDisplacementNodeUy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM:
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP:
                    {
                        t = SurfaceResultType.PlateDisplacementNodeUz;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_SXX_BOTTOM: //S Tensioni 3 Layers
                case SdxData.EPhysical.I_FRT_DETAILED_SXX_TOP:
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSxx;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_SYY_BOTTOM: //S Tensioni 3 Layers
                case SdxData.EPhysical.I_FRT_DETAILED_SYY_TOP:
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSyy;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_SXY_BOTTOM: //S Tensioni 3 Layers
                case SdxData.EPhysical.I_FRT_DETAILED_SXY_TOP:
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSxy;
                        break;
                    }
                // As in the non-envelope method, TXX maps to the Sxz component and TYY to the Syz
                // component.
                case SdxData.EPhysical.I_FRT_DETAILED_TXX_BOTTOM: //S Tensioni 3 Layers
                case SdxData.EPhysical.I_FRT_DETAILED_TXX_TOP:
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSxz;
                        break;
                    }
                case SdxData.EPhysical.I_FRT_DETAILED_TYY_BOTTOM: //S Tensioni 3 Layers
                case SdxData.EPhysical.I_FRT_DETAILED_TYY_TOP:
                    {
                        t = SurfaceResultType.PlateCauchyStress3LayersSyz;
                        break;
                    }
                default:
                    {
                        t = 0;
                        break;
                    }

            }
            return t;
        }
        #endregion
        /// <summary>
        /// Downloads the Bar result available and converts values in Revit pack data
        /// Revit Elements Column, Framing and their analytical models
        /// </summary>
        /// <param name="package">The comulative Revit results object</param>
        /// <param name="idRevitCase">Revit Results Case id</param>
        /// <param name="physical">Physical data</param>
        /// <returns>True if the line graphs come in complete groups of three</returns>
        protected virtual bool DownloadDeformationBars(ResultsPackage package, ElementId idRevitCase, SdxPhysical physical)
        {
            // Becomes true only when the graph count is a multiple of three. Zero graphs also
            // count as a multiple, so an empty result returns true and adds nothing.
            bool log = false;           
                // Line graphs are requested in SI units, which is why each U position is compared
                // below against the curve length converted from Revit's internal feet.
                LineGraphParameters lgParameter = new LineGraphParameters(UnitsSystem.SI);
                List<LinearResultType> lsLinearResultType = new List<LinearResultType>();                
                // The loop below relies on the order Ux, Uy, Uz: it reads each run of three
                // consecutive graphs as the Ux, Uy and Uz of one element.
                lsLinearResultType.Add(LinearResultType.PlateDisplacementLocUx);
                lsLinearResultType.Add(LinearResultType.PlateDisplacementLocUy);
                lsLinearResultType.Add(LinearResultType.PlateDisplacementLocUz);
                // Requests the three displacement types for every element id in the package, but
                // only for the single result case passed in.
                IList<LineGraph> lineGraphs = package.GetLineGraphs(package.ElementIds, new List<ElementId>() { idRevitCase }, lsLinearResultType, lgParameter);
                // A count not divisible by three cannot be split into per-element triples, so
                // nothing is added and false is returned.
                if (lineGraphs.Count % 3 == 0)
                {
                    log = true;
                    // Point numbering restarts for each element. The counter is reset after each
                    // triple and incremented before use, so an element's first point gets 1.
                    int idNode = 0;
                    for (int idx = 0; idx < lineGraphs.Count; idx++)
                    {
                        // Only the first graph of each triple drives processing; the loop still
                        // visits the other two indexes but does nothing for them.
                        if(idx%3 == 0)
                        {
                            Autodesk.Revit.DB.Element currentElement = RevitDocument.GetElement(lineGraphs[idx].ElementId);
                            // The integer value of the category id is cast to BuiltInCategory to
                            // decide how the analytical model is reached.
                            BuiltInCategory catCurrEl = (BuiltInCategory)currentElement.Category.Id.IntegerValue;
                            // Elements of any category not listed here are skipped without adding
                            // points, and their triple is consumed all the same.
                            switch (catCurrEl)
                            {
                                case BuiltInCategory.OST_BraceAnalytical:
                                case BuiltInCategory.OST_BeamAnalytical:
                                case BuiltInCategory.OST_ColumnAnalytical:
                                case BuiltInCategory.OST_StructuralColumns:
                                case BuiltInCategory.OST_StructuralFraming:
                                    {
                                        AnalyticalModel analyticalElement = null;
                                        // Elements in the analytical categories are cast directly
                                        // to AnalyticalModel. Structural columns and framing are
                                        // physical elements, so their analytical model is fetched
                                        // from them instead.
                                        if (catCurrEl == BuiltInCategory.OST_ColumnAnalytical || catCurrEl == BuiltInCategory.OST_BraceAnalytical || catCurrEl == BuiltInCategory.OST_BeamAnalytical)
                                        {
                                            analyticalElement = currentElement as AnalyticalModel;
                                        }
                                        else
                                        {
                                            analyticalElement = currentElement.GetAnalyticalModel();
                                        }
                                        // A failed cast or a missing analytical model leaves the
                                        // element's triple unprocessed.
                                        if (analyticalElement != null)
                                        {
                                            // Both idx and the graph count are multiples of three,
                                            // so idx + 1 and idx + 2 always fall within the list.
                                            LineGraph LGUx = lineGraphs[idx];
                                            LineGraph LGUy = lineGraphs[idx + 1];
                                            LineGraph LGUz = lineGraphs[idx + 2];                                            
                                            IList<Curve> curves = analyticalElement.GetCurves(AnalyticalCurveType.ActiveCurves);
                                            // Only elements whose active analytical geometry is
                                            // exactly one curve are processed. For those, GetCurve
                                            // supplies the curve onto which graph positions are
                                            // mapped.
                                            if (curves.Count == 1)
                                            {
                                                Curve currCurve = analyticalElement.GetCurve();
                                                XYZ pstart = currCurve.GetEndPoint(0);
                                                XYZ pInterpolate = null;
                                                // Curve.Length is in Revit internal feet and is
                                                // scaled below before being compared with the SI
                                                // graph positions.
                                                double currCurveLength = currCurve.Length;                                                
                                                double param = 0;
                                                // Iterates over the Ux graph's points and reads the
                                                // Uy and Uz graphs at the same index, so those two
                                                // graphs need at least as many points as the Ux
                                                // graph.
                                                for (int idxPoints = 0; idxPoints < lineGraphs[idx].Points.Count; idxPoints++)
                                                {
                                                    idNode++;                                                    
                                                    UV point = lineGraphs[idx].Points[idxPoints];
                                                    // Normalises the graph position: U divided by the
                                                    // curve length, after scaling by
                                                    // SdxData.FeetToMeters, gives a fraction of the
                                                    // curve. For example, U = 3 against a scaled length
                                                    // of 6 gives 0.5, the curve midpoint.
                                                    param = point.U / (currCurveLength * SdxData.FeetToMeters);
                                                    // Clamping to the range 0 to 1 places any position
                                                    // outside the curve at the nearest end point instead
                                                    // of beyond it.
                                                    if (param < 0) param = 0;
                                                    if (param > 1) param = 1;
                                                    // With normalized set to true, Evaluate takes the
                                                    // 0-to-1 fraction and returns the matching point on
                                                    // the curve in model coordinates.
                                                    pInterpolate = currCurve.Evaluate(param, true);
                                                    double x = pInterpolate.X * SdxData.FeetToMeters;
                                                    double y = pInterpolate.Y * SdxData.FeetToMeters;
                                                    double z = pInterpolate.Z * SdxData.FeetToMeters;

                                                    ResultsExplorer.Sdx.SdxPhysicalValue p = new SdxPhysicalValue();
                                                    // The value vector holds the three displacement
                                                    // components at this position: X from Ux, Y from Uy
                                                    // and Z from Uz.
                                                    p.ValueXYZ = new XYZ(LGUx.Points[idxPoints].V, LGUy.Points[idxPoints].V, LGUz.Points[idxPoints].V); 
                                                    // The scalar value is taken from the Uz component
                                                    // alone.
                                                    p.Value = LGUz.Points[idxPoints].V;
                                                    // Node ids are local to the element, running 1, 2, 3
                                                    // and so on, so different bars reuse the same
                                                    // numbers and need IdRevit to tell them apart.
                                                    p.IdNode = idNode;
                                                    // Records the element's integer id so each point can
                                                    // be traced back to its element.
                                                    p.IdRevit = lineGraphs[idx].ElementId.IntegerValue;
                                                    XYZ arrPT = new XYZ(x, y, z);
                                                    // Stores the point as Revit evaluated it, in
                                                    // internal feet.
                                                    p.Point = pInterpolate;
                                                    // Appends to the caller's collection without
                                                    // clearing it first, so repeated calls accumulate
                                                    // points.
                                                    physical.Add(p);
                                                }
                                            }
                                        }
                                        break;
                                    }
                            }
                            // Resets the per-element point counter once the triple is handled,
                            // whether or not any points were added.
                            idNode = 0;
                        }
                    }
                }
            
            // True means only that the graph count was a multiple of three; it does not report
            // whether any points were added.
            return log;
        }
    }
}
