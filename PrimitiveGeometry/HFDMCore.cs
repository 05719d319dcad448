/*
 * Converts geometry objects to and from property sets by reflection, pairing each geometry class
 * with a pset template through two lookup tables. ConvertToProperty creates an empty property set
 * from the template and hands it to SetPropertyValues, which walks the template's child ids and
 * reads the CLR property of the same name, recursing into nested geometry and arrays.
 * ConvertToPrimitive runs the other way: it instantiates the class for a property's type id and
 * fills its properties from the children. The static constructor registers every embedded resource
 * as a template with the shared factory before any conversion runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lynx.PropertySets;

namespace PrimitiveGeometry
{
    /// <summary>
    /// This class provides the methods to convert Psets to PrimitiveGeometry 
    /// and some data structures that maps relevant types
    /// </summary>
    public static class HFDMCore
    {
        /// <summary>
        /// Converts Primitive Geometry object to Property object
        /// </summary>
        /// <param name="primObj"></param>
        /// <returns></returns>
        public static BaseProperty ConvertToProperty(Geo.Geometry primObj)
        {
            // Only the short class name is used, so namespace is ignored; a class absent from the
            // table throws KeyNotFoundException here.
            string primObjType = primObj.GetType().Name; // Extract type name
            string psetDefId = PsetTemplateFromPrimitiveType[primObjType]; // Convert type name to psetDefId format
            // The factory builds the property from a template registered by the static
            // constructor, so the child ids it exposes drive what SetPropertyValues copies.
            BaseProperty primProp = _factory.CreateProperty(psetDefId); // Create prop based on the psetDefId
            SetPropertyValues(primObj, primProp); // Set values for every property based on prim object
            return primProp;
        }

        /// <summary>
        /// Sets the property values of an existing property prop based on existing primitive object
        /// </summary>
        /// <param name="primObj"></param>
        /// <param name="primProp"></param>
        public static void SetPropertyValues(Geo.Geometry primObj, BaseProperty primProp)
        {
            // Each child id must match a public CLR property name on primObj exactly, because
            // every branch below looks the value up by reflection with that id.
            foreach (string propId in primProp.GetIds()) // For each property
            {
                BaseProperty childProp = primProp.Get(propId); // Extract child prop with current propId 
                string typeId = childProp.GetTypeId(); // Extract type of the child prop

                // IF statements for each property type
                // Context = array
                // primObj has type of array; there are two possible type of arrays here

                #region Context = array
                if (childProp.GetContext() == "array")
                {
                    // Extract array from prim object
                    Array arrayObj = (Array)primObj.GetType().GetProperty(propId).GetValue(primObj, null);
                    // Arrays whose type id is neither a known template nor Float64 are left
                    // untouched.
                    if (PrimitiveTypeFromPsetTemplate.ContainsKey(typeId)) // If it is an array of objects
                    {
                        ArrayProperty arrayObjProp = childProp.ResolvePathArrayProperty(childProp.GetAbsolutePath());
                        // Clearing before pushing makes the property array mirror the object array
                        // exactly, so a shorter or empty source array shrinks the property instead
                        // of leaving stale elements.
                        arrayObjProp.Clear(); // Empty array property first
                        for (int i = 0; i < arrayObj.Length; i++)
                        {
                            // Each element is converted by its own runtime class, so an array
                            // typed as a base class can hold elements that map to different
                            // templates.
                            BaseProperty childObjProp = ConvertToProperty((Geo.Geometry)arrayObj.GetValue(i));
                            arrayObjProp.Push(childObjProp);
                        }
                    }
                    else if (typeId == "Float64") // If it is an array of floats
                    {
                        Float64ArrayProperty float64ArrayProp = childProp.ResolvePathFloat64ArrayProperty(childProp.GetAbsolutePath());
                        float64ArrayProp.Clear();
                        for (int i = 0; i < arrayObj.Length; i++)
                        {
                            // The unboxing cast requires each element to be a boxed double; other
                            // numeric types throw InvalidCastException.
                            float64ArrayProp.Push((double)arrayObj.GetValue(i));
                        }
                    }
                }
                #endregion

                #region Context = regular
                else if (PsetTemplateFromPrimitiveType.ContainsValue(typeId)) // If child prop is an object
                {
                    // Unlike the array branch, this writes into the existing nested property set
                    // rather than creating a new one, so the nested geometry value must be
                    // non-null.
                    SetPropertyValues((Geo.Geometry)primObj.GetType().GetProperty(propId).GetValue(primObj, null), childProp);
                }
                else // For simple value types
                {
                    // There is no default case, so a child of any other type id is skipped and
                    // keeps whatever value the template gave it.
                    switch (typeId)
                    {
                        case "Int32":
                            {
                                var childPropInt = childProp.ResolvePathInt32Property(childProp.GetAbsolutePath());
                                // The unboxing cast needs the CLR property to be exactly int; a
                                // long or short value would throw.
                                childPropInt.SetValue((int)primObj.GetType().GetProperty(propId).GetValue(primObj, null));
                                break;
                            }
                        case "Float64":
                            {
                                var childPropFloat = childProp.ResolvePathFloat64Property(childProp.GetAbsolutePath());
                                // As with Int32, the CLR property must be a double for this cast
                                // to succeed.
                                childPropFloat.SetValue((double)primObj.GetType().GetProperty(propId).GetValue(primObj, null));
                                break;
                            }
                        case "Bool":
                            {
                                var childPropBool = childProp.ResolvePathBoolProperty(childProp.GetAbsolutePath());
                                childPropBool.SetValue((bool)primObj.GetType().GetProperty(propId).GetValue(primObj, null));
                                break;
                            }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Converts Property object to Geometry object
        /// </summary>
        /// <param name="primProp"></param>
        /// <returns></returns>
        public static Geo.Geometry ConvertToPrimitive(BaseProperty primProp)
        {
            string typeId = primProp.GetTypeId(); // Extract type id
            // The class needs a public parameterless constructor; properties not set by the loop
            // below keep that constructor's defaults.
            var primObj = (Geo.Geometry)Activator.CreateInstance(PrimitiveTypeFromPsetTemplate[typeId]); // Create the corresponding prim object
            foreach (var propId in primProp.GetIds()) // Iterate over all the child properties of primProp
            {
                BaseProperty childProp = primProp.Get(propId);
                string childPropTypeId = childProp.GetTypeId();
                // The type checks mirror SetPropertyValues but test the keys of the type table;
                // those keys are the same nineteen ids as the values of the name table, so both
                // directions agree on what counts as nested geometry.
                if (childProp.GetContext() == "array")
                {
                    if (PrimitiveTypeFromPsetTemplate.ContainsKey(childPropTypeId))
                    {
                        ArrayProperty arrayProp = childProp.ResolvePathArrayProperty(childProp.GetAbsolutePath());
                        uint length = arrayProp.GetLength();
                        // The array's element type comes from the array child's template, so the
                        // target CLR property must accept an array of that concrete class, for
                        // example Point[] for a point template.
                        Array arrayObj = Array.CreateInstance(PrimitiveTypeFromPsetTemplate[childPropTypeId], length);
                        for (int i = 0; i < length; i++)
                        {
                            // Each element is rebuilt by recursion on its own type id, so nested
                            // arrays and objects inside elements are handled at any depth.
                            Geo.Geometry childPrimObj = ConvertToPrimitive(arrayProp.GetValue((uint)i));
                            arrayObj.SetValue(childPrimObj, i);
                        }
                        // A fresh array replaces the property's value; an empty property array
                        // yields a zero-length array, not null.
                        primObj.GetType().GetProperty(propId).SetValue(primObj, arrayObj);
                    }
                    else if (childPropTypeId == "Float64")
                    {
                        Float64ArrayProperty float64ArrayProp = childProp.ResolvePathFloat64ArrayProperty(childProp.GetAbsolutePath());
                        uint length = float64ArrayProp.GetLength();
                        // Copying into a new double array gives the object its own storage,
                        // independent of the property set.
                        double[] arrayObj = new double[length];
                        for (int i = 0; i < length; i++)
                        {
                            arrayObj[i] = float64ArrayProp.GetValue((uint)i);
                        }
                        primObj.GetType().GetProperty(propId).SetValue(primObj, arrayObj);
                    }
                }
                else
                {
                    if (PrimitiveTypeFromPsetTemplate.ContainsKey(childPropTypeId))
                    {
                        // A new nested object is created and assigned here, whereas
                        // SetPropertyValues updates the existing nested property in place.
                        Geo.Geometry primChildObj = ConvertToPrimitive(childProp);
                        primObj.GetType().GetProperty(propId).SetValue(primObj, primChildObj, null);
                    }
                    else
                    {
                        // Unmatched type ids fall through silently, leaving the CLR property at
                        // its default.
                        switch (childPropTypeId)
                        {
                            case "Int32":
                                {
                                    var childPropInt = childProp.ResolvePathInt32Property(childProp.GetAbsolutePath());
                                    // The boxed value from GetValue is assigned by reflection, so
                                    // the CLR property type must accept it or SetValue throws.
                                    primObj.GetType().GetProperty(propId).SetValue(primObj, childPropInt.GetValue(), null);
                                    break;
                                }
                            case "Float64":
                                {
                                    var childPropFloat = childProp.ResolvePathFloat64Property(childProp.GetAbsolutePath());
                                    primObj.GetType().GetProperty(propId).SetValue(primObj, childPropFloat.GetValue(), null);
                                    break;
                                }
                            case "Bool":
                                {
                                    var childPropBool = childProp.ResolvePathBoolProperty(childProp.GetAbsolutePath());
                                    primObj.GetType().GetProperty(propId).SetValue(primObj, childPropBool.GetValue(), null);
                                    break;
                                }
                        }
                    }

                }
            }
            // The result's runtime class is the one mapped from the top-level type id, so callers
            // can cast it back to that class.
            return primObj;
        }

        /// <summary>
        /// Property factory instance
        /// </summary>
        private static readonly PropertyFactory _factory = PropertyFactory.Instance;

        /// <summary>
        /// Registers the pset templates shipped in this assembly before the factory is first used
        /// </summary>
        static HFDMCore()
        {
            // Static field initializers, including the factory and both tables, run before this
            // body, so the factory is available when registration starts.
            var assembly = typeof(HFDMCore).Assembly;
            // Every manifest resource in the assembly is read as text and registered, so any
            // embedded resource here is treated as a template.
            foreach (string name in assembly.GetManifestResourceNames())
            {
                // The using block disposes the reader and its underlying resource stream once the
                // text has been read.
                using (var reader = new System.IO.StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    // Registration runs once per application domain, before the first use of any
                    // member of this class, so conversions never see an unregistered template.
                    _factory.RegisterTemplate(reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// Maps primitive type names to pset definition names
        /// </summary>
        private static Dictionary<string, string> PsetTemplateFromPrimitiveType = new Dictionary<string, string>()
        {
            {"Arc", "autodesk.aec.primitive:arc-1.0.0"},
            {"Circle", "autodesk.aec.primitive:circle-1.0.0"},
            {"Cone", "autodesk.aec.primitive:cone-1.0.0"},
            {"CoordinateSystem", "autodesk.aec.primitive:coordinatesystem-1.0.0"},
            {"Cuboid", "autodesk.aec.primitive:cuboid-1.0.0"},
            {"Curve", "autodesk.aec.primitive:curve-1.0.0"},
            {"Cylinder", "autodesk.aec.primitive:cylinder-1.0.0"},
            {"Ellipse", "autodesk.aec.primitive:ellipse-1.0.0"},
            {"EllipseArc", "autodesk.aec.primitive:ellipseArc-1.0.0"},
            {"Line", "autodesk.aec.primitive:line-1.0.0"},
            {"NurbsCurve", "autodesk.aec.primitive:nurbscurve-1.0.0"},
            {"NurbsSurface", "autodesk.aec.primitive:nurbssurface-1.0.0"},
            {"Plane", "autodesk.aec.primitive:plane-1.0.0"},
            {"Point", "autodesk.aec.primitive:point-1.0.0"},
            {"PolyCurve", "autodesk.aec.primitive:polycurve-1.0.0"},
            {"Polyline", "autodesk.aec.primitive:polyline-1.0.0"},
            {"Rectangle", "autodesk.aec.primitive:rectangle-1.0.0"},
            {"Sphere", "autodesk.aec.primitive:sphere-1.0.0"},
            {"Vector", "autodesk.aec.primitive:vector-1.0.0"},
        };

        /// <summary>
        /// Maps psetDefIds of primitive objects to their corresponing types
        /// </summary>
        private static Dictionary<string, Type> PrimitiveTypeFromPsetTemplate = new Dictionary<string, Type>()
        {
            {"autodesk.aec.primitive:arc-1.0.0", typeof(Geo.Arc) },
            {"autodesk.aec.primitive:circle-1.0.0", typeof(Geo.Circle) },
            {"autodesk.aec.primitive:cone-1.0.0", typeof(Geo.Cone) },
            {"autodesk.aec.primitive:coordinatesystem-1.0.0", typeof(Geo.CoordinateSystem) },
            {"autodesk.aec.primitive:cuboid-1.0.0", typeof(Geo.Cuboid) },
            {"autodesk.aec.primitive:curve-1.0.0", typeof(Geo.Curve) },
            {"autodesk.aec.primitive:cylinder-1.0.0", typeof(Geo.Cylinder) },
            {"autodesk.aec.primitive:ellipse-1.0.0", typeof(Geo.Ellipse) },
            {"autodesk.aec.primitive:ellipseArc-1.0.0", typeof(Geo.EllipseArc) },
            {"autodesk.aec.primitive:line-1.0.0", typeof(Geo.Line) },
            {"autodesk.aec.primitive:nurbscurve-1.0.0", typeof(Geo.NurbsCurve) },
            {"autodesk.aec.primitive:nurbssurface-1.0.0", typeof(Geo.NurbsSurface) },
            {"autodesk.aec.primitive:plane-1.0.0", typeof(Geo.Plane) },
            {"autodesk.aec.primitive:point-1.0.0", typeof(Geo.Point) },
            {"autodesk.aec.primitive:polycurve-1.0.0", typeof(Geo.PolyCurve) },
            {"autodesk.aec.primitive:polyline-1.0.0", typeof(Geo.Polyline) },
            {"autodesk.aec.primitive:rectangle-1.0.0", typeof(Geo.Rectangle) },
            {"autodesk.aec.primitive:sphere-1.0.0", typeof(Geo.Sphere) },
            {"autodesk.aec.primitive:vector-1.0.0", typeof(Geo.Vector) },
        };
    }
}
