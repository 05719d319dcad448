/*
 * Tests conversion between Dynamo host geometry and the library's primitive geometry, both through
 * JSON and directly between object models. The small builders create new host objects on every
 * call with fixed coordinates that the assertions depend on. One theory round-trips every entity
 * from HostGeometry through JSON. The facts check specific conversions: NURBS curves and surfaces,
 * polylines, mixed polycurves and ellipse arcs. The last fact checks that null, the empty Helix
 * subclass and broken input give null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PrimitiveGeometry.DynamoConverter;
using Xunit;
using Dyn = Autodesk.DesignScript.Geometry;
using Geo = PrimitiveGeometry.Geo;

namespace PrimitiveGeometry.Tests
{
    public class ConvertDynamoTests
    {
        /// <summary>
        /// Empty Curve subclass with no geometry of its own; UnconvertibleInputGivesNull expects
        /// both SerializeToJson and ToPrimitive to return null for it.
        /// </summary>
        private class Helix : Dyn.Curve
        {
        }

        private static Dyn.Point P(double x, double y, double z) => Dyn.Point.ByCoordinates(x, y, z);

        private static Dyn.Vector V(double x, double y, double z) => Dyn.Vector.ByCoordinates(x, y, z);

        private static Dyn.Plane Plane() => Dyn.Plane.ByOriginXAxisYAxis(P(1, 2, 3), V(1, 0, 0), V(0, 1, 0));

        private static Dyn.Line Line() => Dyn.Line.ByStartPointEndPoint(P(0, 0, 0), P(1, 0, 0));

        private static Dyn.Arc Arc() => Dyn.Arc.ByThreePoints(P(1, 0, 0), P(2, 1, 0), P(3, 0, 0));

        /// <summary>
        /// Degree 2 with three control points needs 3 + 2 + 1 = 6 knots; the middle weight of 0.5
        /// makes the curve rational, and ToPrimitiveAndFromPrimitiveConvertBothWays repeats these
        /// exact values.
        /// </summary>
        private static Dyn.NurbsCurve Nurbs() => Dyn.NurbsCurve.ByControlPointsWeightsKnots(new[] { P(0, 0, 0), P(1, 1, 0), P(2, 0, 0) }, new[] { 1, 0.5, 1 }, new double[] { 0, 0, 0, 1, 1, 1 }, 2);

        private static Dyn.NurbsSurface Surface()
        {
            // Builds a 3 by 4 control grid: degree 2 in u needs 3 + 2 + 1 = 6 knots and degree 3
            // in v needs 4 + 3 + 1 = 8.
            var points = new Dyn.Point[3][];
            var weights = new double[3][];
            for (int u = 0; u < 3; u++)
            {
                points[u] = new Dyn.Point[4];
                weights[u] = new double[4];
                for (int v = 0; v < 4; v++)
                {
                    points[u][v] = P(u, v, u * v);
                    // Weights run 1 to 12 with no repeats, so a swapped or transposed index
                    // changes a value; for example u = 2, v = 3 gives point (2, 3, 6) and weight
                    // 12.
                    weights[u][v] = 1 + u * 4 + v;
                }
            }
            return Dyn.NurbsSurface.ByControlPointsWeightsKnots(points, weights, new double[] { 0, 0, 0, 1, 1, 1 }, new double[] { 0, 0, 0, 0, 1, 1, 1, 1 }, 2, 3);
        }

        // Rounds every number, so values that went through trigonometry compare equal.
        private static string Rounded(string json) => Regex.Replace(json, @"-?\d+(\.\d+)?(E[-+]?\d+)?",
            m => (Math.Round(double.Parse(m.Value, CultureInfo.InvariantCulture), 6) + 0.0).ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Each entity becomes one theory case wrapped in its own object array, covering curves,
        /// solids, surfaces and also non-geometry values such as Vector, Plane and
        /// CoordinateSystem.
        /// </summary>
        public static IEnumerable<object[]> HostGeometry() => new Dyn.DesignScriptEntity[]
        {
            Arc(),
            Nurbs(),
            Surface(),
            Dyn.Circle.ByCenterPointRadiusNormal(P(1, 2, 3), 2, V(0, 0, 1)),
            Dyn.Cone.ByPointsRadii(P(0, 0, 0), P(0, 0, 5), 2, 1),
            Dyn.CoordinateSystem.ByOriginVectors(P(1, 2, 3), V(0, 1, 0), V(-1, 0, 0)),
            Dyn.Cylinder.ByPointsRadius(P(0, 0, 0), P(0, 0, 5), 2),
            Dyn.Cuboid.ByLengths(Dyn.CoordinateSystem.ByPlane(Plane()), 2, 3, 4),
            Dyn.Ellipse.ByPlaneRadii(Plane(), 1, 3),
            Dyn.EllipseArc.ByPlaneRadiiAngles(Plane(), 3, 1, 30, 90),
            Line(),
            Plane(),
            P(1, 2, 3),
            Dyn.Polygon.ByPoints(new[] { P(0, 0, 0), P(1, 0, 0), P(1, 1, 0) }),
            Dyn.Rectangle.ByWidthLength(Plane(), 2, 3),
            Dyn.Sphere.ByCenterPointRadius(P(1, 2, 3), 4),
            V(1, 2, 3),
            Dyn.PolyCurve.ByJoinedCurves(new Dyn.Curve[] { Line(), Arc() }, 0.001, false, 0),
        }.Select(g => new object[] { g });

        [Theory]
        [MemberData(nameof(HostGeometry))]
        public void JsonRoundTripGivesBackEqualHostGeometry(Dyn.DesignScriptEntity entity)
        {
            // The dynamic cast binds SerializeToJson to the entity's runtime type, not to the
            // declared DesignScriptEntity.
            string json = ConvertDynamo.SerializeToJson((dynamic)entity);
            Assert.NotNull(json);

            object back = ConvertDynamo.DeserializeFromJson(json);

            // Rounding to six places lets trigonometric noise compare equal, and adding 0.0 turns
            // a rounded -0 into 0, so -1E-17 and 0 both print as 0.
            Assert.Equal(Rounded(json), Rounded(ConvertDynamo.SerializeToJson((dynamic)back)));
            // Compares the host objects themselves through Json.NET's default serialization,
            // independent of the converter's own JSON format.
            Assert.Equal(Rounded(JsonConvert.SerializeObject(entity)), Rounded(JsonConvert.SerializeObject(back)));
        }

        [Fact]
        public void ToPrimitiveAndFromPrimitiveConvertBothWays()
        {
            Geo.Geometry nurbs = ConvertDynamo.ToPrimitive(Nurbs());
            var points = new[] { new Geo.Point(0, 0, 0), new Geo.Point(1, 1, 0), new Geo.Point(2, 0, 0) };
            // With strict set, any extra member on the converted object also fails the comparison.
            Assert.Equivalent(new Geo.NurbsCurve(points, new[] { 1, 0.5, 1 }, new double[] { 0, 0, 0, 1, 1, 1 }, 2), Assert.IsType<Geo.NurbsCurve>(nurbs), strict: true);
            Assert.Equivalent(new Geo.Vector(1, 2, 3), Assert.IsType<Geo.Vector>(ConvertDynamo.ToPrimitive(V(1, 2, 3))), strict: true);

            // Host objects are compared field by field, because the NURBS control points are only
            // checked by their X values.
            Dyn.NurbsCurve back = Assert.IsType<Dyn.NurbsCurve>(ConvertDynamo.FromPrimitive(nurbs));
            Assert.Equal(new[] { 0.0, 1, 2 }, back.ControlPoints().Select(p => p.X));
            Assert.Equal(new[] { 1, 0.5, 1 }, back.Weights());
            Assert.Equal(new double[] { 0, 0, 0, 1, 1, 1 }, back.Knots());
            Assert.Equal(2, back.Degree);
        }

        [Fact]
        public void PolyCurvesOfLinesBecomePolylines()
        {
            Dyn.Point[] points = { P(0, 0, 0), P(1, 0, 0), P(1, 1, 0) };

            // An open PolyCurve and a closed Polygon made only of lines both become a Polyline;
            // the closed one still lists three points and sets Closed, without repeating the first
            // point.
            var open = Assert.IsType<Geo.Polyline>(ConvertDynamo.ToPrimitive(Dyn.PolyCurve.ByPoints(points, false)));
            var closed = Assert.IsType<Geo.Polyline>(ConvertDynamo.ToPrimitive(Dyn.Polygon.ByPoints(points)));

            Assert.False(open.Closed);
            Assert.Equal(new[] { 0.0, 1, 1 }, open.Points.Select(p => p.X));
            Assert.True(closed.Closed);
            Assert.Equal(new[] { 0.0, 1, 1 }, closed.Points.Select(p => p.X));
        }

        [Fact]
        public void PolyCurveKeepsLinesAndArcsAndRefusesOtherSegments()
        {
            // Line and arc segments keep their types and order.
            var mixed = Assert.IsType<Geo.PolyCurve>(ConvertDynamo.ToPrimitive(Dyn.PolyCurve.ByJoinedCurves(new Dyn.Curve[] { Line(), Arc() }, 0.001, false, 0)));
            Assert.IsType<Geo.Line>(mixed.Curves[0]);
            Assert.IsType<Geo.Arc>(mixed.Curves[1]);

            var circle = Dyn.Circle.ByCenterPointRadiusNormal(P(2, 0, 0), 1, V(0, 0, 1));
            // One circle segment makes the whole conversion return null, not a partial PolyCurve.
            Assert.Null(ConvertDynamo.ToPrimitive(Dyn.PolyCurve.ByJoinedCurves(new Dyn.Curve[] { Line(), circle }, 0.001, false, 0)));
        }

        [Fact]
        public void EllipseArcWithMajorAxisAlongPlaneYKeepsEachRadiusOnItsAxis()
        {
            // The radius along the plane's X axis is 1 and along Y is 3, so the major axis lies on
            // Y; the conversion must keep each radius on its own axis instead of swapping them.
            var arc = Assert.IsType<Geo.EllipseArc>(ConvertDynamo.ToPrimitive(Dyn.EllipseArc.ByPlaneRadiiAngles(Plane(), 1, 3, 0, 90)));

            Assert.Equal(1, arc.XAxisRadius, 9);
            Assert.Equal(3, arc.YAxisRadius, 9);
        }

        [Fact]
        public void NurbsSurfaceKeepsEveryControlPointInItsPlace()
        {
            Dyn.NurbsSurface back = ConvertDynamo.FromPrimitive(ConvertDynamo.ToPrimitive(Surface()));

            for (int u = 0; u < 3; u++)
            {
                for (int v = 0; v < 4; v++)
                {
                    Dyn.Point p = back.ControlPoints()[u][v];
                    // The casts truncate, which matches here only because every coordinate is a
                    // whole number.
                    Assert.Equal((u, v, u * v), ((int)p.X, (int)p.Y, (int)p.Z));
                    Assert.Equal(1 + u * 4 + v, back.Weights()[u][v]);
                }
            }
        }

        [Fact]
        public void UnconvertibleInputGivesNull()
        {
            // Every converter entry point returns null on failure: null input, an unknown curve
            // subclass, truncated JSON and a bare Geo.Curve.
            Assert.Null(ConvertDynamo.SerializeToJson((Dyn.Geometry)null));
            Assert.Null(ConvertDynamo.SerializeToJson(new Helix()));
            Assert.Null(ConvertDynamo.ToPrimitive((Dyn.Geometry)null));
            Assert.Null(ConvertDynamo.ToPrimitive(new Helix()));
            Assert.Null(ConvertDynamo.DeserializeFromJson("{\"$type\": \"Line\", "));
            Assert.Null(ConvertDynamo.FromPrimitive(new Geo.Curve()));
        }
    }
}
