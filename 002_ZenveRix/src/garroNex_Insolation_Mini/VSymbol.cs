/*
 * Holds a width and a list of Revit UV points.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace garroNex_Insolation_Mini
{
    class VSymbol
    {
        public double w;
        public List<Autodesk.Revit.DB.UV> pSymb;

        public VSymbol(double W, List<Autodesk.Revit.DB.UV> points) {
            w = W;
            // Stores the caller's list reference, so outside changes show here.
            pSymb = points;
        }
    }
}
