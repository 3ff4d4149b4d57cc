namespace Do
{
    /// <summary>
    /// The kind of windows in the Do.
    /// </summary>
    public enum WindowKind
    {
        /// <summary>
        /// Names the windows the launcher can show.
        /// </summary>
        MainWindow,
        SettingsWindow,
        CustomSourceEditingWindow
    }
}
