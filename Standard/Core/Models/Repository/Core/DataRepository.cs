/*
 * Empty class implementing IDataRepository, which itself declares no members.
 */
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;

namespace WindowsWidgets.Standard.Core.Models.Repository.Core
{
    public class DataRepository : IDataRepository
    {
    }
}
