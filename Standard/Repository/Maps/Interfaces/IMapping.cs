using Microsoft.EntityFrameworkCore;

namespace WindowsWidgets.Standard.Repository.Maps.Interfaces
{
    /// <summary>
    /// Maps the entities onto their tables.
    /// </summary>
    public interface IMapping
    {
        void Map(ModelBuilder modelBuilder);
    }
}
