/*
 * Geometry held as bare values with nothing computed: Point and Vector carry three coordinates,
 * and the other classes are built from them, from a Plane, or from arrays of them. Only Curve
 * subclasses can fill a PolyCurve's Curves; Point, Vector, Plane, CoordinateSystem, NurbsSurface,
 * Cone, Cylinder, Cuboid and Sphere derive straight from Geometry. The parameterless constructor
 * leaves references null and numbers zero, and the full one stores each argument as given, without
 * checking sizes, radii or axes.
 */
namespace PrimitiveGeometry.Geo
{
    // Plain data classes: HFDMCore creates them through their parameterless constructors and
    // reads and writes their properties by name, which are the ids in the pset templates.

    public abstract class Geometry
    {
    }

    /// <summary>
    /// Point and Vector have the same three fields but are separate types, so one cannot be passed
    /// where the other is declared.
    /// </summary>
    public class Point : Geometry
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point()
        {
        }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class Vector : Geometry
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector()
        {
        }

        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class Plane : Geometry
    {
        public Point Origin { get; set; }
        public Vector XAxis { get; set; }
        public Vector YAxis { get; set; }

        public Plane()
        {
        }

        public Plane(Point origin, Vector xAxis, Vector yAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
        }
    }

    public class CoordinateSystem : Geometry
    {
        public Point Origin { get; set; }
        public Vector XAxis { get; set; }
        public Vector YAxis { get; set; }
        public Vector ZAxis { get; set; }

        public CoordinateSystem()
        {
        }

        public CoordinateSystem(Point origin, Vector xAxis, Vector yAxis, Vector zAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            ZAxis = zAxis;
        }
    }

    public class Curve : Geometry
    {
    }

    public class Line : Curve
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public Line()
        {
        }

        public Line(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }

    public class Arc : Curve
    {
        public Point StartPoint { get; set; }
        public Point MiddlePoint { get; set; }
        public Point EndPoint { get; set; }

        public Arc()
        {
        }

        public Arc(Point startPoint, Point middlePoint, Point endPoint)
        {
            StartPoint = startPoint;
            MiddlePoint = middlePoint;
            EndPoint = endPoint;
        }
    }

    public class Circle : Curve
    {
        public Point CenterPoint { get; set; }
        public double Radius { get; set; }
        public Vector Normal { get; set; }

        public Circle()
        {
        }

        public Circle(Point centerPoint, double radius, Vector normal)
        {
            CenterPoint = centerPoint;
            Radius = radius;
            Normal = normal;
        }
    }

    public class Ellipse : Curve
    {
        public Plane Plane { get; set; }
        public double XAxisRadius { get; set; }
        public double YAxisRadius { get; set; }

        public Ellipse()
        {
        }

        public Ellipse(Plane plane, double xAxisRadius, double yAxisRadius)
        {
            Plane = plane;
            XAxisRadius = xAxisRadius;
            YAxisRadius = yAxisRadius;
        }
    }

    public class EllipseArc : Curve
    {
        public Plane Plane { get; set; }
        public double XAxisRadius { get; set; }
        public double YAxisRadius { get; set; }
        public double StartAngle { get; set; }
        public double SweepAngle { get; set; }

        public EllipseArc()
        {
        }

        public EllipseArc(Plane plane, double xAxisRadius, double yAxisRadius, double startAngle, double sweepAngle)
        {
            Plane = plane;
            XAxisRadius = xAxisRadius;
            YAxisRadius = yAxisRadius;
            StartAngle = startAngle;
            SweepAngle = sweepAngle;
        }
    }

    /// <summary>
    /// By NURBS rules Weights holds one value per control point and Knots holds
    /// ControlPoints.Length + Degree + 1 values, so 4 points of degree 3 need 8 knots.
    /// </summary>
    public class NurbsCurve : Curve
    {
        public Point[] ControlPoints { get; set; }
        public double[] Weights { get; set; }
        public double[] Knots { get; set; }
        public int Degree { get; set; }

        public NurbsCurve()
        {
        }

        public NurbsCurve(Point[] controlPoints, double[] weights, double[] knots, int degree)
        {
            ControlPoints = controlPoints;
            Weights = weights;
            Knots = knots;
            Degree = degree;
        }
    }

    /// <summary>
    /// Control points form one flat array, so the grid's shape is not stored; each direction has
    /// its knot count minus its degree minus 1 points, so 8 KnotsU at DegreeU 3 and 5 KnotsV at
    /// DegreeV 1 mean 4 by 3, 12 in all.
    /// </summary>
    public class NurbsSurface : Geometry
    {
        public Point[] ControlPoints { get; set; }
        public double[] Weights { get; set; }
        public double[] KnotsU { get; set; }
        public double[] KnotsV { get; set; }
        public int DegreeU { get; set; }
        public int DegreeV { get; set; }

        public NurbsSurface()
        {
        }

        public NurbsSurface(Point[] controlPoints, double[] weights, double[] knotsU, double[] knotsV, int degreeU, int degreeV)
        {
            ControlPoints = controlPoints;
            Weights = weights;
            KnotsU = knotsU;
            KnotsV = knotsV;
            DegreeU = degreeU;
            DegreeV = degreeV;
        }
    }

    public class PolyCurve : Curve
    {
        public Curve[] Curves { get; set; }

        public PolyCurve()
        {
        }

        /// <summary>
        /// The array reference itself is stored, as in the other array constructors, so later
        /// changes to the caller's array show through.
        /// </summary>
        public PolyCurve(Curve[] curves)
        {
            Curves = curves;
        }
    }

    public class Polyline : Curve
    {
        public Point[] Points { get; set; }
        public bool Closed { get; set; }

        public Polyline()
        {
        }

        public Polyline(Point[] points, bool closed)
        {
            Points = points;
            Closed = closed;
        }
    }

    public class Rectangle : Curve
    {
        public Plane Plane { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Rectangle()
        {
        }

        public Rectangle(Plane plane, double width, double height)
        {
            Plane = plane;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// StartRadius belongs to StartPoint and EndRadius to EndPoint; equal radii give a Cylinder's
    /// shape.
    /// </summary>
    public class Cone : Geometry
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public double StartRadius { get; set; }
        public double EndRadius { get; set; }

        public Cone()
        {
        }

        public Cone(Point startPoint, Point endPoint, double startRadius, double endRadius)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            StartRadius = startRadius;
            EndRadius = endRadius;
        }
    }

    public class Cylinder : Geometry
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public double Radius { get; set; }

        public Cylinder()
        {
        }

        public Cylinder(Point startPoint, Point endPoint, double radius)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Radius = radius;
        }
    }

    public class Cuboid : Geometry
    {
        public Plane Plane { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }
        public double Height { get; set; }

        public Cuboid()
        {
        }

        public Cuboid(Plane plane, double width, double length, double height)
        {
            Plane = plane;
            Width = width;
            Length = length;
            Height = height;
        }
    }

    public class Sphere : Geometry
    {
        public Point CenterPoint { get; set; }
        public double Radius { get; set; }

        public Sphere()
        {
        }

        public Sphere(Point centerPoint, double radius)
        {
            CenterPoint = centerPoint;
            Radius = radius;
        }
    }
}
