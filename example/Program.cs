// Does the host's part: builds host geometry with the stand-in geometry library and calls
// ConvertDynamo as the visual-programming host would.
using System;
using PrimitiveGeometry;
using PrimitiveGeometry.DynamoConverter;
using Dyn = Autodesk.DesignScript.Geometry;

// A line along X from the origin to (1,0,0).
var line = Dyn.Line.ByStartPointEndPoint(Dyn.Point.ByCoordinates(0, 0, 0), Dyn.Point.ByCoordinates(1, 0, 0));
// Starts where the line ends; the points lie on the circle of radius 1 about (2,0,0).
var arc = Dyn.Arc.ByThreePoints(Dyn.Point.ByCoordinates(1, 0, 0), Dyn.Point.ByCoordinates(2, 1, 0), Dyn.Point.ByCoordinates(3, 0, 0));
// Open, so two lines are built and none closes back to the origin.
var lines = Dyn.PolyCurve.ByPoints(new[] { Dyn.Point.ByCoordinates(0, 0, 0), Dyn.Point.ByCoordinates(1, 0, 0), Dyn.Point.ByCoordinates(1, 1, 0) }, false);
var lineAndArc = Dyn.PolyCurve.ByJoinedCurves(new Dyn.Curve[] { line, arc }, 0.001, false, 0);

foreach (var geometry in new Dyn.Geometry[] { line, arc, lines, lineAndArc })
{
    string json = ConvertDynamo.SerializeToJson(geometry);
    Console.WriteLine($"{geometry.GetType().Name} to JSON: {json}");
    // Returned as object; the cast below throws unless it is host geometry.
    object back = ConvertDynamo.DeserializeFromJson(json);
    Console.WriteLine($"  read back as {back.GetType().Name}: {ConvertDynamo.SerializeToJson((Dyn.Geometry)back)}");
}

// Host PolyCurve to primitive to property set and back the same way; the result is typed as a
// PolyCurve.
var property = HFDMCore.ConvertToProperty(ConvertDynamo.ToPrimitive(lineAndArc));
Dyn.PolyCurve result = ConvertDynamo.FromPrimitive(HFDMCore.ConvertToPrimitive(property));
Console.WriteLine($"{lineAndArc.GetType().Name} through a property set of {string.Join(", ", property.GetIds())}, back as {result.GetType().Name}:");
foreach (var curve in result.Curves())
{
    Console.WriteLine($"  {curve.GetType().Name} from ({curve.StartPoint.X}, {curve.StartPoint.Y}, {curve.StartPoint.Z}) to ({curve.EndPoint.X}, {curve.EndPoint.Y}, {curve.EndPoint.Z})");
}
