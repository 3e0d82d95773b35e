/*
 * Records a time interval together with a sampled arc of points. A constructor stores the start
 * value and the first point. Add accumulates elapsed seconds and keeps a point every thirty
 * minutes. End stores the end value and the last point, and computes the duration that GetLength
 * returns.
 */
using System;
using System.Collections.Generic;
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
    class Sector
    {
        TimeSpan lengthSubSector = new TimeSpan(0, 0, 0);
        ValueType start = null;
        ValueType end = null;
        TimeSpan length;
        public string startStr = null;
        public string endStr = null;
        public List<XYZ> sectorArc = null;
        public SectorType type;
        /// <summary>
        /// Without an explicit type, the sector defaults to SectorType.Sun.
        /// </summary>
        public Sector(ValueType startSector, XYZ firstPoint)
        {
            start = startSector;
            type = SectorType.Sun;
            sectorArc = new List<XYZ>();
            sectorArc.Add(firstPoint);
        }
        public Sector(ValueType startSector, XYZ firstPoint, SectorType type)
        {
            start = startSector;
            this.type = type;
            sectorArc = new List<XYZ>();
            sectorArc.Add(firstPoint);
        }
        public void Add(XYZ point, double dt)
        {
            // dt is truncated to whole seconds on each call, so 59.9 adds only 59 seconds.
            lengthSubSector = lengthSubSector.Add(new TimeSpan(0, 0, (int)dt));
            // The point is kept only once 30 minutes have built up. The counter then resets to
            // zero, so any time beyond 30 minutes is dropped rather than carried over.
            if (lengthSubSector >= new TimeSpan(0, 30, 0))
            {
                sectorArc.Add(point);
                lengthSubSector = new TimeSpan(0, 0, 0);
            }
        }
        /// <summary>
        /// Returns a zero TimeSpan until End has been called.
        /// </summary>
        public TimeSpan GetLength()
        {
            return length;
        }
        /// <summary>
        /// Заканчивает сектор: время конца, последняя точка дуги и длина (конец - начало)
        /// </summary>
        public void End(ValueType endSector, XYZ lastPoint)
        {
            end = endSector;
            sectorArc.Add(lastPoint);
            // Both start and end must hold boxed DateTime values, otherwise these casts throw
            // InvalidCastException.
            length = (DateTime)end - (DateTime)start;
        }
    }
}
