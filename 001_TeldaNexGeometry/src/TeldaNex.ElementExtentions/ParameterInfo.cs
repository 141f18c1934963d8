/*
 * Captures a Revit parameter as plain data (name, storage and parameter type, built-in id, and
 * value as text) so it can be listed and compared apart from its element. The Parameter
 * constructor does the reading, ClonePi copies every field into another instance, and the
 * GetFromList overloads find the matching entry in a list, by built-in id when there is one and by
 * name otherwise.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.ElementExtentions
{
    /// <summary>
    /// A parameter's name, id, kind and value (as text, a double in its display unit), kept apart from its element.
    /// </summary>
    public class ParameterInfo : ParameterInfoBase
    {
        public string Name;
        public string Value;
        /// <summary>
        /// Stays -1 unless the parameter is built in; then it holds the BuiltInParameter value.
        /// </summary>
        public int ParameterId = -1;
        public bool HasValue;
        public bool IsBuiltinParameter;
        public bool IsInstance;
        public StorageType StorageType;
        public ParameterType ParameterType;
        /// <summary>
        /// Set only for double parameters; otherwise it stays DUT_UNDEFINED.
        /// </summary>
        public DisplayUnitType DisplayUnitType = DisplayUnitType.DUT_UNDEFINED;

        #region constructor

        public ParameterInfo()
        {
        }

        /// <summary>
        /// Describes a parameter by name and storage only, with no value or built-in id.
        /// </summary>
        public ParameterInfo(string name, StorageType storageType)
        {
            Name = name;
            StorageType = storageType;
        }

        public ParameterInfo(Parameter parameter, bool isInstance)
        {
            Name = parameter.Definition.Name;
            IsInstance = isInstance;
            StorageType = parameter.StorageType;
            ParameterType = parameter.Definition.ParameterType;
            HasValue = parameter.HasValue;
            // Shared and project parameters have BuiltInParameter INVALID here, so BuiltinParam
            // stays INVALID and ParameterId stays -1.
            if (parameter.Definition is InternalDefinition definition && definition.BuiltInParameter != BuiltInParameter.INVALID)
            {
                IsBuiltinParameter = true;
                BuiltinParam = definition.BuiltInParameter;
                ParameterId = (int)definition.BuiltInParameter;
            }
            if (StorageType == StorageType.Double)
            {
                DisplayUnitType = parameter.DisplayUnitType;
                // The value is converted from internal units to the display unit and written with
                // invariant culture, so the decimal mark is always a point; for example, 1.0 foot
                // internally shown in millimetres gives "304.8".
                Value = UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), DisplayUnitType).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Text parameters give their raw string, which may be null; others give their
                // formatted value string.
                Value = StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
            }
        }

        #endregion

        /// <summary>
        /// Copies this parameter info into target.
        /// </summary>
        public void ClonePi(ParameterInfo target)
        {
            // Every field, including BuiltinParam from the base class, is copied, so target ends
            // up describing the same parameter.
            target.Name = Name;
            target.Value = Value;
            target.ParameterId = ParameterId;
            target.HasValue = HasValue;
            target.IsBuiltinParameter = IsBuiltinParameter;
            target.IsInstance = IsInstance;
            target.StorageType = StorageType;
            target.ParameterType = ParameterType;
            target.DisplayUnitType = DisplayUnitType;
            target.BuiltinParam = BuiltinParam;
        }

        #region Find

        /// <summary>
        /// The parameter of the list that is the same parameter as pi: the same built-in id, or the same name for others.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, ParameterInfo pi)
        {
            // Built-in parameters are matched by id; those with BuiltinParam INVALID, such as
            // shared ones, are matched by name.
            return pi.BuiltinParam != BuiltInParameter.INVALID ? GetFromList(list, pi.BuiltinParam) : GetFromList(list, pi.Name);
        }

        public static ParameterInfo GetFromList(List<ParameterInfo> list, string name)
        {
            // A null list gives null, null entries are skipped, and on duplicate names the first
            // entry wins.
            return list?.FirstOrDefault(p => p != null && p.Name == name);
        }

        public static ParameterInfo GetFromList(List<ParameterInfo> list, BuiltInParameter builtinParam)
        {
            // Passing INVALID matches the first entry that is not a built-in parameter.
            return list?.FirstOrDefault(p => p != null && p.BuiltinParam == builtinParam);
        }

        #endregion
    }
}
