using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// The columns of the browser's table: the element's grouping fields (ElementInfoCS) and its parameters.
    /// </summary>
    public class ElementsToDataTable
    {
        /// <summary>The grouping fields, as the rows' builders fill them from the ElementInfoCS.</summary>
        public static readonly string[] GroupingColumns =
        {
            "Type", "Category", "Phase", "Family", "Type Mark", "Level", "Department", "Room Name", "Room Number", "Functionality",
            "Host Category", "Host Family", "Host Type", "Host Mark", "Host Type Mark", "Host Keynote", "Host Comments", "Host ID",
            "Host Type Description", "Host Type Fire Rating", "Host Type Assembly Code", "Host Type Assembly Description", "Host Type Manufacturer",
            "System Name", "System Type", "Space Name", "Space Number", "Zone Name",
            "Assembly Category", "Assembly ID", "Assembly Mark", "Assembly Family", "Assembly Type", "BID_Keynote", "BID_Phase"
        };

        /// <summary>With add, makes the grouping fields known among the parameters (as text), so that they can be chosen as columns.</summary>
        public static void AddBIDGroupingParameters(Dictionary<string, ParameterInfo> allParameters, bool add)
        {
            if (!add)
            {
                return;
            }
            foreach (string name in GroupingColumns)
            {
                if (!allParameters.ContainsKey(name))
                {
                    allParameters.Add(name, new ParameterInfo { Name = name, StorageType = StorageType.String });
                }
            }
        }

        /// <summary>Adds the grouping fields' columns (the element's document and id, its nesting level) where missing.</summary>
        public static void AddGroupingColumns(DataTable table)
        {
            AddColumn(table, "Document", typeof(object));
            AddColumn(table, "Id", typeof(object));
            AddColumn(table, "NestLevel", typeof(int));
            foreach (string name in GroupingColumns)
            {
                AddColumn(table, name, typeof(string));
            }
        }

        /// <summary>Adds a column for each parameter that has none yet, of the type its values take.</summary>
        public static void AddCoumnsByAllParameters(Dictionary<string, ParameterInfo> allParameters, DataTable table)
        {
            foreach (ParameterInfo parameter in allParameters.Values)
            {
                AddColumn(table, parameter.Name, GetColumnTypeFromParameterStorageType(parameter.StorageType, parameter.ParameterType));
            }
        }

        /// <summary>The type of a parameter's column: numbers as double, yes/no as bool, integers as int, the rest (text, element names) as string.</summary>
        public static Type GetColumnTypeFromParameterStorageType(StorageType storageType, ParameterType parameterType)
        {
            switch (storageType)
            {
                case StorageType.Double:
                    return typeof(double);
                case StorageType.Integer:
                    return parameterType == ParameterType.YesNo ? typeof(bool) : typeof(int);
                default:
                    return typeof(string);
            }
        }

        private static void AddColumn(DataTable table, string name, Type type)
        {
            if (!string.IsNullOrEmpty(name) && !table.Columns.Contains(name))
            {
                table.Columns.Add(name, type);
            }
        }
    }
}
