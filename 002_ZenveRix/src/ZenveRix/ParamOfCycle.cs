/*
 * Holds a list of planar faces and an integer, qO. sel_faces stays null until a caller assigns it,
 * and qO starts at zero.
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
    class ParamOfCycle
    {
        public IList<PlanarFace> sel_faces = null;
        public int qO = 0;
    }
}
