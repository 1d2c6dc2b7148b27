namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// An entry in the language list. ImagePath holds the bitmap itself, not a path.
    /// </summary>
    public class LanguageItem
    {
        /// <summary>
        /// Gets or sets value of languageTag of language item.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets path to flag image of language item.
        /// </summary>
        public System.Drawing.Bitmap ImagePath { get; set; }
    }
}
