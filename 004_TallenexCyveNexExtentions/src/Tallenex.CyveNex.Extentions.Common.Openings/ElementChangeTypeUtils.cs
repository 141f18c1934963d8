using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify3.Classes;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// Which comparison results are changes to process, and the tree nodes (grouped by change type) that hold them.
    /// </summary>
    public static class ElementChangeTypeUtils
    {
        private static readonly HashSet<ElementChangeType> OpeningChanges = new HashSet<ElementChangeType>
        {
            ElementChangeType.ChangeCutOffset, ElementChangeType.ChangeDimensions, ElementChangeType.ChangeForm, ElementChangeType.ChangePosition,
            ElementChangeType.ChangeTypeId, ElementChangeType.DimensionChanged, ElementChangeType.ElementFormChanged, ElementChangeType.HostChange,
            ElementChangeType.InsulationChanged, ElementChangeType.LocationOffsetChanged, ElementChangeType.LocationPointChanged, ElementChangeType.MOVEd,
            ElementChangeType.PositionChange, ElementChangeType.TypeChange, ElementChangeType.SubOpeningsChanged, ElementChangeType.DeletedOpening
        };

        /// <summary>What a crossing joined into an opening can differ in from the crossing read now.</summary>
        private static readonly HashSet<ElementChangeType> JoinedChanges = new HashSet<ElementChangeType>
        {
            ElementChangeType.OffsetDiff, ElementChangeType.SizeDiff, ElementChangeType.InsullationThicknessDiff, ElementChangeType.Location,
            ElementChangeType.InvalidElementsType, ElementChangeType.HostChange, ElementChangeType.IgnoredPipeNotFound
        };

        private static readonly ElementChangeType[] DamperChanges = { ElementChangeType.PositionChange, ElementChangeType.Size2Change, ElementChangeType.TypeChange };

        /// <summary>The captions of the tree nodes of changed openings and of dampers to update.</summary>
        public static readonly List<string> NodesWithChanges = OpeningChanges.Select(GetName).ToList();
        public static readonly List<string> NodesWithChangesForDampers = DamperChanges.Select(GetName).ToList();

        /// <summary>Whether the saved opening was found changed (moved, resized, reshaped, rehosted, its crossings or element deleted), so that it needs updating.</summary>
        public static bool IsChangedChangeType(ElementChangeType changeType)
        {
            return OpeningChanges.Contains(changeType);
        }

        /// <summary>Whether a crossing a joined opening was made of differs from the crossing read now.</summary>
        public static bool IsChangedChangeTypeJoined(ElementChangeType changeType)
        {
            return JoinedChanges.Contains(changeType);
        }

        /// <summary>The caption of the change type in the tree.</summary>
        public static string GetName(ElementChangeType changeType)
        {
            return changeType.ToString();
        }

        /// <summary>The caption of the change type in the dampers' tree: a crossing without a damper yet is a new damper.</summary>
        public static string GetNameForDamper(ElementChangeType changeType)
        {
            return changeType == ElementChangeType.New ? Mui.Localization.GetString("treeViewElementNewDamper") : GetName(changeType);
        }

        /// <summary>The look of the change type's node: changes to process (of openings or dampers) stand out in red.</summary>
        public static TreeViewNodeStyle GetTreeViewNodeStyle(ElementChangeType changeType)
        {
            return new TreeViewNodeStyle { ForeColor = IsChangedChangeType(changeType) || DamperChanges.Contains(changeType) ? Color.Red : Color.Empty };
        }
    }
}
