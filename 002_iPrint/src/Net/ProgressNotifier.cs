namespace iPrint.Net
{
    /// <summary>
    /// Called while a document is sent, with the percentage sent so far.
    /// </summary>
    public delegate void ProgressNotifier(int percentage);
}
