// Stand-in for the maker's property-set SDK (Lynx.PropertySets), which is not to be had here.
// It holds the members that HFDMCore calls and, beside them, PropertyFactory.RegisterTemplate.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Lynx.PropertySets
{
    /// <summary>
    /// Builds property trees from registered templates
    /// </summary>
    public class PropertyFactory
    {
        public static PropertyFactory Instance { get; } = new PropertyFactory();

        private readonly Dictionary<string, JsonElement> _templates = new Dictionary<string, JsonElement>();

        /// <summary>
        /// Registers a template: {"typeid": "...", "properties": [{"id": "...", "typeid": "...", "context": "array"}, ...]};
        /// a property's typeid is Float64, Int32, Bool or another template's typeid, and its context is "single" when left out
        /// </summary>
        public void RegisterTemplate(string json)
        {
            JsonElement template = JsonSerializer.Deserialize<JsonElement>(json);
            _templates[template.GetProperty("typeid").GetString()] = template;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a typeid with no registered template
        /// </summary>
        public BaseProperty CreateProperty(string typeid)
        {
            return Create(typeid, "single");
        }

        private BaseProperty Create(string typeid, string context)
        {
            if (context == "array")
            {
                return typeid == "Float64" ? new Float64ArrayProperty() : new ArrayProperty(typeid);
            }
            switch (typeid)
            {
                case "Float64": return new Float64Property();
                case "Int32": return new Int32Property();
                case "Bool": return new BoolProperty();
            }
            var property = new BaseProperty(typeid, context);
            foreach (JsonElement entry in _templates[typeid].GetProperty("properties").EnumerateArray())
            {
                string childContext = entry.TryGetProperty("context", out JsonElement c) ? c.GetString() : "single";
                property.Add(entry.GetProperty("id").GetString(), Create(entry.GetProperty("typeid").GetString(), childContext));
            }
            return property;
        }
    }

    /// <summary>
    /// A property of a tree: a template instance with named children, or one of the value and array kinds below
    /// </summary>
    public class BaseProperty
    {
        private readonly string _typeId;
        private readonly string _context;
        private readonly List<string> _ids = new List<string>();
        private readonly Dictionary<string, BaseProperty> _children = new Dictionary<string, BaseProperty>();
        private BaseProperty _parent;
        private string _pathSegment; // "/id" under a parent property, "[index]" in an array

        internal BaseProperty(string typeId, string context)
        {
            _typeId = typeId;
            _context = context;
        }

        public string GetTypeId() => _typeId;

        public string GetContext() => _context;

        public IReadOnlyList<string> GetIds() => _ids;

        public BaseProperty Get(string id) => _children[id];

        /// <summary>
        /// The path from the root of the tree, such as "/Curves[0]/StartPoint/X"; the root's is empty
        /// </summary>
        public string GetAbsolutePath() => _parent == null ? "" : _parent.GetAbsolutePath() + _pathSegment;

        public ArrayProperty ResolvePathArrayProperty(string path) => (ArrayProperty)ResolvePath(path);

        public Float64ArrayProperty ResolvePathFloat64ArrayProperty(string path) => (Float64ArrayProperty)ResolvePath(path);

        public Int32Property ResolvePathInt32Property(string path) => (Int32Property)ResolvePath(path);

        public Float64Property ResolvePathFloat64Property(string path) => (Float64Property)ResolvePath(path);

        public BoolProperty ResolvePathBoolProperty(string path) => (BoolProperty)ResolvePath(path);

        internal void Add(string id, BaseProperty child)
        {
            child.Attach(this, "/" + id);
            _ids.Add(id);
            _children[id] = child;
        }

        internal void Attach(BaseProperty parent, string pathSegment)
        {
            _parent = parent;
            _pathSegment = pathSegment;
        }

        private BaseProperty ResolvePath(string path)
        {
            BaseProperty property = this;
            while (property._parent != null)
            {
                property = property._parent;
            }
            foreach (string segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = segment.Split('[', ']'); // "Curves[0]" gives "Curves", "0", ""
                property = property.Get(parts[0]);
                for (int i = 1; i < parts.Length; i += 2)
                {
                    property = ((ArrayProperty)property).GetValue(uint.Parse(parts[i]));
                }
            }
            return property;
        }
    }

    /// <summary>
    /// An array of properties; each element keeps its own typeid
    /// </summary>
    public class ArrayProperty : BaseProperty
    {
        private readonly List<BaseProperty> _values = new List<BaseProperty>();

        internal ArrayProperty(string typeId) : base(typeId, "array")
        {
        }

        public void Clear() => _values.Clear();

        public void Push(BaseProperty value)
        {
            value.Attach(this, "[" + _values.Count + "]");
            _values.Add(value);
        }

        public uint GetLength() => (uint)_values.Count;

        public BaseProperty GetValue(uint index) => _values[(int)index];
    }

    public class Float64ArrayProperty : BaseProperty
    {
        private readonly List<double> _values = new List<double>();

        internal Float64ArrayProperty() : base("Float64", "array")
        {
        }

        public void Clear() => _values.Clear();

        public void Push(double value) => _values.Add(value);

        public uint GetLength() => (uint)_values.Count;

        public double GetValue(uint index) => _values[(int)index];
    }

    public class ValueProperty<T> : BaseProperty
    {
        private T _value;

        internal ValueProperty(string typeId) : base(typeId, "single")
        {
        }

        public void SetValue(T value) => _value = value;

        public T GetValue() => _value;
    }

    public class Int32Property : ValueProperty<int>
    {
        internal Int32Property() : base("Int32")
        {
        }
    }

    public class Float64Property : ValueProperty<double>
    {
        internal Float64Property() : base("Float64")
        {
        }
    }

    public class BoolProperty : ValueProperty<bool>
    {
        internal BoolProperty() : base("Bool")
        {
        }
    }
}
