// Stand-in for Autodesk Revit's API: dynamic model updaters, their registry and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid val) { Guid = val; }
        public Guid Guid { get; }
        public Guid GetGUID() { return Guid; }
    }

    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid updaterGuid) { AddInId = addInId; Guid = updaterGuid; }
        public AddInId AddInId { get; }
        public Guid Guid { get; }
        public Guid GetGUID() { return Guid; }
        public override bool Equals(object obj) { return obj is UpdaterId other && other.Guid == Guid; }
        public override int GetHashCode() { return Guid.GetHashCode(); }
    }

    public enum ChangePriority { FloorsRoofsStructuralWalls, DoorsOpeningsWindows, MEPAccessoriesFittingsSegmentsWires, MEPFixtures, MEPSystems, GridsLevelsReferencePlanes, Views, Annotations, Structure, MassingAndRooms, FreeFormElements, RoofsAndFloors }

    public class ChangeType
    {
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    /// <summary>Stand-in: the elements a committed transaction added, deleted and modified, as the host hands them to an updater.</summary>
    public class UpdaterData
    {
        private readonly ICollection<ElementId> _added, _deleted, _modified;

        public UpdaterData(ICollection<ElementId> added, ICollection<ElementId> deleted, ICollection<ElementId> modified)
        {
            _added = added;
            _deleted = deleted;
            _modified = modified;
        }

        public ICollection<ElementId> GetAddedElementIds() { return _added.ToList(); }
        public ICollection<ElementId> GetDeletedElementIds() { return _deleted.ToList(); }
        public ICollection<ElementId> GetModifiedElementIds() { return _modified.ToList(); }
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly List<ElementId> _categoryIds;
        private readonly bool _inverted;
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) { _categoryIds = categoryIds.ToList(); _inverted = inverted; }
        public override bool PassesElement(Element element) { return (element.Category != null && _categoryIds.Contains(element.Category.Id)) != _inverted; }
    }

    /// <summary>Stand-in: the session's registered updaters and, for each, the triggers (document, filter) that select its elements.</summary>
    public static class UpdaterRegistry
    {
        private static readonly Dictionary<UpdaterId, IUpdater> Updaters = new Dictionary<UpdaterId, IUpdater>();
        private static readonly Dictionary<UpdaterId, List<Tuple<Document, ElementFilter>>> Triggers = new Dictionary<UpdaterId, List<Tuple<Document, ElementFilter>>>();

        public static bool IsUpdaterRegistered(UpdaterId id) { return Updaters.ContainsKey(id); }

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            if (IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                throw new Exceptions.ArgumentException("The updater is already registered.");
            }
            Updaters[updater.GetUpdaterId()] = updater;
            Triggers[updater.GetUpdaterId()] = new List<Tuple<Document, ElementFilter>>();
        }

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change)
        {
            // The change type is not stored, so a trigger keeps only its document and filter,
            // whereas Revit fires an updater only for the kind of change its trigger names.
            Triggers[id].Add(Tuple.Create(document, filter));
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            Updaters.Remove(id);
            Triggers.Remove(id);
        }
    }
}
