using System;
using System.Collections.Generic;

namespace ZenveRix
{
    /// <summary>
    /// Параметры расчета, сохраняемые вместе с диаграммой. param_wnd holds the twelve window
    /// sizes in the order SaveDiagrammData writes them.
    /// </summary>
    class InsolParam
    {
        public DateTime date;
        public double font_size;
        public double min_edge;
        public double step_grid;
        public List<double> param_wnd = new List<double>();
        public int type_calc;
        public int type_norm;
        public int type_val;
        public int type_wnd;
    }
}
