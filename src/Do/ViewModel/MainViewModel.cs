/*
 * Presents the shared searcher's state to the view as a current name and icon. These come from the
 * first result, else from a file or directory that the pattern names, else from a placeholder. It
 * listens to Searcher.Current and re-announces both when results change. After InitShell creates
 * it, the autocomplete command lists the pattern's directory and either completes a single match
 * or publishes several matches as suggestions.
 */
using BluDev.Mvvm;
using Do.Model;

using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Do.ViewModel
{
    /// <summary>
    /// Main view model.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Fallback icon, returned whenever neither a result nor the pattern's own path yields one.
        /// </summary>
        private readonly BitmapImage substituteImage;

        public MainViewModel()
        {
            // Searcher.Current is shared, so each change there is forwarded by property name to
            // SearcherChanged.
            Searcher.Current.PropertyChanged += delegate(object sender, 
                                                         System.ComponentModel.PropertyChangedEventArgs args)
            {
                SearcherChanged(args.PropertyName);
            };

            #region Default values and the like

            // Gets an icon for an unknown file format.
            Uri uri = new Uri("/Res/fallbacksearch_2.png", UriKind.Relative);
            substituteImage = new BitmapImage(uri);

            // Initializes the suggestions.
            AutoCompleteSuggestions = new string[] { };

            #endregion
        }

        /// <summary>
        /// Stays null until InitShell assigns it.
        /// </summary>
        public InjectionCommand TryAutoCompleteCommand { get; private set; }

        public ImageSource CurrentImageSource
        {
            get
            {
                // Fallbacks run in this order: the first result's icon, then the icon of the
                // pattern treated as a path, then substituteImage.
                if (Searcher.Current.HasPattern)
                {
                    if (Searcher.Current.Results != null && Searcher.Current.Results.Count > 0)
                    {
                        return Searcher.Current.Results[0].IconSource;
                    }
                    else
                    {
                        ImageSource icon;

                        if (TryGetIcon(out icon, Searcher.Current.Pattern)) return icon;
                    }
                }

                return substituteImage;
            }
        }
        public string CurrentItemName
        {
            get
            {
                // The order matches CurrentImageSource, except that the pattern is tried as an
                // existing file and then as a directory, with relative paths resolved against the
                // current directory before "(no match)" is returned.
                if (Searcher.Current.HasPattern)
                {
                    if (Searcher.Current.Results != null && Searcher.Current.Results.Count > 0)
                    {
                        return Searcher.Current.Results[0].Name;
                    }
                    else if (!string.IsNullOrWhiteSpace(Searcher.Current.Pattern))
                    {
                        // When it's a file in the current directory
                        FileInfo fileSystemObject = new FileInfo(Searcher.Current.Pattern);

                        // Doesn't have to be an executable
                        if (fileSystemObject.Exists)
                        {
                            return fileSystemObject.Name;
                        }

                        // Maybe it's a directory too
                        string pattern = (Searcher.Current.Pattern.EndsWith("\\")) ?
                                          Searcher.Current.Pattern : Searcher.Current.Pattern + '\\';
                        // A trailing backslash is added when missing, so 'C:\Tools' is looked up
                        // as 'C:\Tools\'.
                        DirectoryInfo directory = new DirectoryInfo(pattern);

                        if (directory.Exists)
                        {
                            return directory.Name;
                        }
                    }
                }

                return "(no match)";
            }
        }

        public string[] AutoCompleteSuggestions { get; set; }
        public string AutoCompleteSuggestion
        {
            get
            {
                // Puts one suggestion on each line for display, and an empty array gives an empty
                // string.
                return string.Join("\n", AutoCompleteSuggestions);
            }
        }

        public override void InitShell()
        {
            TryAutoCompleteCommand = new InjectionCommand(x => TryAutoComplete());
        }

        /// <summary>
        /// Does anything only when Results exists and is empty, so null Results does nothing.
        /// </summary>
        private void TryAutoComplete()
        {
            // Prevents unnecessary file system access.
            if (Searcher.Current.Results != null && Searcher.Current.Results.Count == 0)
            {
                // directoryPath is the pattern itself when it names an existing entry, else its
                // parent. An existing file passes through but then fails Directory.Exists.
                // Example: 'C:\Tools\no' gives 'C:\Tools', whose entries 'C:\Tools\notepad.exe'
                // and 'C:\Tools\nodes' both match.
                string pattern = Searcher.Current.Pattern,
                       directoryPath = (File.Exists(pattern) || Directory.Exists(pattern)) ? pattern
                                       : string.IsNullOrWhiteSpace(pattern) || pattern.IndexOfAny(Path.GetInvalidPathChars()) >= 0 ? null
                                       : Path.GetDirectoryName(pattern);

                if (directoryPath != null && Directory.Exists(directoryPath))
                {
                    // The prefix match is case-sensitive, and a null directory (a root, an empty
                    // pattern or illegal characters) skips listing.
                    string[] files = Directory.GetFileSystemEntries(directoryPath),
                             suggestions = files.Where(x => x.StartsWith(pattern))
                                                .ToArray();

                    // Exactly one match completes the pattern outright and several are published.
                    // Zero leaves everything unchanged, including earlier suggestions.
                    if (suggestions.Length == 1)
                    {
                        Searcher.Current.Pattern = suggestions[0];
                    }
                    else if (suggestions.Length > 0)
                    {
                        AutoCompleteSuggestions = suggestions;

                        // Both notifications are needed because AutoCompleteSuggestion is computed
                        // from the array.
                        OnPropertyChanged("AutoCompleteSuggestions");
                        OnPropertyChanged("AutoCompleteSuggestion");
                    }
                }
            }
        }

        private void SearcherChanged(string propertyName)
        {
            // Only Results triggers a refresh, and a Pattern change alone raises nothing here.
            if (propertyName == "Results")
            {
                OnPropertyChanged("CurrentImageSource");
                OnPropertyChanged("CurrentItemName");
            }
        }

        /// <summary>
        /// Tries to get an icon for the given filename, returns true if it succeeded.
        /// </summary>
        /// <param name="result">The icon.</param>
        /// <param name="filename">The file to seek the icon in.</param>
        /// <returns>True if succeeded</returns>
        private bool TryGetIcon(out ImageSource result, string filename)
        {
            // Any exception from the icon lookup becomes false with a null result, which sends
            // CurrentImageSource to substituteImage.
            try
            {
                result = IconInterop.icon_of_path_large(filename, true, true);

                return true;
            }
            catch
            {
                result = null;

                return false;
            }
        }
    }
}
