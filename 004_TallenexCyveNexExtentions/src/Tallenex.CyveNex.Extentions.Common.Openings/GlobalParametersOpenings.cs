using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Mui;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    public class GlobalParametersOpenings
    {
        #region Edition

        /// <summary>The PRO edition: openings form, configuration, join / unjoin, check for deleted, fire dampers.</summary>
        public static bool PRO = true;

        /// <summary>The LIGHT edition of the PRO tools, offered the upgrade to PRO.</summary>
        public static bool LIGHT = false;

        /// <summary>The Cut Opening LT application, on the ribbon tab of its own.</summary>
        public static bool AppCutLT = false;

        #endregion

        #region Opening families' parameters

        /// <summary>The opening families' width, height and diameter parameters, by their names in the current language.</summary>
        public static string b_ParameterName = Localization.GetString("b_ParameterName");
        public static string h_ParameterName = Localization.GetString("h_ParameterName");
        public static string D_ParameterName = Localization.GetString("D_ParameterName");

        /// <summary>The cut offset and depth parameters, by the codes of their names in each language (see GetMultiLanguageParameter).</summary>
        public static string ParameterName_CutOffset = "CutOffset_ParameterName";
        public static string ParameterName_Depth = "Depth_ParameterName";

        #endregion

        #region Columns and schemas

        public static string ChangeTypeOpeningFiledName = "ChangeType";
        public static string ColumnName_DamperInfoWithChanges = "DamperInfoWithChanges";

        public static string Mapping_SchemaName = "PelreLia_DamperMapping";
        public static string Mapping_FieldName = "DamperMapping";
        public static string Mapping_Documentation = "The fire dampers mapped to the duct types.";
        public static string Mapping_Persistance_GUID = "5B0E6E2A-4C61-4F0F-9D7B-3C2E8E1A7D44";

        #endregion

        #region Categories

        /// <summary>The host categories openings are cut in: walls, floors, ceilings, roofs, structural framing and columns.</summary>
        public static List<int> PredefinedHostCategoriesToCutList = new List<int>
        {
            (int)BuiltInCategory.OST_Walls, (int)BuiltInCategory.OST_Floors, (int)BuiltInCategory.OST_Ceilings, (int)BuiltInCategory.OST_Roofs,
            (int)BuiltInCategory.OST_StructuralFraming, (int)BuiltInCategory.OST_StructuralColumns
        };

        /// <summary>The categories that cut: pipes, ducts, flexible ducts, cable trays and conduits.</summary>
        public static HashSet<int> predefinedCategoriesCutting = new HashSet<int>
        {
            (int)BuiltInCategory.OST_PipeCurves, (int)BuiltInCategory.OST_DuctCurves, (int)BuiltInCategory.OST_FlexDuctCurves,
            (int)BuiltInCategory.OST_CableTray, (int)BuiltInCategory.OST_Conduit
        };

        /// <summary>The category of the openings (generic models).</summary>
        public static HashSet<int> openingCategories = new HashSet<int> { (int)BuiltInCategory.OST_GenericModel };

        /// <summary>The category of the fire dampers (duct accessories).</summary>
        public static HashSet<int> DamperCategories = new HashSet<int> { (int)BuiltInCategory.OST_DuctAccessory };

        /// <summary>The parameters read from the elements of an IFC model, which carry no Revit family data.</summary>
        public static List<BuiltInParameter> builtinForReadElements = new List<BuiltInParameter>
        {
            BuiltInParameter.RBS_SYSTEM_NAME_PARAM, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, BuiltInParameter.RBS_CALCULATED_SIZE,
            BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE, BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS
        };

        public static HashSet<int> PredefinedHostCategoriesToCut()
        {
            return new HashSet<int>(PredefinedHostCategoriesToCutList);
        }

        /// <summary>The column categories among the hosts, which are cut through their location line.</summary>
        public static HashSet<int> predefinedColumnCategoriesToCut()
        {
            return new HashSet<int> { (int)BuiltInCategory.OST_StructuralColumns };
        }

        #endregion

        /// <summary>Why a crossing gets no opening.</summary>
        public enum ExcludeReason
        {
            None,
            IntersectingCylindrical,
            IntersectionNotFoundForLocationLine,
            NotSupportedHost,
            ParallelToLocationLine,
            HostIsFaceWall,
            IntersectingIntersectingRuledFace,
            IntersectingHorizontalHostNotVertical,
            OpeingIsToSmallByConfiguration,
            CoordinatesParametersEmpty,
            CantCreateOpeningFromPoints,
            LocationLine_Colinear,
            CurvedBeam,
            BeamLocationOrOrientation,
            CurvedWall,
            Not_Valid_Construction_Element
        }
    }
}
