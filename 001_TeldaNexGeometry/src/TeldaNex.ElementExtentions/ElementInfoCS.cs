/*
 * Collects, for one Revit element, the text fields that element browsers show, read once into
 * public fields so they can be displayed without going back to the model. The constructor fills in
 * the identity, category and family/type, and with initFull goes on to InitalizeFieldsByGroups,
 * which reads only the groups whose flags are set; SetHost handles the host part. GetHostData and
 * ConvertElementsToElementInfoCSList build instances from elements, and the latter marks those of
 * another document read-only. Fields of groups that were not read stay null.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using TeldaNex.ElementUtils;
using TeldaNex.Global;

namespace TeldaNex.ElementExtentions
{
    /// <summary>
    /// An element with the fields the element browsers show: its family and type, level and phase, room, MEP system and space,
    /// host and assembly.
    /// </summary>
    public class ElementInfoCS
    {
        public Element Element;
        public Document Document;
        public ElementId Id;
        /// <summary>
        /// The plain integer form of Id.
        /// </summary>
        public int id;
        public string Category;
        /// <summary>
        /// Stays INVALID when the element has no category.
        /// </summary>
        public BuiltInCategory BuiltInCategory = BuiltInCategory.INVALID;
        public string Family;
        public string Type;
        /// <summary>
        /// Family, type, category and document title joined into one key; see the constructor for
        /// an example.
        /// </summary>
        public string FamilyAndTypeAndCategoryAndDocument;
        public string Level;
        public string Phase;
        public string TypeMark;
        public string BID_Keynote;
        public string BID_Phase;
        public string Department;
        public string RoomName;
        public string RoomNumber;
        public string Functionality;
        public string SystemName;
        public string SystemType;
        public string SpaceName;
        public string SpaceNumber;
        public string ZoneName;
        /// <summary>
        /// Null when the element is not a family instance, has no host, or the host could not be
        /// found again.
        /// </summary>
        public Element HostElement;
        public string HostID;
        public string HostCategory;
        public string HostFamily;
        public string HostType;
        public string HostMark;
        public string HostComments;
        public string HostTypeMark;
        public string HostTypeKeyNote;
        public string HostTypeDescription;
        public string HostTypeFireRating;
        public string HostTypeAssemblyCode;
        public string HostTypeAssemblyDescription;
        public string HostTypeManufacturer;
        public string AssemblyID;
        public string AssemblyCategory;
        public string AssemblyFamily;
        public string AssemblyType;
        public string AssemblyMark;
        /// <summary>
        /// Set by InitalizeFieldsByGroups and, for elements of another document, by
        /// ConvertElementsToElementInfoCSList.
        /// </summary>
        public bool ReadOnly;
        public ConnectorProfileType connectorProfileType = ConnectorProfileType.Invalid;

        #region constructor

        /// <summary>
        /// Leaves every field at its default: null strings and INVALID categories.
        /// </summary>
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
                // The category's id as an integer is cast straight to the enum.
                BuiltInCategory = (BuiltInCategory)element.Category.Id.IntegerValue;
            }
            // Space and the "family: type" string come back too; only the latter is used, for the
            // key below.
            ElementInfoUtils.GetFamilyAndTypeInfo(element, out Family, out Type, out string familyAndType, out Space space);
            // For example, "Basic Wall: Generic 200" in category "Walls" of document "Project1"
            // gives "Basic Wall: Generic 200;Walls;Project1"; a null Category leaves an empty part
            // between the semicolons.
            FamilyAndTypeAndCategoryAndDocument = familyAndType + ";" + Category + ";" + Document.Title;
            if (initFull)
            {
                // With no documents, an invalid host is not searched for elsewhere; the
                // Architectural and Assembly groups are not read here, so room and assembly fields
                // stay null.
                InitalizeFieldsByGroups(element, null, false, ElementFieldGroups.Common | ElementFieldGroups.Mechanical | ElementFieldGroups.Host);
            }
        }

        #endregion

        /// <summary>
        /// Reads the fields of the groups: Common the level, phase, type mark and BID parameters, Architectural the room,
        /// Mechanical the system and space, Host the element that hosts it (looked for in documents as well as in the element's
        /// own document), Assembly the assembly the element belongs to.
        /// </summary>
        public void InitalizeFieldsByGroups(Element element, List<Document> documents, bool readOnly, ElementFieldGroups groups)
        {
            // Overwrites any earlier ReadOnly, so a caller that wants a different value must set
            // it after this call.
            ReadOnly = readOnly;
            if (groups.HasFlag(ElementFieldGroups.Common))
            {
                // LevelUtils.GetLevel gives null when the element has no level, and the ?. then
                // leaves Level null.
                Level = LevelUtils.GetLevel(element)?.Name;
                Phase = ParameterUtils.GetParameterValueString(element, BuiltInParameter.PHASE_CREATED);
                // The type mark lives on the element's type, not on the instance.
                TypeMark = ParameterUtils.GetParameterValueString(ElementInfoUtils.GetObjectTypeAsElement(element), BuiltInParameter.ALL_MODEL_TYPE_MARK);
                // These are looked up by name and stay null when the element has no such
                // parameter.
                BID_Keynote = ParameterUtils.GetParameter(element, "BID_Keynote")?.AsString();
                BID_Phase = ParameterUtils.GetParameter(element, "BID_Phase")?.AsString();
            }
            if (groups.HasFlag(ElementFieldGroups.Architectural))
            {
                // Only family instances have a room; for other elements room is null.
                Room room = (element as FamilyInstance)?.Room;
                RoomName = ParameterUtils.GetParameterValueString(room, BuiltInParameter.ROOM_NAME);
                RoomNumber = ParameterUtils.GetParameterValueString(room, BuiltInParameter.ROOM_NUMBER);
                Department = ParameterUtils.GetParameterValueString(room, BuiltInParameter.ROOM_DEPARTMENT);
                Functionality = ParameterUtils.GetParameterValueString(room, BuiltInParameter.ROOM_OCCUPANCY);
            }
            if (groups.HasFlag(ElementFieldGroups.Mechanical))
            {
                SystemName = ParameterUtils.GetParameterValueString(element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
                // The name of the duct or piping system type, else the system classification, else
                // an empty string.
                SystemType = ElementInfoUtils.GetSystemTypeName(element);
                Space space = (element as FamilyInstance)?.Space;
                SpaceName = ParameterUtils.GetParameterValueString(space, BuiltInParameter.ROOM_NAME);
                SpaceNumber = ParameterUtils.GetParameterValueString(space, BuiltInParameter.ROOM_NUMBER);
                ZoneName = ParameterUtils.GetParameterValueString(space, BuiltInParameter.SPACE_ZONE_NAME);
            }
            if (groups.HasFlag(ElementFieldGroups.Assembly))
            {
                // Looks up the assembly by the element's AssemblyInstanceId; when it finds none,
                // every assembly field stays null.
                Element assembly = element.Document.GetElement(element.AssemblyInstanceId);
                if (assembly != null)
                {
                    AssemblyID = assembly.UniqueId;
                    AssemblyCategory = assembly.Category?.Name;
                    AssemblyMark = ParameterUtils.GetParameterValueString(assembly, BuiltInParameter.ALL_MODEL_MARK);
                    // Only the family and type names are kept; the joined string and the space are
                    // discarded.
                    ElementInfoUtils.GetFamilyAndTypeInfo(assembly, out AssemblyFamily, out AssemblyType, out string familyAndType, out Space space);
                }
            }
            if (groups.HasFlag(ElementFieldGroups.Host))
            {
                Element host = (element as FamilyInstance)?.Host;
                // A host that is no longer a valid object is looked up again by its unique id in
                // the given documents.
                if (host != null && documents != null && !host.IsValidObject)
                {
                    // The first document that holds the id wins; if none holds it, host becomes
                    // null.
                    host = documents.Select(d => d.GetElement(host.UniqueId)).FirstOrDefault(e => e != null);
                }
                SetHost(host);
            }
        }

        /// <summary>
        /// Fills HostElement and the host fields; with a null host only HostElement is cleared and
        /// the other host fields keep their values.
        /// </summary>
        private void SetHost(Element host)
        {
            HostElement = host;
            if (host != null)
            {
                HostID = host.UniqueId;
                HostCategory = host.Category?.Name;
                ElementInfoUtils.GetFamilyAndTypeInfo(host, out HostFamily, out HostType, out string familyAndType, out Space space);
                HostMark = ParameterUtils.GetParameterValueString(host, BuiltInParameter.ALL_MODEL_MARK);
                HostComments = ParameterUtils.GetParameterValueString(host, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                // The type-level host fields below are read from the host's type rather than from
                // the host.
                Element hostType = ElementInfoUtils.GetObjectTypeAsElement(host);
                HostTypeMark = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
                HostTypeKeyNote = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.KEYNOTE_PARAM);
                HostTypeDescription = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.ALL_MODEL_DESCRIPTION);
                HostTypeFireRating = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.FIRE_RATING);
                HostTypeAssemblyCode = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.UNIFORMAT_CODE);
                HostTypeAssemblyDescription = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.UNIFORMAT_DESCRIPTION);
                HostTypeManufacturer = ParameterUtils.GetParameterValueString(hostType, BuiltInParameter.ALL_MODEL_MANUFACTURER);
            }
        }

        /// <summary>
        /// The element (an opening) with the data of the element that hosts it.
        /// </summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            // Without initFull, only the Host group is read, so Level, system and the other fields
            // stay null.
            ElementInfoCS info = new ElementInfoCS(element, false);
            info.InitalizeFieldsByGroups(element, null, false, ElementFieldGroups.Host);
            return info;
        }

        /// <summary>
        /// The elements as element infos; those of other documents than doc (linked ones) read-only.
        /// </summary>
        public static List<ElementInfoCS> ConvertElementsToElementInfoCSList(Document doc, List<Element> elements, bool initFull)
        {
            // Null elements are dropped; the initializer runs after the constructor, so its
            // ReadOnly replaces the false that InitalizeFieldsByGroups set.
            return elements.Where(e => e != null).Select(e => new ElementInfoCS(e, initFull) { ReadOnly = e.Document != doc }).ToList();
        }
    }
}
