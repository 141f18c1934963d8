using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.CutOpeningPro.Common;
using Xunit;

namespace CutOpeningPro.Tests
{
    /// <summary>Issue 8 with issue 5's join job (JoinOpeningsManager comes into the build with the MODIFY2_TEST parts).</summary>
    public class OpeningsFormJoinTests
    {
        /// <summary>Joining with fewer than two openings selected: the message asks for two or more and nothing is written.</summary>
        [Fact]
        public void JoinWithFewerThanTwoOpeningsSelectedAsksForTwo()
        {
            Document doc = new Document();
            List<string> texts = Dialogs.Capture(() => new JoinOpeningsManager().JoinSelectedOpenings(doc));
            Assert.Single(texts);
            Assert.EndsWith("Please select 2 or more openings to join.", texts[0]);
        }
    }
}
