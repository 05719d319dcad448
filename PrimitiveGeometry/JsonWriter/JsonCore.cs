using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PrimitiveGeometry.JsonWriter
{
    /// <summary>
    /// Writes primitive geometry as JSON and reads it back. Every object whose class differs from
    /// the declared one carries that class name in "$type", so a PolyCurve's curves come back as
    /// the same Lines and Arcs.
    /// </summary>
    public static class JsonCore
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new GeoTypeBinder(),
        };

        public static string SerializeToJson(Geo.Geometry primObj)
        {
            return JsonConvert.SerializeObject(primObj, typeof(Geo.Geometry), _settings);
        }

        /// <summary>
        /// Throws a JsonException on malformed JSON or an unknown "$type"
        /// </summary>
        public static Geo.Geometry DeserializeFromJson(string json)
        {
            return JsonConvert.DeserializeObject<Geo.Geometry>(json, _settings);
        }

        /// <summary>
        /// Names a type by its class name alone and looks names up in PrimitiveGeometry.Geo only
        /// </summary>
        private class GeoTypeBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName)
            {
                return typeof(Geo.Geometry).Assembly.GetType(typeof(Geo.Geometry).Namespace + "." + typeName, true);
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.Name;
            }
        }
    }
}
