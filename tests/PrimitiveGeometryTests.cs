/*
 * Tests the primitive geometry library's own JSON writer and its HFDMCore mapping to and from Lynx
 * property sets. The builders return new values on each call, so expected and actual objects are
 * always separate instances. The tests check that round trips keep concrete classes and values and
 * that writing into an existing property replaces its old contents. They also check that unmapped
 * types and bad JSON throw, unlike the null results the Dynamo converter gives.
 */
using System.Collections.Generic;
using System.Linq;
using Lynx.PropertySets;
using Newtonsoft.Json;
using PrimitiveGeometry.Geo;
using PrimitiveGeometry.JsonWriter;
using Xunit;

namespace PrimitiveGeometry.Tests
{
    public class PrimitiveGeometryTests
    {
        private class Helix : Curve
        {
        }

        private static PolyCurve LineAndArc() => new PolyCurve(new Curve[]
        {
            new Line(new Point(0, 0, 0), new Point(1, 0, 0)),
            new Arc(new Point(1, 0, 0), new Point(2, 1, 0), new Point(3, 0, 0)),
        });

        /// <summary>
        /// Point i is (i, i², 1) with weight 1 + i, and degree 2 needs count + 3 knots; Nurbs(4)
        /// gives knots 0 to 6.
        /// </summary>
        private static NurbsCurve Nurbs(int count) => new NurbsCurve(
            new Point[count].Select((_, i) => new Point(i, i * i, 1)).ToArray(),
            new double[count].Select((_, i) => 1.0 + i).ToArray(),
            new double[count + 3].Select((_, i) => (double)i).ToArray(),
            2);

        [Fact]
        public void JsonRoundTripGivesBackTheSameClassesAndValues()
        {
            Geometry back = JsonCore.DeserializeFromJson(JsonCore.SerializeToJson(LineAndArc()));

            // Curves are typed only as Curve, so the JSON must carry each subclass for Line and
            // Arc to come back.
            PolyCurve polyCurve = Assert.IsType<PolyCurve>(back);
            Assert.IsType<Line>(polyCurve.Curves[0]);
            Assert.IsType<Arc>(polyCurve.Curves[1]);
            Assert.Equivalent(LineAndArc(), back, strict: true);
        }

        public static TheoryData<Geometry> PropertyGeometry => new TheoryData<Geometry>
        {
            new Cuboid(new Plane(new Point(1, 2, 3), new Vector(1, 0, 0), new Vector(0, 1, 0)), 2, 3, 4),
            LineAndArc(),
            Nurbs(4),
            new Polyline(new[] { new Point(0, 0, 0), new Point(1, 0, 0), new Point(1, 1, 0) }, true),
        };

        [Theory]
        [MemberData(nameof(PropertyGeometry))]
        public void PropertyRoundTripGivesBackEqualGeometry(Geometry geometry)
        {
            Geometry back = HFDMCore.ConvertToPrimitive(HFDMCore.ConvertToProperty(geometry));

            // The type is asserted separately to confirm that the root object comes back as the
            // same concrete class.
            Assert.IsType(geometry.GetType(), back);
            Assert.Equivalent(geometry, back, strict: true);
        }

        [Fact]
        public void SetPropertyValuesAgainLeavesOnlyTheNewValues()
        {
            BaseProperty property = HFDMCore.ConvertToProperty(Nurbs(5));

            // The property first holds five control points; matching Nurbs(3) afterwards shows no
            // entries from the longer curve remain.
            HFDMCore.SetPropertyValues(Nurbs(3), property);

            Assert.Equivalent(Nurbs(3), HFDMCore.ConvertToPrimitive(property), strict: true);
        }

        [Fact]
        public void UnmappedTypesAndBadJsonThrow()
        {
            Assert.Throws<KeyNotFoundException>(() => HFDMCore.ConvertToProperty(new Helix()));
            // A plain Float64 property has no geometry mapping; JSON failures may be any
            // JsonException subclass, hence ThrowsAny.
            Assert.Throws<KeyNotFoundException>(() => HFDMCore.ConvertToPrimitive(PropertyFactory.Instance.CreateProperty("Float64")));
            Assert.ThrowsAny<JsonException>(() => JsonCore.DeserializeFromJson("{\"$type\": \"Line\", \"StartPoint\": "));
            Assert.ThrowsAny<JsonException>(() => JsonCore.DeserializeFromJson("{\"$type\": \"Helix\"}"));
        }
    }
}
