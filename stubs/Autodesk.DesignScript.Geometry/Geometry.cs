// Stand-in for the host's geometry library (Autodesk.DesignScript.Geometry), whose geometry kernel
// is not to be had here. It holds only the classes and members that the converter calls; each does
// the plain geometry its name says, with unit-free lengths and angles in degrees.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.DesignScript.Geometry
{
    public abstract class DesignScriptEntity
    {
    }

    public abstract class Geometry : DesignScriptEntity, IDisposable
    {
        /// <summary>
        /// Nothing is held outside the object, so there is nothing to free
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Point : Geometry
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public static Point ByCoordinates(double x, double y, double z)
        {
            return new Point { X = x, Y = y, Z = z };
        }

        internal Point Add(Vector v) => ByCoordinates(X + v.X, Y + v.Y, Z + v.Z);

        internal bool IsAlmostEqualTo(Point p) => Vector.Between(this, p).Length < 1e-6;
    }

    public class Vector : DesignScriptEntity
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public double Length => Math.Sqrt(Dot(this));

        public static Vector ByCoordinates(double x, double y, double z)
        {
            return new Vector { X = x, Y = y, Z = z };
        }

        public Vector Normalized() => Scale(1 / Length);

        public bool IsAlmostEqualTo(Vector v) => Math.Abs(X - v.X) < 1e-6 && Math.Abs(Y - v.Y) < 1e-6 && Math.Abs(Z - v.Z) < 1e-6;

        internal static Vector Between(Point from, Point to) => ByCoordinates(to.X - from.X, to.Y - from.Y, to.Z - from.Z);

        internal Vector Add(Vector v) => ByCoordinates(X + v.X, Y + v.Y, Z + v.Z);

        internal Vector Scale(double f) => ByCoordinates(X * f, Y * f, Z * f);

        internal double Dot(Vector v) => X * v.X + Y * v.Y + Z * v.Z;

        internal Vector Cross(Vector v) => ByCoordinates(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
    }

    public class Plane : Geometry
    {
        public Point Origin { get; private set; }
        public Vector XAxis { get; private set; }
        public Vector YAxis { get; private set; }

        public static Plane ByOriginXAxisYAxis(Point origin, Vector xAxis, Vector yAxis)
        {
            return new Plane { Origin = origin, XAxis = xAxis, YAxis = yAxis };
        }
    }

    public class CoordinateSystem : DesignScriptEntity
    {
        public Point Origin { get; private set; }
        public Vector XAxis { get; private set; }
        public Vector YAxis { get; private set; }
        public Vector ZAxis { get; private set; }

        public static CoordinateSystem ByOriginVectors(Point origin, Vector xAxis, Vector yAxis)
        {
            return new CoordinateSystem { Origin = origin, XAxis = xAxis, YAxis = yAxis, ZAxis = xAxis.Cross(yAxis) };
        }

        public static CoordinateSystem ByPlane(Plane plane)
        {
            return ByOriginVectors(plane.Origin, plane.XAxis, plane.YAxis);
        }
    }

    public abstract class Curve : Geometry
    {
        public Point StartPoint { get; protected set; }
        public Point EndPoint { get; protected set; }

        /// <summary>
        /// A single curve explodes into an array holding itself
        /// </summary>
        public Geometry[] Explode() => new Geometry[] { this };
    }

    public class Line : Curve
    {
        public static Line ByStartPointEndPoint(Point startPoint, Point endPoint)
        {
            return new Line { StartPoint = startPoint, EndPoint = endPoint };
        }
    }

    public class Arc : Curve
    {
        private Point _center;
        private Vector _xDirection; // from the center towards the start
        private Vector _yDirection; // in the arc's plane, a quarter turn on in the arc's sense
        private double _radius;
        private double _sweep; // in radians, between 0 and 2 pi

        /// <summary>
        /// The arc of the circle through the three points, from the first through the second to the third
        /// </summary>
        public static Arc ByThreePoints(Point firstPoint, Point secondPoint, Point thirdPoint)
        {
            Vector u = Vector.Between(firstPoint, secondPoint);
            Vector v = Vector.Between(firstPoint, thirdPoint);
            Vector w = u.Cross(v); // the three points run counter-clockwise about w
            Point center = firstPoint.Add(v.Cross(w).Scale(u.Dot(u)).Add(w.Cross(u).Scale(v.Dot(v))).Scale(0.5 / w.Dot(w)));
            Vector toStart = Vector.Between(center, firstPoint);
            Vector toEnd = Vector.Between(center, thirdPoint);
            var arc = new Arc { StartPoint = firstPoint, EndPoint = thirdPoint, _center = center, _radius = toStart.Length };
            arc._xDirection = toStart.Normalized();
            arc._yDirection = w.Normalized().Cross(arc._xDirection);
            arc._sweep = Math.Atan2(toEnd.Dot(arc._yDirection), toEnd.Dot(arc._xDirection));
            if (arc._sweep <= 0)
            {
                arc._sweep += 2 * Math.PI;
            }
            return arc;
        }

        /// <summary>
        /// The point at fraction t of the arc's sweep from its start
        /// </summary>
        public Point PointAtParameter(double t)
        {
            double a = t * _sweep;
            return _center.Add(_xDirection.Scale(_radius * Math.Cos(a)).Add(_yDirection.Scale(_radius * Math.Sin(a))));
        }
    }

    public class Circle : Curve
    {
        public Point CenterPoint { get; private set; }
        public double Radius { get; private set; }
        public Vector Normal { get; private set; }

        public static Circle ByCenterPointRadiusNormal(Point centerPoint, double radius, Vector normal)
        {
            // the circle starts and ends at a point on a direction square to the normal
            Vector n = normal.Normalized();
            Vector side = n.Cross(Math.Abs(n.X) < 0.9 ? Vector.ByCoordinates(1, 0, 0) : Vector.ByCoordinates(0, 1, 0)).Normalized();
            Point start = centerPoint.Add(side.Scale(radius));
            return new Circle { CenterPoint = centerPoint, Radius = radius, Normal = normal, StartPoint = start, EndPoint = start };
        }
    }

    public class Ellipse : Curve
    {
        public Point CenterPoint { get; private set; }
        public Vector MajorAxis { get; private set; }
        public Vector MinorAxis { get; private set; }

        /// <summary>
        /// The axes lie along the plane's X and Y axes, as long as the radii; the longer is the major,
        /// and the ellipse starts and ends at its end
        /// </summary>
        public static Ellipse ByPlaneRadii(Plane plane, double xRadius, double yRadius)
        {
            var ellipse = new Ellipse { CenterPoint = plane.Origin };
            (ellipse.MajorAxis, ellipse.MinorAxis) = Axes(plane, xRadius, yRadius);
            ellipse.StartPoint = ellipse.EndPoint = plane.Origin.Add(ellipse.MajorAxis);
            return ellipse;
        }

        internal static (Vector, Vector) Axes(Plane plane, double xRadius, double yRadius)
        {
            Vector x = plane.XAxis.Normalized().Scale(xRadius);
            Vector y = plane.YAxis.Normalized().Scale(yRadius);
            return xRadius >= yRadius ? (x, y) : (y, x);
        }
    }

    public class EllipseArc : Curve
    {
        public Plane Plane { get; private set; }
        public Vector MajorAxis { get; private set; }
        public Vector MinorAxis { get; private set; }
        public double StartAngle { get; private set; }
        public double SweepAngle { get; private set; }

        /// <summary>
        /// The arc from startAngle through sweepAngle, in degrees from the plane's X axis, of the ellipse that Ellipse.ByPlaneRadii makes
        /// </summary>
        public static EllipseArc ByPlaneRadiiAngles(Plane plane, double xRadius, double yRadius, double startAngle, double sweepAngle)
        {
            var arc = new EllipseArc { Plane = plane, StartAngle = startAngle, SweepAngle = sweepAngle };
            (arc.MajorAxis, arc.MinorAxis) = Ellipse.Axes(plane, xRadius, yRadius);
            arc.StartPoint = PointAt(plane, xRadius, yRadius, startAngle);
            arc.EndPoint = PointAt(plane, xRadius, yRadius, startAngle + sweepAngle);
            return arc;
        }

        /// <summary>
        /// The point at the given angle in degrees on the ellipse of these radii along the plane's axes
        /// </summary>
        private static Point PointAt(Plane plane, double xRadius, double yRadius, double angle)
        {
            double a = angle * Math.PI / 180;
            return plane.Origin.Add(plane.XAxis.Normalized().Scale(xRadius * Math.Cos(a)).Add(plane.YAxis.Normalized().Scale(yRadius * Math.Sin(a))));
        }
    }

    public class NurbsCurve : Curve
    {
        private Point[] _controlPoints;
        private double[] _weights;
        private double[] _knots;

        public int Degree { get; private set; }

        /// <summary>
        /// The curve starts and ends at its first and last control points, as a clamped knot vector makes it
        /// </summary>
        public static NurbsCurve ByControlPointsWeightsKnots(IEnumerable<Point> controlPoints, double[] weights, double[] knots, int degree)
        {
            Point[] points = controlPoints.ToArray();
            return new NurbsCurve { _controlPoints = points, _weights = weights, _knots = knots, Degree = degree, StartPoint = points[0], EndPoint = points[points.Length - 1] };
        }

        public Point[] ControlPoints() => _controlPoints;

        public double[] Weights() => _weights;

        public double[] Knots() => _knots;
    }

    public class NurbsSurface : Geometry
    {
        private Point[][] _controlPoints;
        private double[][] _weights;
        private double[] _uKnots;
        private double[] _vKnots;

        public int DegreeU { get; private set; }
        public int DegreeV { get; private set; }

        /// <summary>
        /// Control points and weights are indexed [u][v]
        /// </summary>
        public static NurbsSurface ByControlPointsWeightsKnots(Point[][] controlVertices, double[][] weights, double[] knotsU, double[] knotsV, int uDegree, int vDegree)
        {
            return new NurbsSurface { _controlPoints = controlVertices, _weights = weights, _uKnots = knotsU, _vKnots = knotsV, DegreeU = uDegree, DegreeV = vDegree };
        }

        public Point[][] ControlPoints() => _controlPoints;

        public double[][] Weights() => _weights;

        public double[] UKnots() => _uKnots;

        public double[] VKnots() => _vKnots;
    }

    public class PolyCurve : Geometry
    {
        private protected Curve[] _curves;

        /// <summary>
        /// True when the last curve ends where the first one starts
        /// </summary>
        public bool IsClosed => _curves.Last().EndPoint.IsAlmostEqualTo(_curves[0].StartPoint);

        /// <summary>
        /// Joins the curves in the order given, none of them trimmed
        /// </summary>
        public static PolyCurve ByJoinedCurves(IEnumerable<Curve> curves, double joinTolerance, bool trimCurves, double trimLength)
        {
            return new PolyCurve { _curves = curves.ToArray() };
        }

        /// <summary>
        /// A line between each pair of neighbouring points, and from the last back to the first when connectLastToFirst
        /// </summary>
        public static PolyCurve ByPoints(IEnumerable<Point> points, bool connectLastToFirst)
        {
            return new PolyCurve { _curves = Lines(points.ToArray(), connectLastToFirst) };
        }

        internal static Curve[] Lines(Point[] points, bool closed)
        {
            int count = closed ? points.Length : points.Length - 1;
            return Enumerable.Range(0, count).Select(i => (Curve)Line.ByStartPointEndPoint(points[i], points[(i + 1) % points.Length])).ToArray();
        }

        public Curve[] Curves() => _curves;
    }

    public class Polygon : PolyCurve
    {
        /// <summary>
        /// The closed polycurve of lines through the points
        /// </summary>
        public static Polygon ByPoints(IEnumerable<Point> points)
        {
            return new Polygon { _curves = Lines(points.ToArray(), true) };
        }
    }

    public class Rectangle : Geometry
    {
        public CoordinateSystem ContextCoordinateSystem { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public static Rectangle ByWidthLength(Plane plane, double width, double length)
        {
            return new Rectangle { ContextCoordinateSystem = CoordinateSystem.ByPlane(plane), Width = width, Height = length };
        }
    }

    public class Cone : Geometry
    {
        public Point StartPoint { get; private set; }
        public Point EndPoint { get; private set; }
        public double StartRadius { get; private set; }
        public double EndRadius { get; private set; }

        public static Cone ByPointsRadii(Point startPoint, Point endPoint, double startRadius, double endRadius)
        {
            return new Cone { StartPoint = startPoint, EndPoint = endPoint, StartRadius = startRadius, EndRadius = endRadius };
        }
    }

    public class Cylinder : Geometry
    {
        public Point StartPoint { get; private set; }
        public Point EndPoint { get; private set; }
        public double Radius { get; private set; }

        public static Cylinder ByPointsRadius(Point startPoint, Point endPoint, double radius)
        {
            return new Cylinder { StartPoint = startPoint, EndPoint = endPoint, Radius = radius };
        }
    }

    public class Cuboid : Geometry
    {
        public CoordinateSystem ContextCoordinateSystem { get; private set; }
        public double Width { get; private set; }
        public double Length { get; private set; }
        public double Height { get; private set; }

        public static Cuboid ByLengths(CoordinateSystem coordinateSystem, double width, double length, double height)
        {
            return new Cuboid { ContextCoordinateSystem = coordinateSystem, Width = width, Length = length, Height = height };
        }
    }

    public class Sphere : Geometry
    {
        public Point CenterPoint { get; private set; }
        public double Radius { get; private set; }

        public static Sphere ByCenterPointRadius(Point centerPoint, double radius)
        {
            return new Sphere { CenterPoint = centerPoint, Radius = radius };
        }
    }
}
