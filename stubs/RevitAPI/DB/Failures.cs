// Stand-in for Autodesk Revit's API: the failure-processing types that a transaction hands its warnings to.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit, WaitForUserInput }

    public enum FailureResolutionType { Invalid, Default, DeleteElements, DetachElements, SkipElements, FixElements }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;
        private readonly string _description;
        private readonly ICollection<ElementId> _failingElementIds;

        public FailureMessageAccessor(FailureSeverity severity, string description, ICollection<ElementId> failingElementIds = null)
        {
            _severity = severity;
            _description = description;
            _failingElementIds = failingElementIds ?? new List<ElementId>();
        }

        public FailureSeverity GetSeverity() { return _severity; }
        public string GetDescriptionText() { return _description; }
        public ICollection<ElementId> GetFailingElementIds() { return _failingElementIds; }
        internal List<FailureResolutionType> AttemptedResolutions { get; } = new List<FailureResolutionType>();
    }

    /// <summary>Stand-in: the failures a transaction collected, as its failures preprocessor sees them.</summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            _messages = messages.ToList();
        }

        public IList<FailureMessageAccessor> GetFailureMessages() { return _messages.ToList(); }
        public IList<FailureResolutionType> GetAttemptedResolutionTypes(FailureMessageAccessor failure) { return failure.AttemptedResolutions.ToList(); }
        public void DeleteWarning(FailureMessageAccessor failure) { _messages.Remove(failure); }
        public void ResolveFailure(FailureMessageAccessor failure) { failure.AttemptedResolutions.Add(FailureResolutionType.Default); }
    }
}
