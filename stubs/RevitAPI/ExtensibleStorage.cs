// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: extensible storage. Schemas
// live in one process-wide registry; an entity keeps its values by field name, containers copied
// in and out. Display units are not converted (the add-in uses DUT_GENERAL and DUT_DECIMAL_FEET).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();

        internal readonly Dictionary<string, FieldBuilder> fields;

        internal Schema(Guid guid, string schemaName, Dictionary<string, FieldBuilder> fields)
        {
            GUID = guid;
            SchemaName = schemaName;
            this.fields = fields;
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        /// <summary>
        /// The schema registered under this GUID, or null.
        /// </summary>
        public static Schema Lookup(Guid guid)
        {
            lock (registry)
            {
                Schema schema;
                return registry.TryGetValue(guid, out schema) ? schema : null;
            }
        }

        internal static void Register(Schema schema)
        {
            lock (registry)
            {
                if (registry.ContainsKey(schema.GUID))
                    throw new InvalidOperationException("A schema with this GUID already exists.");
                registry.Add(schema.GUID, schema);
            }
        }

        internal FieldBuilder FindField(string fieldName)
        {
            FieldBuilder field;
            if (fieldName == null || !fields.TryGetValue(fieldName, out field))
                throw new ArgumentException("There is no field \"" + fieldName + "\" in schema " + SchemaName + ".");
            return field;
        }
    }

    public class SchemaBuilder
    {
        private readonly Guid guid;
        private string schemaName;
        private readonly Dictionary<string, FieldBuilder> fields = new Dictionary<string, FieldBuilder>();

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            this.schemaName = schemaName;
            return this;
        }

        /// <summary>
        /// The access level is ignored in this stub, while Revit records it on the schema and uses
        /// it to restrict access to the schema's data.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            return this;
        }

        /// <summary>
        /// Like SetReadAccessLevel, this ignores the level, which Revit records on the schema to
        /// restrict who may write its data.
        /// </summary>
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel)
        {
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            return AddField(new FieldBuilder(FieldBuilder.Container.Simple, null, fieldType), fieldName);
        }

        public FieldBuilder AddArrayField(string fieldName, Type fieldType)
        {
            return AddField(new FieldBuilder(FieldBuilder.Container.Array, null, fieldType), fieldName);
        }

        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType)
        {
            return AddField(new FieldBuilder(FieldBuilder.Container.Map, keyType, valueType), fieldName);
        }

        /// <summary>
        /// Registers the schema; fails when the GUID is already taken.
        /// </summary>
        public Schema Finish()
        {
            if (string.IsNullOrEmpty(schemaName))
                throw new InvalidOperationException("The schema has no name.");
            Schema schema = new Schema(guid, schemaName, new Dictionary<string, FieldBuilder>(fields));
            Schema.Register(schema);
            return schema;
        }

        private FieldBuilder AddField(FieldBuilder field, string fieldName)
        {
            fields.Add(fieldName, field);
            return field;
        }
    }

    public class FieldBuilder
    {
        internal enum Container
        {
            Simple,
            Array,
            Map
        }

        internal readonly Container container;
        internal readonly Type keyType;
        internal readonly Type valueType;
        internal UnitType? unitType;
        internal Guid subSchemaGuid;

        internal FieldBuilder(Container container, Type keyType, Type valueType)
        {
            this.container = container;
            this.keyType = keyType;
            this.valueType = valueType;
        }

        public FieldBuilder SetUnitType(UnitType unitType)
        {
            this.unitType = unitType;
            return this;
        }

        public FieldBuilder SetSubSchemaGUID(Guid guid)
        {
            subSchemaGuid = guid;
            return this;
        }

        /// <summary>
        /// The type Entity.Get/Set take for this field: T, IList&lt;T&gt; or IDictionary&lt;K, T&gt;.
        /// </summary>
        internal Type AccessType
        {
            get
            {
                if (container == Container.Array)
                    return typeof(IList<>).MakeGenericType(valueType);
                if (container == Container.Map)
                    return typeof(IDictionary<,>).MakeGenericType(keyType, valueType);
                return valueType;
            }
        }

        /// <summary>
        /// double, float, XYZ and UV fields carry a unit and are read and written with one.
        /// </summary>
        internal bool NeedsUnits
        {
            get
            {
                return valueType == typeof(double) || valueType == typeof(float) || valueType == typeof(XYZ) || valueType == typeof(UV);
            }
        }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// An invalid entity (no schema), as Element.GetEntity returns when nothing is stored.
        /// </summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            if (schema == null)
                throw new ArgumentNullException("schema");
            Schema = schema;
        }

        public Schema Schema { get; private set; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            SetValue(fieldName, value, false);
        }

        public void Set<FieldType>(string fieldName, FieldType value, DisplayUnitType displayUnits)
        {
            SetValue(fieldName, value, true);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return GetValue<FieldType>(fieldName, false);
        }

        public FieldType Get<FieldType>(string fieldName, DisplayUnitType displayUnits)
        {
            return GetValue<FieldType>(fieldName, true);
        }

        private FieldBuilder CheckField<FieldType>(string fieldName, bool withUnits)
        {
            if (Schema == null)
                throw new InvalidOperationException("The entity is not valid.");
            FieldBuilder field = Schema.FindField(fieldName);
            if (typeof(FieldType) != field.AccessType)
                throw new ArgumentException("The type parameter does not match the type of field \"" + fieldName + "\".");
            if (field.NeedsUnits && field.unitType == null)
                throw new ArgumentException("Field \"" + fieldName + "\" has no unit type.");
            if (withUnits != field.NeedsUnits)
                throw new ArgumentException(withUnits ? "Field \"" + fieldName + "\" has no units." : "Field \"" + fieldName + "\" needs a DisplayUnitType.");
            return field;
        }

        private void SetValue<FieldType>(string fieldName, FieldType value, bool withUnits)
        {
            FieldBuilder field = CheckField<FieldType>(fieldName, withUnits);
            if (value == null)
                throw new ArgumentNullException("value");
            if (field.valueType == typeof(Entity))
            {
                IEnumerable subEntities = field.container == FieldBuilder.Container.Simple ? new object[] { value }
                    : field.container == FieldBuilder.Container.Array ? (IEnumerable)value : ((IDictionary)value).Values;
                foreach (Entity subEntity in subEntities)
                    if (!subEntity.IsValid() || subEntity.Schema.GUID != field.subSchemaGuid)
                        throw new ArgumentException("The sub-entity is not of the sub-schema of field \"" + fieldName + "\".");
            }
            values[fieldName] = Copy(field, value);
        }

        private FieldType GetValue<FieldType>(string fieldName, bool withUnits)
        {
            FieldBuilder field = CheckField<FieldType>(fieldName, withUnits);
            object value;
            if (values.TryGetValue(fieldName, out value))
                return (FieldType)Copy(field, value);
            return (FieldType)DefaultValue(field);
        }

        /// <summary>
        /// Containers are copied in and out, so the entity keeps its own values.
        /// </summary>
        private static object Copy(FieldBuilder field, object value)
        {
            if (field.container == FieldBuilder.Container.Array)
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(field.valueType), value);
            if (field.container == FieldBuilder.Container.Map)
                return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.keyType, field.valueType), value);
            return value;
        }

        /// <summary>
        /// What an unset field reads as: 0, "", InvalidElementId, zero vector, an invalid entity
        /// or an empty container.
        /// </summary>
        private static object DefaultValue(FieldBuilder field)
        {
            if (field.container == FieldBuilder.Container.Array)
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(field.valueType));
            if (field.container == FieldBuilder.Container.Map)
                return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.keyType, field.valueType));
            Type type = field.valueType;
            if (type == typeof(string))
                return "";
            if (type == typeof(ElementId))
                return ElementId.InvalidElementId;
            if (type == typeof(XYZ))
                return XYZ.Zero;
            if (type == typeof(UV))
                return UV.Zero;
            if (type == typeof(Entity))
                return new Entity();
            return Activator.CreateInstance(type);
        }
    }

    public class DataStorage : Element
    {
        private DataStorage(Document document) : base(document)
        {
        }

        /// <summary>
        /// No open transaction is needed here, unlike Revit, where creating an element outside a
        /// started transaction throws.
        /// </summary>
        public static DataStorage Create(Document document)
        {
            return new DataStorage(document);
        }
    }
}
