/*
 * Builds WPF legend widgets for a color scale. AddColor fills two sorted dictionaries with the
 * same keys, one of colors and one of captions. GetColorScale picks a layout from the FTypes value
 * given to the constructor. Discrete scales become stacked color bands with a caption cell beside
 * each, and interval scales come from SpecialGradient. Both are wrapped in a StackPanel and placed
 * under a title in a two-row grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;


partial class ColorScale
{
    /// <summary>
    /// Tag stored here and returned by getType. OnStartup passes 0 for the sector scale and 1 for
    /// the hour scale.
    /// </summary>
    int type;
    /// <summary>
    /// SortedDictionary enumerates keys in ascending order, so Discret draws the smallest value as
    /// the top band.
    /// </summary>
    SortedDictionary<double, Color> pallete;
    FTypes ftype;
    SortedDictionary<double, String> texts;
    String name=null;

    
    /// <summary>
    /// Places an a-by-a canvas at (left, top) in the parent, puts a Label with str inside it, and
    /// returns that canvas.
    /// </summary>
    private Canvas AddText(Canvas myParentCanvas,double a, double top, double left, String str)
    {
        Canvas map = new Canvas();
        map.Height = a;
        map.Width = a;
        Canvas.SetTop(map, top);
        Canvas.SetLeft(map, left);
        Label textBox1 = new Label();
        textBox1.Content=str;
        map.Children.Add(textBox1);
        myParentCanvas.Children.Add(map);
        return map;
    }

    private StackPanel GetSpecialGradientScale() 
    {
        StackPanel sp = new StackPanel();
        Canvas sgr;
        sgr = SpecialGradient();
        sgr.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        sp.Children.Add(sgr);
        return sp;
        
    }

    private Canvas Discret() 
    {
        Canvas map;
        Canvas ret = new Canvas();
        ret.Width = 30;
        ret.Height = 150;
        

        int maxX = (int) ret.Width;
        // Band height is 150 divided by the entry count, truncated. Six entries give 25 px each;
        // four give 37, using 148 px and leaving 2 px blank.
        int maxY = (int)(ret.Height/pallete.Count);
        int step = 0;
        foreach (KeyValuePair<double, Color> row in pallete) 
        {
              map = new Canvas();
              map.Height = maxY;
              map.Width = maxX;

              double tp = step * maxY;
              Canvas.SetTop(map, tp);
              Canvas.SetLeft(map, 0);

              ret.Children.Add(map);


              Color bandColor = row.Value;
            // The color is rebuilt from R, G and B only, so any stored alpha is dropped and the
            // band is opaque.
            map.Background = new SolidColorBrush(Color.FromRgb(bandColor.R, bandColor.G, bandColor.B));

            Canvas map1 = new Canvas(); 
            map1.Background = System.Windows.Media.Brushes.White;
            map1.Height = maxY;
            map1.Width = maxX;

            Label l1 = new Label();
            // Keys are formatted with the current culture, so 0.5 may show as 0,5. The texts
            // lookup always hits because AddColor adds each key to both dictionaries.
            l1.Content = row.Key.ToString() + " - " + texts[row.Key];
            Module1.SetlineSpacing(l1);

            Canvas.SetTop(map1, tp);
            // The white caption cell sits at left = maxX (30), just right of its band and at the
            // same top.
            Canvas.SetLeft(map1, maxX);

            map1.Children.Add(l1);
            ret.Children.Add(map1);



            step ++;
        }
        return ret;
    }

    private StackPanel GetDiscretScale()
    {
        StackPanel sp = new StackPanel();
        Canvas sgr;
        sgr = Discret();
        sgr.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        sp.Children.Add(sgr);
        return sp;
    }


    public ColorScale(int t, FTypes ft, string name) 
    {
        this.type = t;
        this.ftype = ft;
        this.name = name;
        pallete = new SortedDictionary<double, Color>();
        texts = new SortedDictionary<double, String>();
    }

    public void AddColor(double val, Color color, string text) 
    {
        // A duplicate val makes pallete.Add throw before texts.Add runs, so neither dictionary
        // changes.
        pallete.Add(val, color);
        texts.Add(val, text);
    }

    public int getType() 
    {
        return type;
    }

    public SortedDictionary<double, Color> getPallete()
    {
        return pallete;
        
    }

    public Grid GetColorScale()
    {
        Grid uniformGrid;
        // This local hides the name field, so the title is read through this.name.
        TextBox name = null;
        StackPanel sp;
        switch (ftype) 
        {
            case FTypes.DISCRET_BASE_VALUES:
                sp = GetDiscretScale();
                break;
            case FTypes.BEGIN_END_INTERVAL:
                sp = GetSpecialGradientScale();
                break;
            default:
                // Any FTypes value other than the two handled gives null instead of a grid.
                return null;
        }

        // define a grid object

        uniformGrid = Module1.CreateGrid(2, 1);

        name = Module1.CreateLabel(this.name, 15);
        name.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        Module1.ThinkessTextBox(ref name);
        Module1.AddToGreed(uniformGrid, 0, 0, name);
        Module1.AddToGreed(uniformGrid, 1, 0, sp);
        return uniformGrid;
    }

    /// <summary>
    /// Returns the same title-over-body frame with an empty title and a blank 30 x 150 canvas,
    /// matching the size Discret uses.
    /// </summary>
    static public Grid GetEmptyColorScale() 
    {
        Grid uniformGrid;
        TextBox name = null;
        // define a grid object

        uniformGrid = Module1.CreateGrid(2, 1);

        name = Module1.CreateLabel("", 15);
        name.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        Module1.ThinkessTextBox(ref name);
        Module1.AddToGreed(uniformGrid, 0, 0, name);
        StackPanel sp1 = new StackPanel();
        Canvas map = new Canvas();
        map.Width = 30;
        map.Height = 150;

        sp1.Children.Add(map);


        Module1.AddToGreed(uniformGrid, 1, 0, sp1); 

        
        return uniformGrid;
    }
}
