/*
 * Supplies the checks for launching a user widget instance: the widget catalog must exist, its
 * version must be supported by the host, and the number of stored instances for that catalog must
 * stay under the catalog's limit. Each check pairs a predicate over the instance, skin catalog and
 * widget catalog with a function that builds its error message. The repository and constants are
 * resolved from the container on each access, so the instance count is read fresh every time a
 * check is evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Common.Utilities.Extensions;
using WindowsWidgets.Standard.Core.Models.Repository.Core;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.Repository.Validation
{
    public class UserWidgetLaunchValidation : LaunchValidationBase
    {
        public UserWidgetLaunchValidation(IUnityContainer unityContainer) : base(unityContainer)
        {
            // Kept in this class as well so the properties below can resolve services.
            UnityContainer = unityContainer;
        }

        IUnityContainer UnityContainer { get; set; }
        IWidgetRepository WidgetRepository => UnityContainer.Resolve<IWidgetRepository>();
        ICommonConstants CommonConstants => UnityContainer.Resolve<ICommonConstants>();

        /// <summary>
        /// The list is rebuilt on every read, and the checks are listed in order: the first rejects
        /// a missing widget catalog, so the later ones can dereference it.
        /// </summary>
        public override List<ValidationInput> WidgetValidations =>
            new List<ValidationInput>()
            {
                new ValidationInput()
                {
                    IsValidCondition = (ExtensionInstance ext, ISkinExtensionCatalog skin, IWidgetExtensionCatalog widget) =>
                    {
                        return widget != null;
                    },

                    ErrorMsg = (ext) =>
                    {
                        // The message does not use its argument, since this check fails exactly
                        // when the widget catalog is null.
                        return "Widget(s) not found. It may have been uninstalled from your machine.";
                    }
                },
                new ValidationInput()
                {
                    IsValidCondition = (ExtensionInstance ext, ISkinExtensionCatalog skin, IWidgetExtensionCatalog widget) =>
                    {
                        // Delegates to the version extension, comparing the catalog's version with
                        // the host's ExtensionVersion constant.
                        return widget.Version.IsSupportedVersion(CommonConstants.ExtensionVersion);
                    },

                     ErrorMsg = (widget) =>
                     {
                         return "Could not launch " + widget.DisplayName + ". Unsupported widget version.";
                     }
                },

                new ValidationInput()
                {
                    IsValidCondition = (ExtensionInstance ext, ISkinExtensionCatalog skin, IWidgetExtensionCatalog widget) =>
                    {
                        var numOfInstances = WidgetRepository.GetQuery<IExtensionInstanceQuery>().NumberOfInstances(ext.WidgetCatalogId);
                        // The comparison is strict: with MaximumInstances 3, two stored instances
                        // pass and three fail; a limit of 0 rejects every launch.
                        return numOfInstances < widget.MaximumInstances;

                    },

                     ErrorMsg = (widget) =>
                     {
                         return "Could not launch " + widget.DisplayName + ". Exceeded maximum allowed.";
                     }
                }
            };
    } 
}
