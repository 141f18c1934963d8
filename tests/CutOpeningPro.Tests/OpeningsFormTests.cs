using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.CutOpeningPro.FailureHandling;
using Xunit;

namespace CutOpeningPro.Tests
{
    /// <summary>Issue 8: the openings form MODIFY2_TEST and the jobs behind it.</summary>
    public class OpeningsFormTests
    {
        /// <summary>
        /// Adding openings: warnings are deleted, a cut failure is shown once (Skip stops the next ones) and resolved so that
        /// the openings are committed; a failure of another kind is left to Revit.
        /// </summary>
        [Fact]
        public void FailureHandlingDeletesWarningsAndShowsCutFailuresUntilSkipped()
        {
            FailureHandling handling = new FailureHandling();
            FailureMessageAccessor warning = new FailureMessageAccessor(FailureSeverity.Warning, "Overlap");
            FailureMessageAccessor cut = new FailureMessageAccessor(FailureSeverity.Error, "Cannot cut.", null, BuiltInFailures.CutFailures.CutoutNotCuttingAnything);
            FailuresAccessor accessor = new FailuresAccessor(new[] { warning, cut }, "Add Openings");
            string shown = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    ErrorHandlingMessage message = Application.OpenForms.OfType<ErrorHandlingMessage>().FirstOrDefault();
                    if (message != null)
                    {
                        shown = message.labelErrorMessage.Text;
                        message.DialogResult = DialogResult.Ignore;
                    }
                };
                timer.Start();
                Assert.Equal(FailureProcessingResult.ProceedWithCommit, handling.PreprocessFailures(accessor));
            }
            Assert.StartsWith("Cannot cut.", shown);
            Assert.Equal(new[] { cut }, accessor.GetFailureMessages());
            Assert.True(handling.ignoreError);
            Assert.Equal(FailureProcessingResult.ProceedWithCommit, handling.PreprocessFailures(new FailuresAccessor(new[] { cut })));

            FailureMessageAccessor other = new FailureMessageAccessor(FailureSeverity.Error, "Other", null, new FailureDefinitionId(Guid.NewGuid()));
            Assert.Equal(FailureProcessingResult.Continue, handling.PreprocessFailures(new FailuresAccessor(new[] { other })));
        }
    }
}
