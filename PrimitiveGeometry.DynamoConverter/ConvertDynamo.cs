/*
 * Converts Dynamo (Autodesk DesignScript) geometry into the library's primitive geometry or JSON,
 * and back again. The outbound methods pick a converter from a lookup keyed by the object's
 * lower-cased runtime type name, and the JSON variants then pass the result to JsonCore. The
 * inbound methods let Converters.GetDyn choose an overload from the object's runtime type. Every
 * public method catches exceptions and returns null instead.
 */
using System;
using System.Collections.Generic;
using PrimitiveGeometry.Geo;
using PrimitiveGeometry.JsonWriter;
using Dyn = Autodesk.DesignScript.Geometry;

namespace PrimitiveGeometry.DynamoConverter
{
    public static class ConvertDynamo
    {
        /// <summary>
        /// Keys are runtime class names in lower case; for example, a Dyn.NurbsCurve instance looks
        /// up "nurbscurve". A type with no key, including a subclass whose name differs, throws
        /// KeyNotFoundException, which every caller turns into null. Both "polygon" and "polycurve"
        /// cast to PolyCurve, so both go through the PolyCurve overload of FromDyn.
        /// </summary>
        private static Dictionary<string, Func<object, PrimitiveGeometry.Geo.Geometry>> ConvertToPrimitiveFromDynamoFuncMap = new Dictionary<string, Func<object, PrimitiveGeometry.Geo.Geometry>>()
        {
        //  dyn.typename          target type
            { "arc",              (g) => Converters.FromDyn((Dyn.Arc)g)},
            { "nurbscurve",       (g) => Converters.FromDyn((Dyn.NurbsCurve)g)},
            { "nurbssurface",     (g) => Converters.FromDyn((Dyn.NurbsSurface)g)},
            { "circle",           (g) => Converters.FromDyn((Dyn.Circle)g)},
            { "cone",             (g) => Converters.FromDyn((Dyn.Cone)g)},
            { "coordinatesystem", (e) => Converters.FromDyn((Dyn.CoordinateSystem)e)},
            { "cylinder",         (g) => Converters.FromDyn((Dyn.Cylinder)g)},
            { "cuboid",           (g) => Converters.FromDyn((Dyn.Cuboid)g)},
            { "ellipse",          (g) => Converters.FromDyn((Dyn.Ellipse)g)},
            { "ellipsearc",       (g) => Converters.FromDyn((Dyn.EllipseArc)g)},
            { "line",             (g) => Converters.FromDyn((Dyn.Line)g)},
            { "plane",            (g) => Converters.FromDyn((Dyn.Plane)g)},
            { "point",            (g) => Converters.FromDyn((Dyn.Point)g)},
            { "polygon",          (g) => Converters.FromDyn((Dyn.PolyCurve)g)},
            { "rectangle",        (g) => Converters.FromDyn((Dyn.Rectangle)g)},
            { "sphere",           (g) => Converters.FromDyn((Dyn.Sphere)g)},
            { "vector",           (e) => Converters.FromDyn((Dyn.Vector)e)},
            { "polycurve",        (g) => Converters.FromDyn((Dyn.PolyCurve)g)},
        };
        
        /// <summary>
        /// A null argument throws inside the try when GetType is called, so it also returns null.
        /// </summary>
        public static string SerializeToJson(Dyn.Geometry g)
        {
            try
            {
                return JsonCore.SerializeToJson(ConvertToPrimitiveFromDynamoFuncMap[g.GetType().Name.ToLower()](g));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// This overload uses the same lookup, which also holds non-solid entities such as "vector"
        /// and "coordinatesystem".
        /// </summary>
        public static string SerializeToJson(Dyn.DesignScriptEntity e)
        {
            try
            {
                return JsonCore.SerializeToJson(ConvertToPrimitiveFromDynamoFuncMap[e.GetType().Name.ToLower()](e));
            }
            catch
            {
                return null;
            }
        }
        
        public static object DeserializeFromJson(string json)
        {
            try
            {
                var obj = JsonCore.DeserializeFromJson(json);
                // The cast to dynamic makes the GetDyn overload be chosen from the deserialized
                // object's runtime type. If no overload fits, the binder throws, and the catch
                // returns null.
                return Converters.GetDyn((dynamic)obj);
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// This does the same dispatch as SerializeToJson but stops before JSON, so callers get the
        /// primitive object or null.
        /// </summary>
        public static PrimitiveGeometry.Geo.Geometry ToPrimitive(Dyn.Geometry g)
        {
            try
            {
                return ConvertToPrimitiveFromDynamoFuncMap[g.GetType().Name.ToLower()](g);
            }
            catch
            {
                return null;
            }
        }

        public static PrimitiveGeometry.Geo.Geometry ToPrimitive(Dyn.DesignScriptEntity e)
        {
            try
            {
                return ConvertToPrimitiveFromDynamoFuncMap[e.GetType().Name.ToLower()](e);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Because obj is dynamic, the GetDyn overload is chosen at runtime from the primitive's
        /// actual type. An unmatched type or a failed conversion gives null.
        /// </summary>
        public static dynamic FromPrimitive(dynamic obj)
        {
            try
            {
                return Converters.GetDyn(obj);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
