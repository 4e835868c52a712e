/*
 * Exercises two services on real files: the FileService that makes, finds and removes shadow
 * copies of an add-on package, and the ErrorLogService that writes exceptions to a log file under
 * local application data. The first test builds a package folder inside the LauncherContainer's
 * temporary folder and copies it under the shadow root. The second builds its own small container,
 * so that its log file has a unique name and can be deleted afterward.
 */
using System;
using System.IO;
using ExtensionHosting.Models.Services;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Tests.Support;
using WindowsWidgets.WPF.Core.Models.Services;
using Xunit;

namespace WindowsWidgets.Tests.ExtensionHosting
{
    public class ServiceTests
    {
        /// <summary>
        /// The shadow-copy cycle of AppAddOnManager and AddOn on the real FileService.
        /// </summary>
        [Fact]
        public void ShadowCopyIsMadeFoundAndCleanedUp()
        {
            using var launcher = new LauncherContainer();
            var files = launcher.Container.Resolve<IFileService>();
            var shadowRoot = launcher.Container.Resolve<IEnvironmentConstants>().ShadowCopyPath;
            var package = Path.Combine(launcher.Folder, "Package");
            // netcoreapp3.0 matches the SupportedNetVersions that LauncherContainer registers.
            var executable = Path.Combine(package, "netcoreapp3.0", "Clock.exe");
            Directory.CreateDirectory(Path.Combine(package, "Definitions"));
            Directory.CreateDirectory(Path.GetDirectoryName(executable));
            File.WriteAllText(executable, "v1");
            // The copy goes under the shadow root; later lookups find it by the part of this name
            // that comes before its trailing digits.
            var copy = Path.Combine(shadowRoot, "Clock_8wekyb3d8bbwe1700000000");

            files.CopyIfNotExists(package, copy);
            File.WriteAllText(executable, "v2");
            // The destination already exists now, so the file rewritten to v2 is not copied again;
            // the copy must still read v1.
            files.CopyIfNotExists(package, copy);

            Assert.Equal("v1", File.ReadAllText(Path.Combine(copy, "netcoreapp3.0", "Clock.exe")));
            // The empty Definitions folder is copied as well as the files.
            Assert.True(Directory.Exists(Path.Combine(copy, "Definitions")));
            // GetSubFolders gives folder names, not full paths.
            Assert.Equal(new[] { "Clock_8wekyb3d8bbwe1700000000" }, files.GetSubFolders(shadowRoot));
            // A folder that does not exist gives an empty result, not an exception.
            Assert.Empty(files.GetSubFolders(Path.Combine(launcher.Folder, "missing")));
            // A subfolder is found when its name contains the text, and the full path is returned.
            Assert.Equal(copy, files.GetDirectoryThatContains(shadowRoot, "Clock_8wekyb3d8bbwe"));
            Assert.Null(files.GetDirectoryThatContains(shadowRoot, "Other_8wekyb3d8bbwe"));
            // The search goes down through the copy to reach the netcoreapp3.0 folder.
            Assert.Equal(Path.Combine(copy, "netcoreapp3.0"), files.SearchForExistingFolderPath(shadowRoot, new[] { "netcoreapp3.0" }));
            Assert.Null(files.SearchForExistingFolderPath(Path.Combine(launcher.Folder, "missing"), new[] { "netcoreapp3.0" }));

            files.TryCleanupFiles(copy);
            // A null path is accepted, and nothing is logged for it, as the empty log shows below.
            files.TryCleanupFiles(null);

            Assert.False(Directory.Exists(copy));
            Assert.Empty(launcher.ErrorLog.Entries);
        }

        [Fact]
        public void ErrorLogKeepsTheExceptionAndShowsTheDialogMessage()
        {
            // Only the constants and the dialog service are registered; the Guid in LogDisplayName
            // gives this run a log file that no other run uses.
            var container = new UnityContainer();
            var name = "WindowsWidgetsTests-" + Guid.NewGuid().ToString("N");
            container.RegisterInstance<ICommonConstants>(new CommonConstants { LogDisplayName = name });
            container.RegisterSingleton<IDialogService, DialogService>();
            string shownTitle = null;
            var dialogs = container.Resolve<IDialogService>();
            // xunit waits for ShowMessage (async void) to finish, so the dialog is answered at once.
            dialogs.DialogOpened = (title, page, content, buttons) =>
            {
                shownTitle = title;
                dialogs.CloseDialog(true);
            };
            var errorLog = new ErrorLogService(container);
            // The log file is expected in local application data, named after LogDisplayName with
            // a .log ending.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name + ".log");
            try
            {
                errorLog.LogException("SaveService", "ExecuteSave", new InvalidOperationException("disk full"));
                // The title passed here is what the dialog shows, as DialogOpened records.
                errorLog.LogExceptionWithDialog("Widget", "Launch", "Could not start", new IOException("no file"));

                var lines = File.ReadAllLines(path);
                Assert.Equal(2, lines.Length);
                // Each line holds the sender, the action and the exception's type and message,
                // separated by tabs.
                Assert.Contains("SaveService\tExecuteSave\tSystem.InvalidOperationException: disk full", lines[0]);
                Assert.Contains("no file", lines[1]);
                Assert.Equal("Widget", shownTitle);
            }
            finally
            {
                // The file is deleted in finally, so a failed assertion does not leave it behind.
                File.Delete(path);
            }
        }
    }
}
