using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using TeldaNex.ElementUtils;
using TeldaNex.Global;

namespace TeldaNex.ElementExtentions
{
    /// <summary>
    /// An element with the fields the element browsers show: its family and type, level, MEP system and host.
    /// </summary>
    public class ElementInfoCS
    {
        public Element Element;
        public Document Document;
        public ElementId Id;
        public int id;
        public string Category;
        public BuiltInCategory BuiltInCategory = BuiltInCategory.INVALID;
        public string Family;
        public string Type;
        public string FamilyAndTypeAndCategoryAndDocument;
        public string Level;
        public string SystemName;
        public string SystemType;
        public Element HostElement;
        public string HostID;
        public string HostCategory;
        public string HostFamily;
        public string HostType;
        public bool ReadOnly;
        public ConnectorProfileType connectorProfileType = ConnectorProfileType.Invalid;

        #region constructor

        public ElementInfoCS()
        {
        }

        /// <summary>
        /// The element's identity, family and type; with initFull also its level, system and host.
        /// </summary>
        public ElementInfoCS(Element element, bool initFull)
        {
            Element = element;
            Document = element.Document;
            Id = element.Id;
            id = element.Id.IntegerValue;
            if (element.Category != null)
            {
                Category = element.Category.Name;
                BuiltInCategory = (BuiltInCategory)element.Category.Id.IntegerValue;
            }
            ElementInfoUtils.GetFamilyAndTypeInfo(element, out Family, out Type, out string familyAndType, out Space space);
            FamilyAndTypeAndCategoryAndDocument = familyAndType + ";" + Category + ";" + Document.Title;
            if (initFull)
            {
                InitalizeFieldsByGroups(element, null, false, ElementFieldGroups.Common | ElementFieldGroups.Mechanical | ElementFieldGroups.Host);
            }
        }

        #endregion

        /// <summary>
        /// Reads the fields of the groups: Common the level, Mechanical the system, Host the element that hosts it
        /// (looked for in documents as well as in the element's own document).
        /// </summary>
        public void InitalizeFieldsByGroups(Element element, List<Document> documents, bool readOnly, ElementFieldGroups groups)
        {
            ReadOnly = readOnly;
            if (groups.HasFlag(ElementFieldGroups.Common))
            {
                Level = LevelUtils.GetLevel(element)?.Name;
            }
            if (groups.HasFlag(ElementFieldGroups.Mechanical))
            {
                SystemName = ParameterUtils.GetParameterValueString(element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
                SystemType = ElementInfoUtils.GetSystemTypeName(element);
            }
            if (groups.HasFlag(ElementFieldGroups.Host))
            {
                Element host = (element as FamilyInstance)?.Host;
                if (host != null && documents != null && !host.IsValidObject)
                {
                    host = documents.Select(d => d.GetElement(host.UniqueId)).FirstOrDefault(e => e != null);
                }
                SetHost(host);
            }
        }

        private void SetHost(Element host)
        {
            HostElement = host;
            if (host != null)
            {
                HostID = host.UniqueId;
                HostCategory = host.Category?.Name;
                ElementInfoUtils.GetFamilyAndTypeInfo(host, out HostFamily, out HostType, out string familyAndType, out Space space);
            }
        }

        /// <summary>
        /// The element (an opening) with the data of the element that hosts it.
        /// </summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            ElementInfoCS info = new ElementInfoCS(element, false);
            info.InitalizeFieldsByGroups(element, null, false, ElementFieldGroups.Host);
            return info;
        }

        /// <summary>
        /// The elements as element infos; those of other documents than doc (linked ones) read-only.
        /// </summary>
        public static List<ElementInfoCS> ConvertElementsToElementInfoCSList(Document doc, List<Element> elements, bool initFull)
        {
            return elements.Where(e => e != null).Select(e => new ElementInfoCS(e, initFull) { ReadOnly = e.Document != doc }).ToList();
        }
    }
}
