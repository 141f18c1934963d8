using System;
using TeldaNex.Global;

namespace Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// The parameter groups a grouping needs.
    /// </summary>
    public class GroupUtils
    {
        /// <summary>The groups (Common always) that the selected fields belong to, as the filter's fields name them.</summary>
        public static ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected filterSelected, ElementFilter filter)
        {
            ElementFieldGroups groups = ElementFieldGroups.Common;
            foreach (string fieldName in filterSelected.Fields)
            {
                Field field = filter.GetField(fieldName);
                if (field == null)
                {
                    continue;
                }
                foreach (string groupName in field.GroupCollection)
                {
                    ElementFieldGroups group;
                    if (Enum.TryParse(groupName, out group))
                    {
                        groups |= group;
                    }
                }
            }
            return groups;
        }
    }
}
