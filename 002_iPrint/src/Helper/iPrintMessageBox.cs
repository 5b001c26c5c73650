/*
 * Passes the text, caption and buttons on to MessageBox.Show and returns the button chosen.
 */
using System.Windows;

namespace iPrint.Helper
{
    public static class iPrintMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(text, caption, button);
        }
    }
}
