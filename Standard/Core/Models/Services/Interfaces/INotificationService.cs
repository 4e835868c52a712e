using System.Threading.Tasks;

namespace WindowsWidgets.Standard.Core.Models.Services.Interfaces
{
    /// <summary>
    /// Shows the change log once and asks for a review from time to time.
    /// </summary>
    public interface INotificationService
    {
        Task CheckSeenChangeLog();

        Task CheckReview();

        Task<int> ReviewPrompt();
    }
}
