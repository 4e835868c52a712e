using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace ExtensionHosting.Models.Services
{
    /// <summary>
    /// File system work for the add-on shadow copies and the data files. Lookups give nothing (an
    /// empty list or null) for a missing path; failures other than a failed copy are logged.
    /// </summary>
    public class FileService : IFileService
    {
        #region Constructor

        public FileService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();

        #endregion Property Injection

        #region Public Methods

        /// <summary>
        /// Creates the folder and an empty file when missing; an existing file is left as it is.
        /// A failure is logged and the path still returned.
        /// </summary>
        public string CreateFileIfNotExists(string filePath)
        {
            try
            {
                var folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(FileService), nameof(CreateFileIfNotExists), e);
            }

            return filePath;
        }

        /// <summary>
        /// Names (not paths) of the folders directly under the path, read at once.
        /// </summary>
        public IEnumerable<string> GetSubFolders(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.GetDirectories(folderPath).Select(Path.GetFileName).ToList();
        }

        /// <summary>
        /// Deletes the folder tree, read-only files included. A null or missing path is ignored; a
        /// locked file stops the deletion, which is logged, not thrown.
        /// </summary>
        public void TryCleanupFiles(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return;
            }

            try
            {
                // Copies of packaged files keep their read-only flag, which would block deletion.
                foreach (var file in Directory.EnumerateFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }

                Directory.Delete(folderPath, true);
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(FileService), nameof(TryCleanupFiles), e);
            }
        }

        /// <summary>
        /// Copies the folder tree, creating the destination; files that already exist there are
        /// left as they are. A failure is thrown, so the caller does not record a partial copy.
        /// </summary>
        public void CopyIfNotExists(string sourcePath, string destinationPath)
        {
            Directory.CreateDirectory(destinationPath);
            foreach (var folder in Directory.EnumerateDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(destinationPath, Path.GetRelativePath(sourcePath, folder)));
            }

            foreach (var file in Directory.EnumerateFiles(sourcePath, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(destinationPath, Path.GetRelativePath(sourcePath, file));
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
        }

        /// <summary>
        /// Full path of the first folder directly under the root whose name contains the text
        /// (ignoring case), or null.
        /// </summary>
        public string GetDirectoryThatContains(string rootPath, string text)
        {
            try
            {
                if (string.IsNullOrEmpty(rootPath) || string.IsNullOrEmpty(text) || !Directory.Exists(rootPath))
                {
                    return null;
                }

                return Directory.EnumerateDirectories(rootPath)
                    .FirstOrDefault(folder => Path.GetFileName(folder).Contains(text, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(FileService), nameof(GetDirectoryThatContains), e);
                return null;
            }
        }

        /// <summary>
        /// Full path of the first folder at any depth under the root named one of the names
        /// (ignoring case), or null, also for a missing root.
        /// </summary>
        public string SearchForExistingFolderPath(string rootPath, string[] folderNames)
        {
            try
            {
                if (string.IsNullOrEmpty(rootPath) || folderNames == null || !Directory.Exists(rootPath))
                {
                    return null;
                }

                return Directory.EnumerateDirectories(rootPath, "*", SearchOption.AllDirectories)
                    .FirstOrDefault(folder => folderNames.Contains(Path.GetFileName(folder), StringComparer.OrdinalIgnoreCase));
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(FileService), nameof(SearchForExistingFolderPath), e);
                return null;
            }
        }

        #endregion Public Methods
    }
}
