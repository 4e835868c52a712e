/*
 * Interface with no members; DataRepository implements it.
 */
namespace WindowsWidgets.Standard.Core.Models.Repository.Interfaces
{
    public interface IDataRepository
    {
    }
}
