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

        /// <summary>
        /// Схема данных вида: ищется по GUID, создаётся один раз.
        /// </summary>
        public static Schema GetSchema()
        {
            return StorageSchema.Get(schemaGuid, "AnalyticalView", builder =>
            {
                builder.AddSimpleField("ModelType", typeof(int));
                builder.AddSimpleField("ModelName", typeof(string));
                builder.AddSimpleField("ParentViewId", typeof(ElementId));
                builder.AddSimpleField("CreationDateTime", typeof(string));
            });
        }

        /// <summary>
        /// Тип аналитической модели вида (1, 2 - модели, с которыми работает расчет).
        /// </summary>
        public static int GetModelTypeProperty(View view)
        {
            return Get(view, "ModelType", 0);
        }

        public static string GetModelName(View view)
        {
            return Get(view, "ModelName", "");
        }

        /// <summary>
        /// Id of the view the analytical model was built from.
        /// </summary>
        public static ElementId GetParentViewId(View view)
        {
            return Get(view, "ParentViewId", ElementId.InvalidElementId);
        }

        public static string GetCreationDateTime(View view)
        {
            return Get(view, "CreationDateTime", "");
        }

        /// <summary>
        /// Поле данных вида, или missing, если у вида их нет.
        /// </summary>
        private static T Get<T>(View view, string field, T missing)
        {
            Entity entity = view.GetEntity(GetSchema());
            return entity.IsValid() ? entity.Get<T>(field) : missing;
        }
    }
}
