/*
 * Shows one of two bitmaps on a WPF Image, chosen by an enabled flag, from a map set beforehand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace garroNex_Insolation_Mini
{
    class ImageButton : Image
    {
        Dictionary<Boolean, BitmapImage> img_is_enable;
        public void SetIMG(Dictionary<bool, BitmapImage> imgs)
        {
            img_is_enable = imgs;
        }

        public void SetEnabled(bool isEnabled)
        {
            // Needs SetIMG called first with a map holding this key, or the lookup throws.
            this.Source = img_is_enable[isEnabled];
        }
    }
}
