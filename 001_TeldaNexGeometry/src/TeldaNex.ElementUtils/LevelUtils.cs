using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TeldaNex.Geometry;

namespace TeldaNex.ElementUtils
{
    public class LevelUtils
    {
        private const double Tolerance = 1.0e-6;

        /// <summary>
        /// The document's levels from the lowest up.
        /// </summary>
        public static List<Level> GetDocumentLevels(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
        }

        /// <summary>
        /// The level the element is on; null when it has none.
        /// </summary>
        public static Level GetLevel(Element element)
        {
            return element.Document.GetElement(element.LevelId) as Level;
        }

        /// <summary>
        /// The level the element is on or, when it has none, the level at or below its location.
        /// </summary>
        public static Level Level(Element element)
        {
            Level level = GetLevel(element);
            if (level != null)
            {
                return level;
            }
            XYZ point = LocationUtils.GetLocationPointPoint(element) ?? LocationUtils.GetLocationCurveCurve(element)?.GetEndPoint(0);
            return point == null ? null : GetLevelByElevation(point.Z, false, element.Document, true);
        }

        /// <summary>
        /// The level of the name at the elevation; failing that, a level at the elevation, then a level of the name.
        /// </summary>
        public static Level GetLevelByElevation(List<Level> levels, double elevation, string levelName)
        {
            List<Level> atElevation = levels.Where(l => Math.Abs(l.Elevation - elevation) < Tolerance).ToList();
            return atElevation.FirstOrDefault(l => l.Name == levelName) ?? atElevation.FirstOrDefault() ?? levels.FirstOrDefault(l => l.Name == levelName);
        }

        /// <summary>
        /// The document's level at the elevation when exact; otherwise the highest level at or below it when below
        /// (the lowest level when none is), else the nearest level.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool exact, Document doc, bool below)
        {
            List<Level> levels = GetDocumentLevels(doc);
            if (exact)
            {
                return levels.FirstOrDefault(l => Math.Abs(l.Elevation - elevation) < Tolerance);
            }
            if (below)
            {
                return levels.LastOrDefault(l => l.Elevation <= elevation + Tolerance) ?? levels.FirstOrDefault();
            }
            return levels.OrderBy(l => Math.Abs(l.Elevation - elevation)).FirstOrDefault();
        }
    }
}
