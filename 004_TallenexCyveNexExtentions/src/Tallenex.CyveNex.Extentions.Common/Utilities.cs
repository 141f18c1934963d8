using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Tallenex.CyveNex.Extentions.InsertElements.InsertElements;
using TeldaNex.Geometry;
using TeldaNex.MepUtils;

namespace Tallenex.CyveNex.Extentions.Common
{
    /// <summary>
    /// Inserting duct accessories (fire dampers) in MEP curves and moving them along.
    /// </summary>
    public class Utilities
    {
        private const double Tolerance = 0.001;

        /// <summary>
        /// Places an accessory of the symbol in the MEP curve at the point, turned along it and sized as it is, breaks the curve there
        /// and joins both parts to the accessory's ends; splitedMepCurve is the part beyond the accessory.
        /// </summary>
        public static FamilyInstance InsertAccesory(Document doc, FamilySymbol symbol, XYZ point, MEPCurve mepCurve, ref MEPCurve splitedMepCurve)
        {
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            Line line = (Line)LocationUtils.GetLocationCurveCurve(mepCurve);
            MepCurveWHVectors vectors = MepCurveWidthHeightVectors.GetMepCurveWHVectorsByPositiveDirection(mepCurve);
            FamilyInstance accessory = doc.Create.NewFamilyInstance(point, symbol, StructuralType.NonStructural);
            doc.Regenerate();
            CorrectPosition(doc, accessory, point);
            RotateAccesoryByMepCurveVectors(doc, accessory, point, vectors, line.Direction);
            ConnectorUtils.SetDimentionsByMepCurveConnector(accessory, vectors.Connector);

            splitedMepCurve = doc.GetElement(MechanicalUtils.BreakCurve(doc, mepCurve.Id, point)) as MEPCurve;
            Connector startSide = ConnectorUtils.GetConnectorNearest(accessory, line.GetEndPoint(0));
            Connector endSide = ConnectorUtils.GetConnectorNearest(accessory, line.GetEndPoint(1));
            JoinPart(mepCurve, 1, startSide);
            JoinPart(splitedMepCurve, 0, endSide);
            return accessory;
        }

        /// <summary>Moves the accessory so that the middle of its connectors lies at the point.</summary>
        public static void CorrectPosition(Document doc, FamilyInstance accessory, XYZ point)
        {
            List<Connector> connectors = ConnectorUtils.GetConnectors(accessory);
            XYZ middle = connectors.Aggregate(XYZ.Zero, (sum, c) => sum + c.Origin) / connectors.Count;
            if (!middle.IsAlmostEqualTo(point))
            {
                ElementTransformUtils.MoveElement(doc, accessory.Id, point - middle);
            }
        }

        /// <summary>
        /// Turns the accessory about the point so that its connectors lie along the direction and its width along the MEP curve's width.
        /// </summary>
        public static void RotateAccesoryByMepCurveVectors(Document doc, FamilyInstance accessory, XYZ point, MepCurveWHVectors vectors, XYZ direction)
        {
            List<Connector> connectors = ConnectorUtils.GetConnectors(accessory);
            XYZ axis = (connectors[1].Origin - connectors[0].Origin).Normalize();
            XYZ normal = axis.CrossProduct(direction);
            if (normal.IsZeroLength())
            {
                normal = axis.DotProduct(direction) > 0 ? null : VectorUtils.IsVertical(axis) ? XYZ.BasisX : axis.CrossProduct(XYZ.BasisZ);
            }
            if (normal != null)
            {
                ElementTransformUtils.RotateElement(doc, accessory.Id, Line.CreateBound(point, point + normal.Normalize()), axis.AngleTo(direction));
            }
            XYZ width = Math.Abs(accessory.HandOrientation.DotProduct(direction)) < Math.Abs(accessory.FacingOrientation.DotProduct(direction))
                ? accessory.HandOrientation : accessory.FacingOrientation;
            double angle = width.AngleOnPlaneTo(vectors.WidthVector, direction);
            if (Math.Abs(angle) > Tolerance)
            {
                ElementTransformUtils.RotateElement(doc, accessory.Id, Line.CreateBound(point, point + direction), angle);
            }
        }

        /// <summary>Whether the pipe keeps some length beyond the damper when the damper is moved, along the direction, to the point.</summary>
        public static bool CheckIfPipeWillStillHaveSomeDistanceAfterDamperMove(FamilyInstance damper, Line pipeLine, XYZ newPoint, XYZ direction)
        {
            List<Connector> connectors = ConnectorUtils.GetConnectors(damper);
            return CheckIfPipeWillStillHaveSomeDistanceAfterDamperMove(pipeLine, newPoint, direction, connectors[0].Origin.DistanceTo(connectors[1].Origin) / 2);
        }

        /// <summary>Whether the pipe's end along the direction lies farther than the distance beyond the point.</summary>
        public static bool CheckIfPipeWillStillHaveSomeDistanceAfterDamperMove(Line pipeLine, XYZ newPoint, XYZ direction, double distance2Move)
        {
            double reach = Math.Max((pipeLine.GetEndPoint(0) - newPoint).DotProduct(direction), (pipeLine.GetEndPoint(1) - newPoint).DotProduct(direction));
            return reach > distance2Move + Tolerance;
        }

        private static void JoinPart(MEPCurve part, int end, Connector accessoryConnector)
        {
            LocationCurve location = (LocationCurve)part.Location;
            location.Curve = end == 0 ? Line.CreateBound(accessoryConnector.Origin, location.Curve.GetEndPoint(1)) : Line.CreateBound(location.Curve.GetEndPoint(0), accessoryConnector.Origin);
            ConnectorUtils.GetConnectorNearest(part, accessoryConnector.Origin).ConnectTo(accessoryConnector);
        }
    }
}
