/*
 * Collects the analytical groups that belong to one view. It walks every DataStorage in the
 * document, reads each one's entity of the group schema from AnalyticalGroupEntityManager, and
 * keeps the storages whose stored ViewId equals the given id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZenveRix
{
    static class AnalyticalGroupManager
    {
        /// <summary>
        /// The DataStorage elements of the document that carry the group schema and belong to the
        /// view viewId.
        /// </summary>
        public static List<DataStorage> GetAnalyticalGroups(Document doc, ElementId viewId)
        {
            List<DataStorage> groups = new List<DataStorage>();
            Schema schema = AnalyticalGroupEntityManager.GetSchema();
            FilteredElementCollector fc = new FilteredElementCollector(doc).OfClass(typeof(DataStorage));
            foreach (Element element in fc.ToElements())
            {
                DataStorage dataStorage = (DataStorage)element;
                // A DataStorage without this schema gives an invalid entity; it is skipped before
                // any field read.
                Entity entity = dataStorage.GetEntity(schema);
                if (!entity.IsValid())
                    continue;
                if (entity.Get<ElementId>("ViewId") == viewId)
                    groups.Add(dataStorage);
            }
            // When no storage matches, the result is an empty list.
            return groups;
        }
    }
}
