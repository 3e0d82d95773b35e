using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZenveRix
{
    /// <summary>
    /// Reads the analytical data of a DirectShape of the analytical model: its object type
    /// (10 = analysed shape), the element it was built from and its named double properties.
    /// </summary>
    static class AnalyticalObjectEntityManager
    {
        private static readonly Guid schemaGuid = new Guid("{C29AB3C0-1208-4919-A6B4-D171A9D71043}");

        /// <summary>
        /// Схема данных аналитического объекта: ищется по GUID, создаётся один раз.
        /// </summary>
        private static Schema GetSchema()
        {
            return StorageSchema.Get(schemaGuid, "AnalyticalObject", builder =>
            {
                builder.AddSimpleField("ObjectType", typeof(int));
                builder.AddSimpleField("Parent", typeof(ElementId));
                builder.AddMapField("DoubleProperties", typeof(string), typeof(double)).SetUnitType(UnitType.UT_Number);
            });
        }

        /// <summary>
        /// 0 when the shape carries no analytical data.
        /// </summary>
        public static int GetObjectType(DirectShape directShape)
        {
            Entity entity = directShape.GetEntity(GetSchema());
            if (!entity.IsValid())
                return 0;
            return entity.Get<int>("ObjectType");
        }

        /// <summary>
        /// Элемент модели (окно, стена), из которого построена форма.
        /// </summary>
        public static ElementId GetParent(DirectShape directShape)
        {
            Entity entity = directShape.GetEntity(GetSchema());
            if (!entity.IsValid())
                return ElementId.InvalidElementId;
            return entity.Get<ElementId>("Parent");
        }

        public static IDictionary<string, double> GetDoubleProperties(DirectShape directShape)
        {
            Entity entity = directShape.GetEntity(GetSchema());
            if (!entity.IsValid())
                return new Dictionary<string, double>();
            return entity.Get<IDictionary<string, double>>("DoubleProperties", DisplayUnitType.DUT_GENERAL);
        }
    }
}
