namespace Do.Model
{
    /// <summary>
    /// The kind of default sources.
    /// </summary>
    public enum DefaultSource
    {
        /// <summary>
        /// Built-in places searched for launch targets.
        /// </summary>
        StartMenu,
        DownloadsLink,
        DocumentsLink,
        PicturesLink,
        MusicLink,
    }
}
