/*
 * Converts geometry between Dynamo's Autodesk.DesignScript.Geometry types and the
 * PrimitiveGeometry.Geo types, in both directions. The FromDyn overloads read a Dynamo object's
 * defining points, vectors and sizes and pass them to a PG constructor, mostly through the Point
 * and Vector overloads. The GetDyn overloads turn PG data back into points and vectors and then
 * call Dynamo's static By* factories. Polycurves first go through CheckPolyCurveType, whose result
 * picks between PolylineFromDyn and converting each segment on its own. NURBS surfaces are
 * flattened from Dynamo's jagged control-point grid into PG's flat arrays, and rebuilt from them,
 * with the u index outermost both ways.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using PGGeo = PrimitiveGeometry.Geo;
using PGPoint = PrimitiveGeometry.Geo.Point;
using PGVector = PrimitiveGeometry.Geo.Vector;

namespace PrimitiveGeometry.DynamoConverter
{
    internal static class Converters
    {
        /// <summary>
        /// Result of CheckPolyCurveType, used by FromDyn(PolyCurve): Polyline gives a PG Polyline,
        /// PolyCurve gives a PG PolyCurve, and Unsupported makes that method return null.
        /// </summary>
        private enum PolyCurveType
        {
            Polyline,
            PolyCurve,
            Unsupported,
        }

        #region FromDyn
        /// <summary>
        /// Stores the arc as three points: start, the point at parameter 0.5 (halfway through the
        /// curve's parameter range) and end. GetDyn(Arc) rebuilds it with ByThreePoints from the
        /// same three points.
        /// </summary>
        public static PGGeo.Arc FromDyn(Autodesk.DesignScript.Geometry.Arc arc)
        {
            PGGeo.Point pgstart = FromDyn(arc.StartPoint);
            PGGeo.Point pgmidpoint = FromDyn(arc.PointAtParameter(0.5));
            PGGeo.Point pgend = FromDyn(arc.EndPoint);
            return new PGGeo.Arc(pgstart, pgmidpoint, pgend);
        }

        public static PGGeo.Circle FromDyn(Autodesk.DesignScript.Geometry.Circle c)
        {
            PGGeo.Point pgcenter = FromDyn(c.CenterPoint);
            PGGeo.Vector pgnormal = FromDyn(c.Normal);
            return new PGGeo.Circle(pgcenter, c.Radius, pgnormal);
        }

        public static PGGeo.Cone FromDyn(Autodesk.DesignScript.Geometry.Cone c)
        {
            PGGeo.Point pgcenterstart = Converters.FromDyn(c.StartPoint);
            PGGeo.Point pgcenterend = Converters.FromDyn(c.EndPoint);
            double startrad = c.StartRadius;
            double endrad = c.EndRadius;
            return new PGGeo.Cone(pgcenterstart, pgcenterend, startrad, endrad);
        }

        /// <summary>
        /// All three axes are copied here, but GetDyn(CoordinateSystem) passes only X and Y to
        /// ByOriginVectors, so on the way back Dynamo supplies the Z axis.
        /// </summary>
        public static PGGeo.CoordinateSystem FromDyn(Autodesk.DesignScript.Geometry.CoordinateSystem cs)
        {
            PGGeo.Point o = FromDyn(cs.Origin);
            PGGeo.Vector x = FromDyn(cs.XAxis);
            PGGeo.Vector y = FromDyn(cs.YAxis);
            PGGeo.Vector z = FromDyn(cs.ZAxis);
            return new PGGeo.CoordinateSystem(o, x, y, z);
        }

        public static PGGeo.Cuboid FromDyn(Autodesk.DesignScript.Geometry.Cuboid c)
        {
            // The placement plane uses only the context system's origin and its X and Y axes.
            // Width, Length and Height go in the same order that GetDyn(Cuboid) passes to
            // ByLengths.
            PGGeo.Plane reference = new PGGeo.Plane(
                FromDyn(c.ContextCoordinateSystem.Origin),
                FromDyn(c.ContextCoordinateSystem.XAxis),
                FromDyn(c.ContextCoordinateSystem.YAxis));
            return new PGGeo.Cuboid(reference, c.Width, c.Length, c.Height);
        }

        public static PGGeo.Cylinder FromDyn(Autodesk.DesignScript.Geometry.Cylinder c)
        {
            return new PGGeo.Cylinder(FromDyn(c.StartPoint), FromDyn(c.EndPoint), c.Radius);
        }

        public static PGGeo.Ellipse FromDyn(Autodesk.DesignScript.Geometry.Ellipse e)
        {
            // The plane's X and Y come from the major and minor axis vectors themselves, so the
            // first radius passed is always the major length and the second the minor length.
            PGGeo.Plane plane = new PGGeo.Plane(FromDyn(e.CenterPoint), FromDyn(e.MajorAxis), FromDyn(e.MinorAxis));
            return new PGGeo.Ellipse(plane, e.MajorAxis.Length, e.MinorAxis.Length);
        }

        /// <summary>
        /// PG radii belong to the plane's X and Y axes, while Dynamo reports major and minor axes.
        /// When the major axis runs along the plane's X axis, the major length is the X radius.
        /// Otherwise the lengths are swapped. Example: major 5 along the plane's Y and minor 2
        /// along its X gives X radius 2 and Y radius 5. The start and sweep angles pass through
        /// unchanged.
        /// </summary>
        public static PGGeo.EllipseArc FromDyn(Autodesk.DesignScript.Geometry.EllipseArc e)
        {
            PGGeo.Plane plane = FromDyn(e.Plane);
            if (e.MajorAxis.Normalized().IsAlmostEqualTo(e.Plane.XAxis.Normalized()))
            {
                return new PGGeo.EllipseArc(plane, e.MajorAxis.Length, e.MinorAxis.Length, e.StartAngle, e.SweepAngle);
            }
            else
            {
                return new PGGeo.EllipseArc(plane, e.MinorAxis.Length, e.MajorAxis.Length, e.StartAngle, e.SweepAngle);
            }
        }

        public static PGGeo.Line FromDyn(Autodesk.DesignScript.Geometry.Line l)
        {
            PGGeo.Point start = FromDyn(l.StartPoint);
            PGGeo.Point end = FromDyn(l.EndPoint);
            return new PGGeo.Line(start, end);
        }

        public static PGGeo.Plane FromDyn(Autodesk.DesignScript.Geometry.Plane pln)
        {
            PGGeo.Point o = FromDyn(pln.Origin);
            PGGeo.Vector x = FromDyn(pln.XAxis);
            PGGeo.Vector y = FromDyn(pln.YAxis);
            return new PGGeo.Plane(o, x, y);
        }

        public static PGGeo.Point FromDyn(Autodesk.DesignScript.Geometry.Point p)
        {
            return new PGGeo.Point(p.X, p.Y, p.Z);
        }

        public static PGGeo.NurbsCurve FromDyn(Autodesk.DesignScript.Geometry.NurbsCurve nc)
        {
            // ControlPoints() is called once to size the array and again to fill it. Weights,
            // knots and degree are passed on as Dynamo returns them.
            PGGeo.Point[] controlPoints = new PGGeo.Point[nc.ControlPoints().Length];
            int i = 0;
            foreach (Autodesk.DesignScript.Geometry.Point p in nc.ControlPoints())
            {
                controlPoints[i] = FromDyn(p);
                i++;
            }

            return new PGGeo.NurbsCurve(controlPoints, nc.Weights(), nc.Knots(), nc.Degree);
        }

        public static PGGeo.NurbsSurface FromDyn(Autodesk.DesignScript.Geometry.NurbsSurface ns)
        {
            // pts and wts are jagged arrays indexed [u][v]. The flat size below takes the length
            // of the first row for every row, so it expects a rectangular grid with at least one
            // row.
            var pts = ns.ControlPoints();
            var wts = ns.Weights();

            // PGeometry will be row-centric:   pts.x, u; pts.y, u; pts.z, u; pts.x, u+1 etc
            // Dynamo will be column-centric:   pts.x, v; pts.x, v+1; pts.x, v+2, pts.y, v etc

            int numpts = pts.Length * pts[0].Length;

            // init arrays for PGeometry                
            var ctrlpts = new PGGeo.Point[numpts];
            var weights = new double[numpts];

            // convert dynamo to PGeometry
            int ii = 0;
            // Row by row, the point at [u][v] lands at flat index u * rowLength + v. Example: 3
            // rows of 4 points give 12 entries, and [2][1] goes to index 9. The weights follow the
            // same order, so each weight stays paired with its point.
            for (int u = 0; u < pts.Length; u++)
            {
                for (int v = 0; v < pts[u].Length; v++)
                {
                    ctrlpts[ii] = FromDyn(pts[u][v]);
                    weights[ii] = wts[u][v];
                    ii++;
                }
            }

            // create nurbs surface in PGeo
            return new PGGeo.NurbsSurface(ctrlpts, weights, ns.UKnots(), ns.VKnots(), ns.DegreeU, ns.DegreeV);
        }

        /// <summary>
        /// The return type is the general Geometry because the result is a Polyline when every
        /// segment is a line, a PolyCurve for any other mix of supported segments, and null when
        /// CheckPolyCurveType reports Unsupported.
        /// </summary>
        public static PGGeo.Geometry FromDyn(Autodesk.DesignScript.Geometry.PolyCurve polycurve)
        {
            PolyCurveType type = CheckPolyCurveType(polycurve);

            if (type == PolyCurveType.Polyline)
            {
                return PolylineFromDyn(polycurve);
            }
            else if (type == PolyCurveType.PolyCurve)
            {
                PGGeo.Curve[] curves = new PGGeo.Curve[polycurve.Curves().Length];
                int i = 0;
                foreach (Autodesk.DesignScript.Geometry.Curve c in polycurve.Curves())
                {
                    // Each segment is exploded and only its first piece is used. The lowercase
                    // runtime type name of that piece picks the overload to cast to. The names
                    // match the list in CheckPolyCurveType, so the default branch throws only if a
                    // piece's type is not one of the four names listed there.
                    var explode = c.Explode()[0];
                    switch (explode.GetType().Name.ToLower())
                    {
                        case "arc":
                            curves[i] = Converters.FromDyn((Autodesk.DesignScript.Geometry.Arc)explode);
                            break;
                        case "ellipsearc":
                            curves[i] = Converters.FromDyn((Autodesk.DesignScript.Geometry.EllipseArc)explode);
                            break;
                        case "line":
                            curves[i] = Converters.FromDyn((Autodesk.DesignScript.Geometry.Line)explode);
                            break;
                        case "nurbscurve":
                            curves[i] = Converters.FromDyn((Autodesk.DesignScript.Geometry.NurbsCurve)explode);
                            break;
                        default:
                            throw new Exception("Unsupported Curve Type");
                    }
                    i++;
                }
                return new PGGeo.PolyCurve(curves);
            }
            return null;
        }

        /// <summary>
        /// The vertices are the start points of the segments. An open curve of n segments needs n +
        /// 1 points, the last being the final segment's end. A closed curve needs only n, since its
        /// last end meets its first start. Example: 3 open segments give 4 points, 3 closed
        /// segments give 3.
        /// </summary>
        public static PGGeo.Polyline PolylineFromDyn(Autodesk.DesignScript.Geometry.PolyCurve polycurve)
        {
            bool closed = polycurve.IsClosed;
            int numpts = polycurve.Curves().Length;
            if (!closed)
            {
                numpts += 1;
            }

            PGGeo.Point[] pts = new PGGeo.Point[numpts];
            int i = 0;
            foreach (Autodesk.DesignScript.Geometry.Curve c in polycurve.Curves())
            {
                pts[i] = FromDyn(c.StartPoint);
                i += 1;
            }
            // After the loop, i equals the number of segments, which is the one extra slot
            // reserved above for an open curve.
            if (!closed)
            {
                pts[i] = FromDyn(polycurve.Curves().Last().EndPoint);
            }
            return new PGGeo.Polyline(pts, closed);
        }

        public static PGGeo.Rectangle FromDyn(Autodesk.DesignScript.Geometry.Rectangle r)
        {
            PGGeo.Plane reference = new PGGeo.Plane(
                FromDyn(r.ContextCoordinateSystem.Origin),
                FromDyn(r.ContextCoordinateSystem.XAxis),
                FromDyn(r.ContextCoordinateSystem.YAxis));
            return new PGGeo.Rectangle(reference, r.Width, r.Height);
        }

        public static PGGeo.Sphere FromDyn(Autodesk.DesignScript.Geometry.Sphere s)
        {
            return new PGGeo.Sphere(FromDyn(s.CenterPoint), s.Radius);
        }

        public static PGGeo.Vector FromDyn(Autodesk.DesignScript.Geometry.Vector v)
        {
            return new PGGeo.Vector(v.X, v.Y, v.Z);
        }
        #endregion

        #region GetDyn
        public static Autodesk.DesignScript.Geometry.Arc GetDyn(PGGeo.Arc value)
        {
            // Rebuilds the arc through the same start, middle and end points that FromDyn(Arc)
            // stored.
            return Autodesk.DesignScript.Geometry.Arc.ByThreePoints(
                GetDyn(value.StartPoint), GetDyn(value.MiddlePoint), GetDyn(value.EndPoint));
        }

        public static Autodesk.DesignScript.Geometry.Circle GetDyn(PGGeo.Circle value)
        {
            return Autodesk.DesignScript.Geometry.Circle.ByCenterPointRadiusNormal(
                GetDyn(value.CenterPoint), value.Radius, GetDyn(value.Normal));
        }

        public static Autodesk.DesignScript.Geometry.Cone GetDyn(PGGeo.Cone value)
        {
            return Autodesk.DesignScript.Geometry.Cone.ByPointsRadii(
                GetDyn(value.StartPoint), GetDyn(value.EndPoint), value.StartRadius, value.EndRadius);
        }

        public static Autodesk.DesignScript.Geometry.CoordinateSystem GetDyn(PGGeo.CoordinateSystem value)
        {
            // Only the X and Y axes are passed, so the PG Z axis is not used here.
            return Autodesk.DesignScript.Geometry.CoordinateSystem.ByOriginVectors(
                        GetDyn(value.Origin), GetDyn(value.XAxis), GetDyn(value.YAxis));
        }

        public static Autodesk.DesignScript.Geometry.Cuboid GetDyn(PGGeo.Cuboid value)
        {
            var plane = Autodesk.DesignScript.Geometry.Plane.ByOriginXAxisYAxis(
                GetDyn(value.Plane.Origin), GetDyn(value.Plane.XAxis), GetDyn(value.Plane.YAxis));
            // The temporary plane is disposed once the coordinate system has been built, because
            // only cs is passed on to ByLengths.
            var cs = Autodesk.DesignScript.Geometry.CoordinateSystem.ByPlane(plane); plane.Dispose();
            return Autodesk.DesignScript.Geometry.Cuboid.ByLengths(cs, value.Width, value.Length, value.Height);
        }

        public static Autodesk.DesignScript.Geometry.Cylinder GetDyn(PGGeo.Cylinder value)
        {
            return Autodesk.DesignScript.Geometry.Cylinder.ByPointsRadius(
                GetDyn(value.StartPoint), GetDyn(value.EndPoint), value.Radius);
        }

        public static Autodesk.DesignScript.Geometry.Ellipse GetDyn(PGGeo.Ellipse value)
        {
            // XAxisRadius is taken along the plane's X axis and YAxisRadius along its Y axis, the
            // same pairing that FromDyn(EllipseArc) sets up when it swaps the lengths.
            return Autodesk.DesignScript.Geometry.Ellipse.ByPlaneRadii(GetDyn(value.Plane), value.XAxisRadius, value.YAxisRadius);
        }

        public static Autodesk.DesignScript.Geometry.EllipseArc GetDyn(PGGeo.EllipseArc value)
        {
            return Autodesk.DesignScript.Geometry.EllipseArc.ByPlaneRadiiAngles(
                GetDyn(value.Plane), value.XAxisRadius, value.YAxisRadius, value.StartAngle, value.SweepAngle);
        }

        public static Autodesk.DesignScript.Geometry.Line GetDyn(PGGeo.Line value)
        {
            Autodesk.DesignScript.Geometry.Point start = GetDyn(value.StartPoint);
            Autodesk.DesignScript.Geometry.Point end = GetDyn(value.EndPoint);

            return Autodesk.DesignScript.Geometry.Line.ByStartPointEndPoint(start, end);
        }

        public static Autodesk.DesignScript.Geometry.Plane GetDyn(Geo.Plane value)
        {
            return Autodesk.DesignScript.Geometry.Plane.ByOriginXAxisYAxis(
                            GetDyn(value.Origin), GetDyn(value.XAxis), GetDyn(value.YAxis));
        }

        public static Autodesk.DesignScript.Geometry.Point GetDyn(PGGeo.Point value)
        {
            return Autodesk.DesignScript.Geometry.Point.ByCoordinates(value.X, value.Y, value.Z);
        }

        public static Autodesk.DesignScript.Geometry.NurbsCurve GetDyn(PGGeo.NurbsCurve value)
        {
            List<Autodesk.DesignScript.Geometry.Point> controlPoints = new List<Autodesk.DesignScript.Geometry.Point>();
            foreach (PGGeo.Point p in value.ControlPoints)
            {
                controlPoints.Add(GetDyn(p));
            }

            return Autodesk.DesignScript.Geometry.NurbsCurve.ByControlPointsWeightsKnots(
                controlPoints, value.Weights, value.Knots, value.Degree);
        }

        public static Autodesk.DesignScript.Geometry.NurbsSurface GetDyn(PGGeo.NurbsSurface value)
        {
            // compute num of u,v pts
            int uctrlPts = value.KnotsU.Length - value.DegreeU - 1;
            int vctrlPts = value.KnotsV.Length - value.DegreeV - 1;

            // init dynamo arrays                
            var ctrlpts = new Autodesk.DesignScript.Geometry.Point[uctrlPts][];
            var weights = new double[uctrlPts][];

            // convert PGeometry to dynamo

            // PGeometry will be row-centric:   pts.x, u; pts.y, u; pts.z, u; pts.x, u+1 etc
            // Dynamo will be column-centric:   pts.x, v; pts.x, v+1; pts.x, v+2, pts.y, v etc
            int ii = 0;
            // This walks the flat arrays in the same u-outer order that FromDyn(NurbsSurface)
            // wrote them, so ii = u * vctrlPts + v. Example: with 4 points per row, [1][2] reads
            // index 6.
            for (int u = 0; u < uctrlPts; u++)
            {
                ctrlpts[u] = new Autodesk.DesignScript.Geometry.Point[vctrlPts];
                weights[u] = new double[vctrlPts];
                for (int v = 0; v < vctrlPts; v++)
                {
                    ctrlpts[u][v] = GetDyn(value.ControlPoints[ii]);
                    weights[u][v] = value.Weights[ii];
                    ii++;
                }
            }

            // create nurbs surface using dynamo
            return Autodesk.DesignScript.Geometry.NurbsSurface.ByControlPointsWeightsKnots(
                ctrlpts, weights, value.KnotsU, value.KnotsV, value.DegreeU, value.DegreeV);
        }

        public static Autodesk.DesignScript.Geometry.PolyCurve GetDyn(PGGeo.PolyCurve value)
        {
            List<Autodesk.DesignScript.Geometry.Curve> crvs = new List<Autodesk.DesignScript.Geometry.Curve>();

            // get dynamo versions of PGeometry curves
            foreach (dynamic curve in value.Curves)
            {
                crvs.Add(GetDyn(curve));
            }

            // create polycurve from new curves
            return Autodesk.DesignScript.Geometry.PolyCurve.ByJoinedCurves(crvs, 0.001, false, 0d);
        }

        /// <summary>
        /// The Closed flag goes to ByPoints so the closing segment is rebuilt, which matches
        /// PolylineFromDyn leaving out the repeated end point for closed curves.
        /// </summary>
        public static Autodesk.DesignScript.Geometry.PolyCurve GetDyn(PGGeo.Polyline value)
        {
            List<Autodesk.DesignScript.Geometry.Point> pts = new List<Autodesk.DesignScript.Geometry.Point>();
            foreach (PGPoint p in value.Points)
            {
                pts.Add(GetDyn(p));
            }
            return Autodesk.DesignScript.Geometry.PolyCurve.ByPoints(pts, value.Closed);
        }

        public static Autodesk.DesignScript.Geometry.Rectangle GetDyn(PGGeo.Rectangle value)
        {
            // Height is passed as ByWidthLength's length argument, which mirrors
            // FromDyn(Rectangle) reading r.Height back.
            return Autodesk.DesignScript.Geometry.Rectangle.ByWidthLength(GetDyn(value.Plane), value.Width, value.Height);
        }

        public static Autodesk.DesignScript.Geometry.Sphere GetDyn(PGGeo.Sphere value)
        {
            return Autodesk.DesignScript.Geometry.Sphere.ByCenterPointRadius(GetDyn(value.CenterPoint), value.Radius);
        }

        public static Autodesk.DesignScript.Geometry.Vector GetDyn(PGVector value)
        {
            return Autodesk.DesignScript.Geometry.Vector.ByCoordinates(value.X, value.Y, value.Z);
        }
        #endregion

        /// <summary>
        /// Each segment is exploded and the lowercase runtime type name of its first piece is
        /// compared. The all-line test runs first, so curves made only of lines become Polyline
        /// even though "line" is also in the supported list. Because All is true for an empty
        /// sequence, a polycurve with no segments is also classed as Polyline.
        /// </summary>
        private static PolyCurveType CheckPolyCurveType(Autodesk.DesignScript.Geometry.PolyCurve pc)
        {
            // These are lowercase because they are compared with type names that have been passed
            // through ToLower, and they match the case labels in FromDyn(PolyCurve).
            List<string> supportedTypes = new List<string> { "arc", "ellipsearc", "line", "nurbscurve" };

            if (pc.Curves().All(x => x.Explode()[0].GetType().Name.ToLower() == "line")) { return PolyCurveType.Polyline; }

            if (pc.Curves().All(x => supportedTypes.Contains(x.Explode()[0].GetType().Name.ToLower()))) { return PolyCurveType.PolyCurve; }

            return PolyCurveType.Unsupported;
        }
    }
}
