/*
 * Writes and reads the saved diagram of a view in Revit extensible storage:
 * CreateIncolationValueData packs an InsolParam and per-face grid values into one entity of the
 * data schema, and GetIncolationValueData unpacks such an entity into a given InsolParam and
 * dictionary. Both schemas are fetched or created on demand through StorageSchema.Get, and the
 * data schema is always requested after the value schema, because its Faces map names the value
 * schema as its sub-schema. Each face's points and values are kept as two parallel arrays that the
 * reader pairs again by index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZenveRix
{
    /// <summary>
    /// Saved diagram data of a view: one entity of the data schema with the calculation
    /// parameters and, per face index, one sub-entity of the value schema with the grid UVs and
    /// their values.
    /// </summary>
    class DirectShapeHelper
    {
        /// <summary>
        /// The Faces field of the data schema points at valueSchemaGuid as its sub-schema, so these
        /// two GUIDs belong together.
        /// </summary>
        private static readonly Guid dataSchemaGuid = new Guid("{0857DF6F-9B84-444D-8146-F65CB7BB4599}");
        private static readonly Guid valueSchemaGuid = new Guid("{DE120CFD-9091-4244-80C1-0C00E410D68E}");

        private Document doc;

        public DirectShapeHelper(Document doc)
        {
            this.doc = doc;
        }

        /// <summary>
        /// Схема параметров расчета: ищется по GUID, создаётся один раз.
        /// </summary>
        public Schema GetInsolationDataSchema()
        {
            // The value schema must exist before a field refers to it as its sub-schema.
            GetInsolationValueDataSchema();
            return StorageSchema.Get(dataSchemaGuid, "InsolationData", builder =>
            {
                // Revit storage has no DateTime or long: the date is kept as its ticks in a string.
                builder.AddSimpleField("Date", typeof(string));
                // UT_Number fields hold plain numbers, which is why every Set and Get of them
                // passes DUT_GENERAL.
                builder.AddSimpleField("FontSize", typeof(double)).SetUnitType(UnitType.UT_Number);
                builder.AddSimpleField("MinEdge", typeof(double)).SetUnitType(UnitType.UT_Number);
                builder.AddSimpleField("StepGrid", typeof(double)).SetUnitType(UnitType.UT_Number);
                builder.AddArrayField("ParamWnd", typeof(double)).SetUnitType(UnitType.UT_Number);
                builder.AddSimpleField("TypeCalc", typeof(int));
                builder.AddSimpleField("TypeNorm", typeof(int));
                builder.AddSimpleField("TypeVal", typeof(int));
                builder.AddSimpleField("TypeWnd", typeof(int));
                // Keys are face indices; each value is a sub-entity of the value schema.
                builder.AddMapField("Faces", typeof(int), typeof(Entity)).SetSubSchemaGUID(valueSchemaGuid);
            });
        }

        /// <summary>
        /// Схема значений одной грани: точки сетки (UV) и значения в них, по одному индексу.
        /// </summary>
        public Schema GetInsolationValueDataSchema()
        {
            return StorageSchema.Get(valueSchemaGuid, "InsolationValueData", builder =>
            {
                // UT_Length arrays are written and read here in DUT_DECIMAL_FEET, Revit's internal
                // length unit, so the UVs round-trip unchanged.
                builder.AddArrayField("Points", typeof(UV)).SetUnitType(UnitType.UT_Length);
                builder.AddArrayField("Values", typeof(double)).SetUnitType(UnitType.UT_Number);
            });
        }

        /// <summary>
        /// Converts each face's UV-to-value dictionary into one value-schema entity, then writes
        /// the parameters and the face map into a data-schema entity that the caller stores.
        /// </summary>
        public Entity CreateIncolationValueData(InsolParam param, IDictionary<int, IDictionary<UV, double>> data)
        {
            Schema valueSchema = GetInsolationValueDataSchema();
            IDictionary<int, Entity> faces = new Dictionary<int, Entity>();
            foreach (KeyValuePair<int, IDictionary<UV, double>> face in data)
            {
                IList<UV> points = new List<UV>();
                IList<double> values = new List<double>();
                // A point and its value are added in the same pass, so index i in both lists
                // refers to one grid point; the reader depends on this pairing.
                foreach (KeyValuePair<UV, double> point in face.Value)
                {
                    points.Add(point.Key);
                    values.Add(point.Value);
                }
                Entity faceEntity = new Entity(valueSchema);
                faceEntity.Set("Points", points, DisplayUnitType.DUT_DECIMAL_FEET);
                faceEntity.Set("Values", values, DisplayUnitType.DUT_GENERAL);
                faces.Add(face.Key, faceEntity);
            }

            // Fetching the data schema here also makes sure the value schema exists.
            Entity entity = new Entity(GetInsolationDataSchema());
            // Ticks as an invariant string give an exact round trip; for example, midnight on 1
            // January of year 1 is stored as "0".
            entity.Set("Date", param.date.Ticks.ToString(CultureInfo.InvariantCulture));
            entity.Set("FontSize", param.font_size, DisplayUnitType.DUT_GENERAL);
            entity.Set("MinEdge", param.min_edge, DisplayUnitType.DUT_GENERAL);
            entity.Set("StepGrid", param.step_grid, DisplayUnitType.DUT_GENERAL);
            // Stored as a new list, so later changes to param.param_wnd do not reach the entity.
            entity.Set<IList<double>>("ParamWnd", new List<double>(param.param_wnd), DisplayUnitType.DUT_GENERAL);
            entity.Set("TypeCalc", param.type_calc);
            entity.Set("TypeNorm", param.type_norm);
            entity.Set("TypeVal", param.type_val);
            entity.Set("TypeWnd", param.type_wnd);
            entity.Set("Faces", faces);
            return entity;
        }

        /// <summary>
        /// Fills param and data back from an entity made by CreateIncolationValueData.
        /// </summary>
        public void GetIncolationValueData(Entity entity, InsolParam param, IDictionary<int, IDictionary<UV, double>> data)
        {
            // The ticks come back exactly, but the DateTime is built with Kind Unspecified.
            param.date = new DateTime(long.Parse(entity.Get<string>("Date"), CultureInfo.InvariantCulture));
            param.font_size = entity.Get<double>("FontSize", DisplayUnitType.DUT_GENERAL);
            param.min_edge = entity.Get<double>("MinEdge", DisplayUnitType.DUT_GENERAL);
            param.step_grid = entity.Get<double>("StepGrid", DisplayUnitType.DUT_GENERAL);
            // AddRange appends, so param_wnd has to be empty beforehand or the stored sizes land
            // after entries that are already there.
            param.param_wnd.AddRange(entity.Get<IList<double>>("ParamWnd", DisplayUnitType.DUT_GENERAL));
            param.type_calc = entity.Get<int>("TypeCalc");
            param.type_norm = entity.Get<int>("TypeNorm");
            param.type_val = entity.Get<int>("TypeVal");
            param.type_wnd = entity.Get<int>("TypeWnd");

            foreach (KeyValuePair<int, Entity> face in entity.Get<IDictionary<int, Entity>>("Faces"))
            {
                IList<UV> points = face.Value.Get<IList<UV>>("Points", DisplayUnitType.DUT_DECIMAL_FEET);
                IList<double> values = face.Value.Get<IList<double>>("Values", DisplayUnitType.DUT_GENERAL);
                IDictionary<UV, double> faceData = new Dictionary<UV, double>();
                // Pairs by index, so Values must hold at least as many entries as Points.
                for (int i = 0; i < points.Count; ++i)
                    faceData.Add(points[i], values[i]);
                // Add throws on a face index that data already holds, so the caller passes a
                // dictionary without these keys.
                data.Add(face.Key, faceData);
            }
        }
    }
}
