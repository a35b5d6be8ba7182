namespace App
{
    /// <summary>
    /// Plain texts of the file list: status lines, dialog titles and messages. Format items are
    /// filled in by the callers.
    /// </summary>
    public static class StringLibrary
    {
        public const string Common_Searching = "Searching...";
        public const string TagDeleteCompletedMessage = "Removed tag '{0}' from {1}";
        public const string FilesView_CopyFilePathDialogMessage = "File name copied to the clipboard";
        public const string FilesView_Dragging_AddTag = "Drop to add the tag to the files";
        public const string FilesView_Dragging_CopyMode = "Drop to copy the files";
        public const string FilesView_Dragging_MoveMode = "Drop to move the files";
        public const string FilesView_Dragging_RemoveTagMode = "Drop to remove the tag from the files";
        public const string FilesView_Dragging_ShortcutMode = "Drop to create shortcuts to the files";
        public const string FilesView_MoveFilesDialogMessage_ERROR = "The files could not be moved";
        public const string FilesView_MoveFilesDialogMessage_OK = "Files deleted. Deleted files go to the recycle bin.";
        public const string FilesView_MoveFilesDialogTitle_COPY = "Deleting files";
        public const string FilesView_MoveFilesDialogTitle_COPYInProgress = "Copying files";
        public const string FilesView_PasteFilesDialogTitle = "Pasting files";
        public const string FilesView_SaveDialog_Filter = "CSV files (*.csv)|*.csv";
        public const string FilesView_SaveDialog_Title = "Export file list";
        public const string FilesView_SearchCompleted = "Search finished. Clear the search box to list the whole folder again.";
        public const string FilesView_SetupControlHideMessage = "The tag filter notice will not be shown again.";
        public const string FilesView_SetupControlTagSeperator = ", ";
        public const string FilesView_ShellMenu_Error = "The explorer menu could not be shown.";
        public const string FilesView_Status_ChangingTags = "Changing tags...";
        public const string FilesView_Status_ChangingTags_Add = "Adding tag '{0}' to {1} ({2}/{3})";
        public const string FilesView_Status_ChangingTags_Remove = "Removing tag '{0}' from {1} ({2}/{3})";
        public const string FilesView_Status_ChangingTags_SaveChanges = "Saving changes...";
        public const string FilesView_Status_ClearingTags = "Clearing tags from {0} ({1}/{2})";
        public const string FilesView_Status_EnumeratingFiles = "Listing files...";
        public const string FilesView_Status_EnumeratingFiles_Count = "Listing files, {0} found";
        public const string FilesView_TextChangeError = "The tags could not be changed";
    }
}
