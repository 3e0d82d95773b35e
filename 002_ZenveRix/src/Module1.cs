using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Общие мелкие функции: разбор строк шрифта и построение элементов панели.
/// </summary>
static class Module1
{
    /// <summary>
    /// Делит строку по sep; текст между open и close остается одной частью (без самих скобок).
    /// Части обрезаются по пробелам, пустые части сохраняются.
    /// </summary>
    public static List<string> SplitKeepingGroups(string str, char sep, char open, char close)
    {
        List<string> result = new List<string>();
        StringBuilder part = new StringBuilder();
        bool inGroup = false;
        foreach (char c in str)
        {
            if (inGroup)
            {
                if (c == close) inGroup = false;
                else part.Append(c);
            }
            else if (c == open) inGroup = true;
            else if (c == sep)
            {
                result.Add(part.ToString().Trim());
                part.Clear();
            }
            else part.Append(c);
        }
        result.Add(part.ToString().Trim());
        return result;
    }

    public static ImageSource GetIcon(string path)
    {
        BitmapImage img = new BitmapImage();
        img.BeginInit();
        img.UriSource = new System.Uri(path);
        img.EndInit();
        return img;
    }

    public static Grid CreateGrid(int rows, int cols)
    {
        Grid grid = new Grid();
        for (int i = 0; i < rows; i++)
            grid.RowDefinitions.Add(new RowDefinition());
        for (int i = 0; i < cols; i++)
            grid.ColumnDefinitions.Add(new ColumnDefinition());
        return grid;
    }

    /// <summary>
    /// Надпись - поле только для чтения, чтобы текст можно было выделить.
    /// </summary>
    public static TextBox CreateLabel(string text, int size)
    {
        TextBox label = new TextBox();
        label.Text = text;
        label.FontSize = size;
        label.IsReadOnly = true;
        label.Background = Brushes.Transparent;
        return label;
    }

    public static void ThinkessTextBox(ref TextBox textBox)
    {
        textBox.BorderThickness = new Thickness(0);
        textBox.Padding = new Thickness(0);
    }

    public static void AddToGreed(Grid grid, int row, int col, UIElement element)
    {
        Grid.SetRow(element, row);
        Grid.SetColumn(element, col);
        grid.Children.Add(element);
    }

    /// <summary>
    /// Убирает отступы и задает высоту строки по размеру шрифта, чтобы подпись вмещалась в полосу легенды.
    /// </summary>
    public static void SetlineSpacing(Label label)
    {
        label.Padding = new Thickness(2, 0, 0, 0);
        TextBlock.SetLineStackingStrategy(label, LineStackingStrategy.BlockLineHeight);
        TextBlock.SetLineHeight(label, label.FontSize);
    }
}
