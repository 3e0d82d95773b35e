/*
 * Wraps a Windows Forms masked text box in a WindowsFormsHost so WPF layouts can contain it,
 * returning the host via ToWPF.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace garroNex_Insolation_Mini
{
    class TextBoxToWPF : MaskedTextBox
    {
        WindowsFormsHost wrapper;
        public TextBoxToWPF()
        {
            try
            {
                wrapper = new WindowsFormsHost();
                // The host becomes the owner that ToWPF returns.
                wrapper.Child = this;

            }
            catch (Exception e)
            {
                this.Dispose(true);
            }
        }
        
        public WindowsFormsHost ToWPF() {
            // Height is copied at call time, so later resizes of the text box are not mirrored.
            wrapper.Height = this.Height;
            return wrapper;
        }

    }
}
