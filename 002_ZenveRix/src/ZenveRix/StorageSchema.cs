using System;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZenveRix
{
    static class StorageSchema
    {
        /// <summary>
        /// Схема по GUID; если ее еще нет, строится открытая схема с именем name и полями addFields.
        /// </summary>
        public static Schema Get(Guid guid, string name, Action<SchemaBuilder> addFields)
        {
            Schema schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;

            SchemaBuilder builder = new SchemaBuilder(guid);
            builder.SetSchemaName(name);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            addFields(builder);
            return builder.Finish();
        }
    }
}
