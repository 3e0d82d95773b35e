using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZenveRix
{
    /// <summary>
    /// Reads the analytical-model data that an analytical view carries in extensible storage.
    /// A view without that entity gives 0, "", InvalidElementId and "".
    /// </summary>
    static class AnalyticalViewEntityManager
    {
        private static readonly Guid schemaGuid = new Guid("{38B84377-DB0F-49F4-BBCD-257A9AEAF58A}");
        private static Schema schema;

        /// <summary>
        /// Схема данных вида: ищется по GUID, создаётся один раз.
        /// </summary>
        public static Schema GetSchema()
        {
            if (schema != null)
                return schema;
            schema = Schema.Lookup(schemaGuid);
            if (schema != null)
                return schema;

            SchemaBuilder builder = new SchemaBuilder(schemaGuid);
            builder.SetSchemaName("AnalyticalView");
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.AddSimpleField("ModelType", typeof(int));
            builder.AddSimpleField("ModelName", typeof(string));
            builder.AddSimpleField("ParentViewId", typeof(ElementId));
            builder.AddSimpleField("CreationDateTime", typeof(string));
            schema = builder.Finish();
            return schema;
        }

        /// <summary>
        /// Тип аналитической модели вида (1, 2 - модели, с которыми работает расчет).
        /// </summary>
        public static int GetModelTypeProperty(View view)
        {
            Entity entity = view.GetEntity(GetSchema());
            if (!entity.IsValid())
                return 0;
            return entity.Get<int>("ModelType");
        }

        public static string GetModelName(View view)
        {
            Entity entity = view.GetEntity(GetSchema());
            if (!entity.IsValid())
                return "";
            return entity.Get<string>("ModelName");
        }

        /// <summary>
        /// Id of the view the analytical model was built from.
        /// </summary>
        public static ElementId GetParentViewId(View view)
        {
            Entity entity = view.GetEntity(GetSchema());
            if (!entity.IsValid())
                return ElementId.InvalidElementId;
            return entity.Get<ElementId>("ParentViewId");
        }

        public static string GetCreationDateTime(View view)
        {
            Entity entity = view.GetEntity(GetSchema());
            if (!entity.IsValid())
                return "";
            return entity.Get<string>("CreationDateTime");
        }
    }
}
