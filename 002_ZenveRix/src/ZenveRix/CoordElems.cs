/*
 * Holds element ids and solids in two public lists that callers fill directly.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Windows.Forms;
using System.Windows;
using S = System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Xml.Serialization;
using System.Data.Sql;
using System.Data.SqlClient;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;

namespace ZenveRix
{
    class CoordElems
    {
        public CoordElems()
        {
            // The field initializers set both lists to null before this body runs, so these
            // assignments are what make the lists non-null and ready to use.
            lines = new List<ElementId>();
            meshes = new List<Solid>();
        }
        public List<ElementId> lines = null;
        public List<Solid> meshes = null;
    }
}
