namespace teldeRa
{
    /// <summary>
    /// The keyboard shortcut actions, one for each public method of KeyboardActionHandler.
    /// </summary>
    public enum KeyboardActions
    {
        SaveAttachments,
        QuickFile,
        BrowseFolder,
        ToggleOptionPrint,
        ToggleOptionFileAsPrivate,
        ToggleOptionDelete,
        ShowSuggestions,
        ShowLanguage,
        SearchOptions,
        FocusLocation,
        SecureSend,
        ShowRecentSearchs
    }
}
