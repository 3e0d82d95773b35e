/*
 * Groups a selected element id, a planar face, a point and a list of connected faces. Only
 * connected_face is initialized, to an empty list, so id, face and point stay null until a caller
 * assigns them.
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
    class SelectFacePointInfo
    {
        public SelectFacePointInfo()
        {
                connected_face = new List<PlanarFace>();
        }
        public ElementId id = null;
        public PlanarFace face = null;
        public List<PlanarFace> connected_face = null;
        public XYZ point = null;
    }
}
