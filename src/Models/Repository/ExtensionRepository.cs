/*
 * Keeps running widget windows and their stored instance records in step: each method pairs a call
 * on the extension controller (launch, exit, skin, window state or saved data) with the matching
 * change made through the extension instance query. Services are resolved from the Unity container
 * on every property access instead of being held. ReloadInstance runs stored records through
 * LoadWidgetLaunchValidation and hands each record that passes to InsertInstance. DeleteInstance,
 * ReloadInstance and UnloadInstance share one lock, while the skin, bulk window and save methods
 * run without it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Core;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.WPF.Core.Models.Repository.Validation;

using Unity;

namespace WindowsWidgets.WPF.Core.Models.Repository
{
    public class ExtensionRepository : IExtensionRepository
    {
        #region Fields

        /// <summary>
        /// Shared by DeleteInstance, ReloadInstance and UnloadInstance, so that a delete, reload or
        /// unload for a catalog cannot interleave with another of the three.
        /// </summary>
        private object locker = new object();

        #endregion Fields

        #region Constructor

        public ExtensionRepository(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        #region Private Properties

        /// <summary>
        /// Each read resolves from the container again, so a lambda that uses this property many
        /// times asks the container each time.
        /// </summary>
        private IExtensionController ExtensionController {
            get => UnityContainer.Resolve<IExtensionController>();
        }

        private IAddOnRepository AddOnRepository {
            get => UnityContainer.Resolve<IAddOnRepository>();
        }

        private IDialogService DialogService {
            get => UnityContainer.Resolve<IDialogService>();
        }

        private IWindowService WindowService {
            get => UnityContainer.Resolve<IWindowService>();
        }

        private IWidgetRepository WidgetRepository {
            get => UnityContainer.Resolve<IWidgetRepository>();
        }

        private IErrorLogService ErrorLogService {
            get => UnityContainer.Resolve<IErrorLogService>();
        }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Insert validated extension instance.
        /// </summary>
        /// <param name="validatedOutput"></param>
        /// <param name="isUserLaunched"></param>
        public void InsertInstance(ValidatedOutput validatedOutput, bool isUserLaunched)
        {
            // The window is launched before any record is touched, using the instance id, both
            // catalogs and both saved data strings from the validated output.
            ExtensionController.LaunchWidget(
                validatedOutput.ExtensionInstance.Id,
                validatedOutput.SkinExtensionCatalog,
                validatedOutput.WidgetExtensionCatalog,
                validatedOutput.ExtensionInstance.SkinData,
                validatedOutput.ExtensionInstance.WidgetData,
                isUserLaunched
            );

            // Only a user launch adds a new record. ReloadInstance passes false because the
            // records it launches already exist.
            if (isUserLaunched) {
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().AddInstance(validatedOutput.ExtensionInstance);
            }

            // A record that was disabled, for example by UnloadInstance, is marked enabled again
            // once its window has been launched.
            if (!validatedOutput.ExtensionInstance.IsEnabled) {
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().ChangeEnable(validatedOutput.ExtensionInstance.Id, true);
            }

            return;
        }

        /// <summary>
        /// Deletes instance with catalog id.
        /// </summary>
        /// <param name="catalogId"></param>
        public void DeleteInstance(string catalogId)
        {
            lock (locker) {
                // catalogId is matched against skin catalogs here, so oldCatalog is the skin being
                // removed, or null when catalogId names a widget.
                var oldCatalog = AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == catalogId);
                // Each instance tied to catalogId is handled in one of two ways. If catalogId is
                // its widget, the window is exited, the record is deleted, and the return moves on
                // to the next instance. Otherwise the instance only loses its skin.
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(catalogId).ForEach(e => {
                    if (e.WidgetCatalogId == catalogId) {
                        ExtensionController.ExitWidget(e.Id);
                        WidgetRepository.GetQuery<IExtensionInstanceQuery>().DeleteInstance(e.Id);
                        return;
                    }

                    // The replacement is the first skin catalog from a package other than the
                    // removed skin's. When oldCatalog is null, the first catalog with a non-null
                    // package family name is taken, and when no catalog qualifies the stored skin
                    // id becomes null.
                    var skinCatalog = AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault(p => p.PackageFamilyName != oldCatalog?.PackageFamilyName);
                    // The replacement skin starts with empty skin data, and the record and the
                    // window both get it.
                    WidgetRepository.GetQuery<IExtensionInstanceQuery>().UpdateSkin(e.Id, skinCatalog?.GuidIdentifier, "");
                    ExtensionController.ApplySkin(e.Id, skinCatalog, "");
                });
            }
        }

        /// <summary>
        /// Reload instance with catalog id.
        /// </summary>
        /// <param name="catalogId"></param>
        public void ReloadInstance(string catalogId)
        {
            lock (locker) {
                // The reverse of UnloadInstance: the widget's disabled instances that still pass
                // the load checks are launched, and InsertInstance enables their records again.
                var validation = UnityContainer.Resolve<LoadWidgetLaunchValidation>();
                // ToList runs every validation before any instance is launched or re-enabled in
                // this pass, so no check sees changes made by another launch in the same pass.
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(catalogId, false).Where(e => e.WidgetCatalogId == catalogId)
                    .Select(e => validation.Validate(e)).Where(o => !o.IsError).ToList().ForEach(o => InsertInstance(o, false));
            }
        }

        /// <summary>
        /// Unload instance with catalog id.
        /// </summary>
        /// <param name="catalogId"></param>
        public void UnloadInstance(string catalogId)
        {
            lock (locker) {
                // Only enabled records are fetched. Each matching window is exited and its record
                // is kept but disabled, which is what lets ReloadInstance find it later.
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(catalogId, true).ForEach(e => {
                    if (e.WidgetCatalogId == catalogId) {
                        ExtensionController.ExitWidget(e.Id);
                        WidgetRepository.GetQuery<IExtensionInstanceQuery>().ChangeEnable(e.Id, false);
                    }
                });
            }
        }

        /// <summary>
        /// Apply skin by skin catalog id.
        /// </summary>
        /// <param name="extensionIdentifier"></param>
        /// <param name="skinCatalogId"></param>
        /// <param name="skinData"></param>
        public void ApplySingleSkin(string extensionIdentifier, string skinCatalogId, string skinData = "")
        {
            // A skinCatalogId with no matching catalog leaves skinExtension null, yet the record
            // is still updated to that id. A malformed extensionIdentifier makes new Guid throw
            // before anything is stored.
            var skinExtension = AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == skinCatalogId);
            WidgetRepository.GetQuery<IExtensionInstanceQuery>().UpdateSkin(new Guid(extensionIdentifier), skinCatalogId, skinData);
            ExtensionController.ApplySkin(new Guid(extensionIdentifier), skinExtension, skinData);
            return;
        }

        /// <summary>
        /// Apply skin to all once cataalog id.
        /// </summary>
        /// <param name="skinCatalogId"></param>
        /// <param name="skinData"></param>
        public void ApplyAllSkin(string skinCatalogId, string skinData = "")
        {
            // The catalog is looked up once. The same id, catalog and skinData then go to every
            // enabled instance, record first and window second.
            var skinExtensionCatalog = AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == skinCatalogId);
            WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true).ForEach(e => {
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().UpdateSkin(e.Id, skinCatalogId, skinData);
                ExtensionController.ApplySkin(e.Id, skinExtensionCatalog, skinData);
            });

            return;
        }

        /// <summary>
        /// Sets all window position.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void SetAllWindowPosition(int left, int top)
        {
            // Every enabled window gets the same left and top, so all of them end up at the same
            // coordinates.
            WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true).ForEach(e => {
                ExtensionController.SetWindowPosition(e.Id, left, top);
            });
            return;
        }

        /// <summary>
        /// Sets all window top most state.
        /// </summary>
        /// <param name="topMost"></param>
        public void SetAllWindowTopMost(bool topMost)
        {
            // Only open windows change; no stored record is updated for the topmost state.
            WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true).ForEach(e => {
                ExtensionController.SetWindowTopMost(e.Id, topMost);
            });
            return;
        }

        /// <summary>
        /// Focuses all the windows.
        /// </summary>
        public void SetAllWindowForeground()
        {
            WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true).ForEach(e => {
                ExtensionController.SetWindowForeground(e.Id);
            });
            return;
        }

        /// <summary>
        /// Saves all the data of all widgets.
        /// </summary>
        /// <returns></returns>
        public async Task SaveAllWidget()
        {
            var allInstances = WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true);
            foreach (var e in allInstances) {
                // Widgets are asked one at a time, each after the previous widget's data has
                // arrived.
                string widgetData = await ExtensionController.GetSaveableData(e.Id);
                // Null, empty or whitespace results are skipped, so a widget that returns nothing
                // keeps its last stored data.
                if (!string.IsNullOrWhiteSpace(widgetData)) {
                    WidgetRepository.GetQuery<IExtensionInstanceQuery>().UpdateWidgetData(e.Id, widgetData);
                }
            }
        }

        /// <summary>
        /// Exits all started extensions.
        /// </summary>
        /// <returns></returns>
        public async Task ExitAll()
        {
            var allInstances = WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true);
            foreach (var e in allInstances) {
                // Exits run one after another and the records remain, unlike in CloseAll.
                await ExtensionController.ExitWidget(e.Id);
            }
        }

        /// <summary>
        /// Closes all extensions and deletes them from repository.
        /// </summary>
        /// <returns></returns>
        public async Task CloseAll()
        {
            var allInstances = WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true);
            // All exits run at once. Task.WhenAll completes only after every exit has finished,
            // and if any exit faults the await throws and none of the records below is deleted.
            await Task.WhenAll(allInstances.Select(e => ExtensionController.ExitWidget(e.Id)).ToArray());

            foreach (var e in allInstances) {
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().DeleteInstance(e.Id);
            }

        }

        #endregion
    }
}
