using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

partial class ColorScale
{
    /// <summary>
    /// Legend of BEGIN_END_INTERVAL: the same 30x150 frame as Discret, one band per pair of
    /// neighbouring palette entries, blending from the first colour to the next; each key's text
    /// stands at the band edge where its colour is pure.
    /// </summary>
    private Canvas SpecialGradient()
    {
        Canvas ret = new Canvas();
        ret.Width = 30;
        ret.Height = 150;

        List<KeyValuePair<double, Color>> rows = pallete.ToList();
        int qBands = Math.Max(rows.Count - 1, 1);
        double maxY = ret.Height / qBands;
        for (int step = 0; step < rows.Count; step++)
        {
            Color from = rows[step].Value;
            Color to = step + 1 < rows.Count ? rows[step + 1].Value : from;
            if (step < qBands)
            {
                Canvas map = new Canvas();
                map.Height = maxY;
                map.Width = ret.Width;
                Canvas.SetTop(map, step * maxY);
                Canvas.SetLeft(map, 0);
                map.Background = new LinearGradientBrush(Color.FromRgb(from.R, from.G, from.B), Color.FromRgb(to.R, to.G, to.B), 90.0);
                ret.Children.Add(map);
            }

            Label l1 = new Label();
            l1.Content = texts[rows[step].Key];
            Module1.SetlineSpacing(l1);
            Canvas.SetTop(l1, step * maxY);
            Canvas.SetLeft(l1, ret.Width);
            ret.Children.Add(l1);
        }
        return ret;
    }
}
