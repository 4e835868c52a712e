using System.Collections.Generic;

namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// File system work for the add-on shadow copies and the data files.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// Creates the file and its folder when missing and returns its path.
        /// </summary>
        string CreateFileIfNotExists(string filePath);

        /// <summary>
        /// Names of the folders directly under the path; none when the path does not exist.
        /// </summary>
        IEnumerable<string> GetSubFolders(string folderPath);

        /// <summary>
        /// Deletes a folder tree; a null, missing or locked path is left as it is.
        /// </summary>
        void TryCleanupFiles(string folderPath);

        /// <summary>
        /// Copies a folder tree, leaving files that already exist at the destination.
        /// </summary>
        void CopyIfNotExists(string sourcePath, string destinationPath);

        /// <summary>
        /// The first folder under the root whose name contains the text, or null.
        /// </summary>
        string GetDirectoryThatContains(string rootPath, string text);

        /// <summary>
        /// The first folder at any depth under the root that has one of the names, or null.
        /// </summary>
        string SearchForExistingFolderPath(string rootPath, string[] folderNames);
    }
}
