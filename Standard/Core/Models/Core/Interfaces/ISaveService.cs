using System.Threading.Tasks;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;

namespace WindowsWidgets.Standard.Core.Models.Core.Interfaces
{
    /// <summary>
    /// Restores stored widgets, launches one chosen by the user and saves widget data.
    /// </summary>
    public interface ISaveService
    {
        void ExecuteLoad();

        void LoadEnabled();

        void LoadDisabled();

        void LoadSingle(ExtensionInstance extensionInstance);

        Task ExecuteSave();
    }
}
