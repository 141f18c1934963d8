// Stand-in for Autodesk Revit's API: the failure-processing types that a transaction hands its warnings to.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit, WaitForUserInput }

    public enum FailureResolutionType { Invalid, Default, DeleteElements, DetachElements, SkipElements, FixElements }

    /// <summary>Stand-in: the id of a kind of failure (a GuidEnum in Revit), equal by its Guid.</summary>
    public class FailureDefinitionId
    {
        public FailureDefinitionId(System.Guid guid) { Guid = guid; }
        public System.Guid Guid { get; }
        public override bool Equals(object obj) { return obj is FailureDefinitionId other && other.Guid == Guid; }
        public override int GetHashCode() { return Guid.GetHashCode(); }
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) { return Equals(a, b); }
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) { return !Equals(a, b); }
    }

    /// <summary>Stand-in: Revit's built-in failures, of them the cut failures.</summary>
    public static class BuiltInFailures
    {
        public static class CutFailures
        {
            public static FailureDefinitionId CannotCutGeometry { get; } = Id(1);
            public static FailureDefinitionId CantCutHostWithInstance { get; } = Id(2);
            public static FailureDefinitionId CannotCutInstanceOut { get; } = Id(3);
            public static FailureDefinitionId CannotCutInstanceOutError { get; } = Id(4);
            public static FailureDefinitionId CannotCutInstanceOutGen { get; } = Id(5);
            public static FailureDefinitionId CannotCutInstanceOutGenError { get; } = Id(6);
            public static FailureDefinitionId CannotCutInstanceOutGenWarn { get; } = Id(7);
            public static FailureDefinitionId CannotCutInstanceOutWarn { get; } = Id(8);
            public static FailureDefinitionId CutoutNotCuttingAnything { get; } = Id(9);
            public static FailureDefinitionId HostCutoutForInsertionFailure { get; } = Id(10);

            private static FailureDefinitionId Id(int n) { return new FailureDefinitionId(new System.Guid(n, 0, 0, new byte[8])); }
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;
        private readonly string _description;
        private readonly ICollection<ElementId> _failingElementIds;
        private readonly FailureDefinitionId _failureDefinitionId;

        public FailureMessageAccessor(FailureSeverity severity, string description, ICollection<ElementId> failingElementIds = null, FailureDefinitionId failureDefinitionId = null)
        {
            _severity = severity;
            _description = description;
            _failingElementIds = failingElementIds ?? new List<ElementId>();
            _failureDefinitionId = failureDefinitionId;
        }

        public FailureDefinitionId GetFailureDefinitionId() { return _failureDefinitionId; }

        public FailureSeverity GetSeverity() { return _severity; }
        public string GetDescriptionText() { return _description; }
        public ICollection<ElementId> GetFailingElementIds() { return _failingElementIds; }
        internal List<FailureResolutionType> AttemptedResolutions { get; } = new List<FailureResolutionType>();
    }

    /// <summary>Stand-in: the failures a transaction collected, as its failures preprocessor sees them.</summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;
        private readonly string _transactionName;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages, string transactionName = "")
        {
            _messages = messages.ToList();
            _transactionName = transactionName;
        }

        public string GetTransactionName() { return _transactionName; }

        public IList<FailureMessageAccessor> GetFailureMessages() { return _messages.ToList(); }
        public IList<FailureResolutionType> GetAttemptedResolutionTypes(FailureMessageAccessor failure) { return failure.AttemptedResolutions.ToList(); }
        /// <summary>
        /// Any message is removed here, errors included, whereas Revit's DeleteWarning accepts only
        /// warnings.
        /// </summary>
        public void DeleteWarning(FailureMessageAccessor failure) { _messages.Remove(failure); }
        /// <summary>
        /// This only records a Default resolution and changes no element, whereas Revit applies the
        /// failure's resolution, which can delete or alter elements.
        /// </summary>
        public void ResolveFailure(FailureMessageAccessor failure) { failure.AttemptedResolutions.Add(FailureResolutionType.Default); }
    }
}
