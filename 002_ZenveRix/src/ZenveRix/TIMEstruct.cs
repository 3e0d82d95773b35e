/*
 * Holds three public fields: a double stgr, a boxed value t and an integer qP. They start at the
 * language defaults of zero and null.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Windows.Forms;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Data.Sql;
using System.Data.SqlClient;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;

namespace ZenveRix
{
    class TIMEstruct
    {
        public double stgr;
        public ValueType t;
        public int qP;
    }
}
