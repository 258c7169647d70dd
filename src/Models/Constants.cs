/*
 * Holds the application's fixed settings as compile-time constants. These cover the default and
 * supported interface language codes, and the minimum and default window sizes. They also give the
 * names of the user settings XML file and the embedded language resources. The remaining constants
 * are the node names, attribute names and XPath expressions used to read those XML documents.
 */
namespace GCS.Models
{
    class Constants
    {
        #region Application Parameters

        /// <summary>
        /// Language Code for English
        /// </summary>
        internal const string DefaultLanguageCode = "en";

        /// <summary>
        /// Language codes for supported languates
        /// </summary>
        internal static string[] SupportedLanguageCodes = {"en", "ar", "de", "el", "es", "fr", "ko", "hi", "it", "he", "jp", "ru", "sv" };
        internal const int MinWindowWidth = 600;
        internal const int MinWindowHeight = 650;     
        internal const int DefaultWindowWidth = 800;
        internal const int DefaultWindowHeight = 650;
       
        #endregion

        #region File & Directory Paths

        internal const string UserSettingsConfigFileName = "RePaverConfig.xml";
        internal const string LanguageNamesPath = "RePaverModel.LanguageData.LanguageNames.xml";
        /// <summary>
        /// {0} is a composite-format placeholder; formatting the template with "en" gives
        /// RePaverModel.LanguageData.Langen.xml.
        /// </summary>
        internal const string LanguageDefnPathTemplate = "RePaverModel.LanguageData.Lang{0}.xml";

        #endregion

        #region Language File Schema

        internal const string LanguageCodeAttr = "code";
        /// <summary>
        /// The leading double slash matches Entry elements under any UIText element anywhere in the
        /// document, not only at the root.
        /// </summary>
        internal const string TextEntryXPath = "//UIText/Entry";
        internal const string TextEntryKeyAttr = "key";
        internal const string IsRtlXPath = "//IsRtl";
        internal const string IsNotRtlValue = "0";
        internal const string MinFontSizeXPath = "//MinFontSize";
        internal const string HeadingFontSizeXPath = "//HeadingFontSize";
        #endregion

        #region UserSettings File Schema

        internal const string UserSettingsRootNodeName = "UserSettings";
        internal const string LangSettingsNodeName = "LanguageSettings";
        internal const string CurrentLanguageNodeName = "UILanguage";
        /// <summary>
        /// Each relative path here joins a parent node name and a child node name declared nearby,
        /// so renaming a node means updating the matching path as well.
        /// </summary>
        internal const string CurrentLanguageXPath = "LanguageSettings/UILanguage";
        internal const string WindowSettingsNodeName = "WindowSettings";
        internal const string IsMaximisedNodeName = "IsMaximised";
        internal const string WindowWidthNodeName = "Width";
        internal const string WindowHeightNodeName = "Height";
        internal const string IsMaximisedXPath = "WindowSettings/IsMaximised";
        internal const string WindowWidthXPath = "WindowSettings/Width";
        internal const string WindowHeightXPath = "WindowSettings/Height";

        #endregion
    }
}
