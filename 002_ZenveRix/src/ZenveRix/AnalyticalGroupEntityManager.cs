using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZenveRix
{
    /// <summary>
    /// Reads an analytical group stored in a DataStorage: its type, its members and the view it
    /// belongs to.
    /// </summary>
    static class AnalyticalGroupEntityManager
    {
        private static readonly Guid schemaGuid = new Guid("{CF6BE062-B1FF-4A03-990F-14435D00EEB9}");

        /// <summary>
        /// Схема группы: ищется по GUID, создаётся один раз.
        /// </summary>
        public static Schema GetSchema()
        {
            return StorageSchema.Get(schemaGuid, "AnalyticalGroup", builder =>
            {
                builder.AddSimpleField("Type", typeof(int));
                builder.AddArrayField("Members", typeof(ElementId));
                builder.AddSimpleField("ViewId", typeof(ElementId));
            });
        }

        /// <summary>
        /// The stored int read as AnalyticalGroup.
        /// </summary>
        public static AnalyticalGroup GetType(DataStorage dataStorage)
        {
            return (AnalyticalGroup)dataStorage.GetEntity(GetSchema()).Get<int>("Type");
        }

        public static IList<ElementId> GetMembers(DataStorage dataStorage)
        {
            return dataStorage.GetEntity(GetSchema()).Get<IList<ElementId>>("Members");
        }
    }
}
