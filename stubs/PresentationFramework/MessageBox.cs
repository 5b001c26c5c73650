/*
 * Stand-in for the one WPF class that 002_iPrint calls, for hosts without WPF (Mono). It writes the
 * question to the console and answers No: nobody is there to click.
 */
namespace System.Windows
{
    public enum MessageBoxButton
    {
        YesNo = 4
    }

    public enum MessageBoxResult
    {
        Yes = 6,
        No = 7
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("{0}: {1} ({2}) -> {3}", caption, messageBoxText, button, MessageBoxResult.No);
            return MessageBoxResult.No;
        }
    }
}
