/*
 * Builds the header part of an Sdx result description from Revit structural results: which
 * physical quantities exist and which model items carry them. SetHeaderResultsForEnvelope turns
 * each measurement's name into a base physical quantity through the SdxData lookup tables. It then
 * adds that quantity's bottom and top envelope variants to the shared Result collection, skipping
 * any key already present. The three element methods walk Revit element ids and keep only elements
 * of certain categories. For those elements they attach one vector result info per physical
 * quantity to the model item found or created under key 0 of the shared Element collection. Bars,
 * surfaces and point supports each have their own category filter and their own route from
 * measurement name to physical quantity, and every new result info is filled, passed through
 * SetModelItemResultInfo and only then added to its model item.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ResultsBuilder;

namespace ResultsExplorer.Sdx
{
    public partial class SdxHeader : SdxMultiFormatItem
    {
        /// <summary>
        /// Adds, for each measurement, the pair of envelope physicals (bottom and top) that match
        /// its base physical. It returns false only when the list is empty; otherwise it returns
        /// true even if no pair was added. Pairs whose integer value is already a key of Result are
        /// skipped rather than replaced.
        /// </summary>
        protected bool SetHeaderResultsForEnvelope( IList<MeasurementDescription> measurements )
        {
            // http://help.autodesk.com/view/RVT/2018/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Understanding_Result_Values_Understanding_Design_Intent_and_Structure_html

            if( measurements.Count == 0 ) return false;

            // Measurements are handled one at a time. Two measurements that map to the same base
            // physical produce the same pair, and the key check below stops the second from adding
            // it again.
            foreach( var item in measurements )
            {
                // compute header physical from item name
                SdxData.EPhysical physical = SdxData.EPhysical.I_NULL;
                // Only bar and surface results are mapped; any other result type keeps I_NULL,
                // which matches no case of the next switch, so that measurement adds nothing. The
                // name is read straight from the table with no Keys check, so a bar or surface
                // measurement's name must already be a key of the matching table.
                switch( item.ResultType )
                {
                    case MeasurementResultType.Bar:
                        // Example: a bar measurement whose name maps to I_EVT_FORCE_BAR_FX gives
                        // that physical here, and the next switch expands it into
                        // I_EVT_FORCE_BAR_FX_BOTTOM and I_EVT_FORCE_BAR_FX_TOP.
                        physical = SdxData.ResultBarToPhysical[item.Name];
                        break;
                    case MeasurementResultType.Surface:
                        // Surface names go through their own table, so the same text may map to a
                        // different physical than it would for a bar.
                        physical = SdxData.ResultSurfaceToPhysical[item.Name];
                        break;
                    default:
                        break;
                }

                // in Revit envelop data available from filter parameter 
                // so request envelop data format when the physical would have envelop data in Revit
                List<SdxData.EPhysical> needEnvelopPhysicals = new List<SdxData.EPhysical>();
                // Each case maps one base physical to exactly two entries, bottom first and top
                // second. The cases cover bar force, displacement, rotation and stress physicals,
                // plus surface detailed and node displacement physicals. A physical without a
                // case, including I_NULL, leaves the list empty, so the loop below does nothing
                // for that measurement.
                switch( physical )
                {
                    case SdxData.EPhysical.I_EVT_FORCE_BAR_FX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_FX_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_FORCE_BAR_FY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_FY_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_FORCE_BAR_MX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_MX_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_FORCE_BAR_MY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_MY_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_ROTATION_BAR_RX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_ROTATION_BAR_RX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_ROTATION_BAR_RX_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_ROTATION_BAR_RY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_ROTATION_BAR_RY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_ROTATION_BAR_RY_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SFX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SFX_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP );
                        break;
                    case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP );
                        break;
                    // The I_FRT_DETAILED cases are the surface results; their envelope pairs
                    // follow the same bottom-then-top pattern as the bar cases above.
                    case SdxData.EPhysical.I_FRT_DETAILED_NXX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_NXX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_NXX_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_NYY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_NYY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_NYY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_NXY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_NXY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_NXY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_MXX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_MXX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_MXX_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_MYY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_MYY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_MYY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_MXY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_MXY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_MXY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_QXX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_QXX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_QXX_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_QYY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_QYY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_QYY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_SXX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_SXX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_SXX_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_SYY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_SYY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_SYY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_SXY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_SXY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_SXY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_TXX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_TXX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_TXX_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DETAILED_TYY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_TYY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DETAILED_TYY_TOP );
                        break;
                    // Surface node displacements have only UX, UY and UZ pairs here; no rotation
                    // pair is produced for surface physicals.
                    case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP );
                        break;
                    case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ:
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM );
                        needEnvelopPhysicals.Add( SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP );
                        break;

                    // Any physical not listed gets no envelope pair and is not added to Result by
                    // this method.
                    default:
                        break;
                }

                // The list is declared inside the measurement loop, so pairs from one measurement
                // never carry over to the next.
                foreach( var envelopPhysical in needEnvelopPhysicals )
                {
                    var envelopPhysicalInt = ( int )envelopPhysical;
                    // The physical's integer value is checked against the keys of Result. An
                    // envelope physical already present is left as it is.
                    if( Result.Keys.Contains( envelopPhysicalInt ) ) continue;

                    // The new info is created with Result as its owner; its physical, id, envelope
                    // flag and measure type are all derived from the single envelope physical.
                    SdxResultInfo resultInfo = SdxResultInfo.Create( Result );
                    resultInfo.Physical = envelopPhysical;
                    // IdPhysical is always the integer of Physical, the same value used for the
                    // key check above.
                    resultInfo.IdPhysical = ( int )resultInfo.Physical;
                    // HasEnvelope is asked about the bottom or top physical itself, not about the
                    // base physical it came from.
                    resultInfo.HasEnvelope = HasEnvelope( resultInfo.Physical );
                    // PhysicalMeasure must hold an entry for every bottom and top physical listed
                    // in the switch; the measure is stored as its integer value.
                    resultInfo.MeasureType = ( int )SdxData.PhysicalMeasure[resultInfo.Physical];
                    // The info is added only after all of its fields are set.
                    Result.Add( resultInfo );
                }
            }

            // Reached for any non-empty list, whether or not anything was added.
            return true;
        }

        /// <summary>
        /// Handles bar elements: structural columns and framing, and analytical columns, braces and
        /// beams. For each measurement name known to the bar table, it records a vector result info
        /// on the model item under key 0. Ids that give no element and elements of other categories
        /// are skipped, and the method always returns true.
        /// </summary>
        protected bool SetHeaderElementsReactionsBars( ICollection<Autodesk.Revit.DB.ElementId> elements, Autodesk.Revit.DB.Document revitDoc, List<MeasurementDescription> measurements )
        {
            foreach( var elementId in elements )
            {
                // An id that yields no element in this document is skipped rather than stopping
                // the loop.
                Autodesk.Revit.DB.Element element = revitDoc.GetElement( elementId );
                if( element == null ) continue;

                // The category id's integer value is cast to BuiltInCategory so it can be compared
                // with the built-in constants below.
                BuiltInCategory elementCat = ( BuiltInCategory )element.Category.Id.IntegerValue;
                if( elementCat == BuiltInCategory.OST_StructuralColumns || 
                    elementCat == BuiltInCategory.OST_StructuralFraming || 
                    elementCat == BuiltInCategory.OST_ColumnAnalytical ||
                    elementCat == BuiltInCategory.OST_BraceAnalytical ||
                    elementCat == BuiltInCategory.OST_BeamAnalytical )
                {
                    // create ModelItem
                    SdxModelItem modelItem = null;
                    // Matching elements share one model item: if Element already has key 0, that
                    // item is reused, and result infos from this element are added to it.
                    if( Element.Keys.Contains( 0 ) )
                    {
                        modelItem = Element[0];
                    }
                    else
                    {
                        // A new item is created with this header as owner and given IdRevit 0 and
                        // a global coordinate system. In this method these two fields are set only
                        // when the item is newly created.
                        modelItem = SdxModelItem.Create( this );
                        modelItem.IdRevit = 0;
                        modelItem.Lcs = SdxLcs.Global( modelItem );
                    }

                    // create ResultInfo
                    foreach( var measurement in measurements )
                    {
                        // Measurements whose name is not a key of the bar table are skipped,
                        // unlike in SetHeaderResultsForEnvelope, which reads the table directly.
                        if( SdxData.ResultBarToPhysical.Keys.Contains( measurement.Name ) )
                        {
                            // Each matching element adds one info per known measurement. For
                            // example, three known measurements add three infos, whether the item
                            // is new or reused.
                            SdxResultItemInfo itemInfo = SdxResultItemInfo.Create( modelItem );

                            SdxData.EPhysical physical = SdxData.ResultBarToPhysical[measurement.Name];
                            itemInfo.Physical = physical;
                            itemInfo.IdPhysical = ( int )physical;
                            // Bar reactions are always given the vector display type, whatever the
                            // physical.
                            itemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                            // PhysicaName must contain every physical the bar table can return.
                            itemInfo.PhysicalName = SdxData.PhysicaName[physical];

                            // Called before the info is added to the item, with false as its last
                            // argument. The same order and flag are used in every method here.
                            SetModelItemResultInfo( modelItem, itemInfo, false );

                            // This adds to the model item's own Result collection, not to the
                            // header's Result that SetHeaderResultsForEnvelope fills.
                            modelItem.Result.Add( itemInfo );
                        }
                    }

                    // Add is called for every matching element, including when the item was taken
                    // from Element under key 0.
                    Element.Add( modelItem );
                }
            }

            // No failure is reported; an empty element list also returns true.
            return true;
        }

        /// <summary>
        /// Follows the same steps as SetHeaderElementsReactionsBars, but for floors, walls and
        /// structural foundations, and it uses the surface table. The package type changes only one
        /// mapping: for ThreeMembraneShear packages, I_EVT_REACTION_FZ is replaced before the info
        /// is built.
        /// </summary>
        protected bool SetHeaderElementsReactionsSurfaces( ResultsPackageTypes packageType, ICollection<Autodesk.Revit.DB.ElementId> elements, Autodesk.Revit.DB.Document revitDoc, List<MeasurementDescription> measurements )
        {
            foreach( var elementId in elements )
            {
                // As in the bar method, an id that yields no element is skipped.
                Autodesk.Revit.DB.Element element = revitDoc.GetElement( elementId );
                if( element == null ) continue;

                BuiltInCategory elementCat = ( BuiltInCategory )element.Category.Id.IntegerValue;
                if( elementCat == BuiltInCategory.OST_Floors || elementCat == BuiltInCategory.OST_Walls || elementCat == BuiltInCategory.OST_StructuralFoundation ) 
                {
                    // create ModelItem
                    SdxModelItem modelItem = null;
                    // As for bars, matching elements share the item under key 0. A freshly created
                    // item gets IdRevit 0 and the global coordinate system.
                    if( Element.Keys.Contains( 0 ) )
                    {
                        modelItem = Element[0];
                    }
                    else
                    {
                        modelItem = SdxModelItem.Create( this );
                        modelItem.IdRevit = 0;
                        modelItem.Lcs = SdxLcs.Global( modelItem );
                    }

                    // create ResultInfo

                    foreach( var measurement in measurements )
                    {
                        // Names absent from the surface table add nothing for that measurement.
                        if( SdxData.ResultSurfaceToPhysical.Keys.Contains( measurement.Name ) )
                        {
                            SdxResultItemInfo itemInfo = SdxResultItemInfo.Create( modelItem );

                            SdxData.EPhysical physical = SdxData.ResultSurfaceToPhysical[measurement.Name];
                            // Example: with ThreeMembraneShear, a measurement mapping to
                            // I_EVT_REACTION_FZ is stored as I_LTD_REACTIONS_POINT, and both its
                            // IdPhysical and PhysicalName follow the replaced value. For other
                            // package types or other physicals, the table value is kept.
                            if( packageType == ResultsPackageTypes.ThreeMembraneShear )
                            {
                                if( physical == SdxData.EPhysical.I_EVT_REACTION_FZ ) physical = SdxData.EPhysical.I_LTD_REACTIONS_POINT;
                            }

                            itemInfo.Physical = physical;
                            itemInfo.IdPhysical = ( int )physical;
                            itemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                            // PhysicaName must also hold I_LTD_REACTIONS_POINT, since the
                            // replacement above can produce it.
                            itemInfo.PhysicalName = SdxData.PhysicaName[physical];

                            SetModelItemResultInfo( modelItem, itemInfo, false );

                            // Infos go to the shared item's Result in measurement order, after
                            // SetModelItemResultInfo has seen them.
                            modelItem.Result.Add( itemInfo );
                        }
                    }

                    // complete in the elements list
                    Element.Add( modelItem );
                }
            }

            // Always returns true, whether or not any element matched.
            return true;
        }

        /// <summary>
        /// Handles point supports: boundary-condition elements and structural foundations.
        /// Physicals come from fixed lists keyed on the measurement name rather than from the
        /// lookup tables. isEnvelope picks between bottom/top pairs and plain component physicals.
        /// Every matching element adds to the model item under key 0, and the method always returns
        /// true.
        /// </summary>
        protected bool SetHeaderElementsReactions( bool isEnvelope, ICollection<Autodesk.Revit.DB.ElementId> elements, Autodesk.Revit.DB.Document revitDoc, List<MeasurementDescription> measurements )
        {
            // loop on elements of all the results.
            foreach( var elementId in elements )
            {
                Autodesk.Revit.DB.Element element = revitDoc.GetElement( elementId );
                if( element == null ) continue;

                // Uses the same category cast as the other methods; only boundary conditions and
                // structural foundations lead to any work.
                BuiltInCategory elementCat = (BuiltInCategory)element.Category.Id.IntegerValue;
                // Structural foundations also match SetHeaderElementsReactionsSurfaces, where they
                // go through the surface table instead of these fixed lists.
                if( elementCat == BuiltInCategory.OST_BoundaryConditions )
                {
                    // create ModelItem : only one
                    BoundaryConditions boundaryConditions = element as Autodesk.Revit.DB.Structure.BoundaryConditions;

                    // Unlike the bar and surface methods, IdRevit and the global coordinate system
                    // are set here whether the item is new or reused from key 0.
                    SdxModelItem modelItem = Element.Keys.Contains( 0 ) ? Element[0] : SdxModelItem.Create( this );
                    modelItem.IdRevit = 0;
                    modelItem.Lcs = SdxLcs.Global( modelItem );

                    // create ResultInfo from props (since Get method for physical value is not available for now)
                    foreach( var measurement in measurements )
                    {
                        // Rebuilt for each measurement; the switch below fills it using only the
                        // name and isEnvelope.
                        List<SdxData.EPhysical> newPhysical = new List<SdxData.EPhysical>();

                        // Names are matched exactly and case-sensitively; any other spelling
                        // leaves the list empty.
                        switch( measurement.Name )
                        {
                            // In envelope mode this gives six physicals: FX, FY and FZ, each as
                            // bottom then top. Otherwise it gives four: the three components plus
                            // I_LTD_REACTIONS_POINT.
                            case "Force":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FZ );
                                    newPhysical.Add( SdxData.EPhysical.I_LTD_REACTIONS_POINT );
                                }
                                break;
                            // Moments give six envelope physicals or three components; no extra
                            // point physical is added for them.
                            case "Moment":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MZ );
                                }
                                break;
                            // Displacement uses the node physicals: six in envelope mode, three
                            // otherwise.
                            case "Displacement":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ );
                                }                                
                                break;
                            // Rotation is stored in the node displacement family under RX, RY and
                            // RZ, with the same six-or-three rule.
                            case "Rotation":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ );
                                }                             
                                break;
                            // Unknown names add no result info.
                            default:
                                break;
                        }

                        // Example: with isEnvelope false and measurements Force and Moment, this
                        // element adds 4 + 3 = 7 result infos; with isEnvelope true it adds 6 + 6
                        // = 12.
                        foreach( var newPh in newPhysical )
                        {
                            SdxResultItemInfo itemInfo = SdxResultItemInfo.Create( modelItem );

                            itemInfo.Physical = newPh;
                            itemInfo.IdPhysical = ( int )newPh;
                            itemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                            // PhysicaName must hold every physical listed in the switch above.
                            itemInfo.PhysicalName = SdxData.PhysicaName[newPh];

                            itemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                            // Follows the same order as the other methods: SetModelItemResultInfo
                            // first, then Add on the item's Result.
                            SetModelItemResultInfo( modelItem, itemInfo, false );

                            modelItem.Result.Add( itemInfo );
                        }
                    }

                    // complete in the elements list
                    Element.Add( modelItem );
                }
                else if( elementCat == BuiltInCategory.OST_StructuralFoundation )
                {
                    // create ModelItem
                    SdxModelItem modelItem = Element.Keys.Contains( 0 ) ? Element[0] : SdxModelItem.Create( this );
                    // Foundations get the same item, fields and physicals as boundary conditions;
                    // only the category test differs.
                    modelItem.IdRevit = 0;
                    modelItem.Lcs = SdxLcs.Global( modelItem );

                    // create ResultInfo from props (since Get method for physical value is not available for now)
                    foreach( var measurement in measurements )
                    {
                        // Uses the same name-to-physical lists as the boundary-condition branch. A
                        // change to one list must be made in both for the two categories to stay
                        // alike.
                        List<SdxData.EPhysical> newPhysical = new List<SdxData.EPhysical>();

                        switch( measurement.Name )
                        {
                            case "Force":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_FZ );
                                    // As in the boundary-condition branch, only the non-envelope
                                    // force list carries I_LTD_REACTIONS_POINT.
                                    newPhysical.Add( SdxData.EPhysical.I_LTD_REACTIONS_POINT );
                                }
                                break;
                            case "Moment":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_REACTION_MZ );
                                }
                                break;
                            case "Displacement":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ );
                                }
                                break;
                            case "Rotation":
                                if( isEnvelope )
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP );
                                }
                                else
                                {
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY );
                                    newPhysical.Add( SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ );
                                }
                                break;
                            // An unrecognised name leaves the list empty, so the loop below adds
                            // nothing for it.
                            default:
                                break;
                        }

                        foreach( var newPh in newPhysical )
                        {
                            SdxResultItemInfo itemInfo = SdxResultItemInfo.Create( modelItem );

                            itemInfo.Physical = newPh;
                            itemInfo.IdPhysical = ( int )newPh;
                            itemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                            itemInfo.PhysicalName = SdxData.PhysicaName[newPh];

                            // Same setup call and flag as in the boundary-condition branch, made
                            // before the info is added.
                            SetModelItemResultInfo( modelItem, itemInfo, false );

                            modelItem.Result.Add( itemInfo );
                        }
                    }

                    // Add is called for every matching foundation element, as in the other branch.
                    Element.Add( modelItem );                    
                }
            }

            // Always returns true; skipped or unmatched elements are not reported to the caller.
            return true;
        }
    }
}
