using System.Data;

namespace PRIVITIA.Welfare.Common.Data;

public interface IEntityMapper<T>
{
    /// <summary>
    /// Builds an entity out of an IDataReader
    /// </summary>
    /// <param name="cursor"><see cref="IDataReader"/> <see cref="IDataReader.Read"/> 
    /// was called against for iteration</param>
    /// <param name="t"><see cref="Type"/>Entity to map onto.</param>
    /// <param name="overflow">If the <see cref="IDataReader"/> contains more rows, this should be set to <c>True</c></param>
    void MapToEntity(IDataReader cursor, T t, ref bool overflow);

    /// <summary>
    /// Get the array of <see cref="IDataParameter"/> needed to pass all non-primary key, non-auto assigned values
    /// for an update or insert stored procedure
    /// </summary>
    /// <param name="t"><see cref="Type"/> Entity that holds the values to be returned as an array of
    /// <see cref="IDataParameter"/></param>
    /// <returns>An array of <see cref="IDataParameter"/> to be passed to a Insert or Update data method.</returns>
    IDataParameter[] GetParameters(T t);
}
