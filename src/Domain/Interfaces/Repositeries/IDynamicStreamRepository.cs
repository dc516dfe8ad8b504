using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Dashboard.Backend.Domain.Models;

namespace Dashboard.Backend.Domain.Interfaces.Repositeries
{
    /// <summary>
    /// Streams are keyed by Guid, except GetStreamsByTableName; every method is async and takes no
    /// cancellation token.
    /// </summary>
    public interface IDynamicStreamRepository
    {
        Task<DynamicStream> GetById(Guid id);

        Task<DynamicStream> GetByIdNoTracking(Guid dynamicStreamId);

        Task<ColumnField> GetColumnByColumnId(Guid id);

        Task<DynamicStream> GetDynamicStreamMeasuresAndDimensionsById(Guid id);

        /// <summary>
        /// Exists the specified date model dynamic stream identifier.
        /// </summary>
        /// <param name="dateModelDynamicStreamId">The date model dynamic stream identifier.</param>
        Task<bool> Exists(Guid dateModelDynamicStreamId);
        Task<List<DynamicStream>> All();

        /// <summary>
        /// The predicate is an Expression rather than a Func, so EF Core can translate it into the
        /// query. It should use only members EF Core can translate.
        /// </summary>
        Task<List<DynamicStream>> FindBy(Expression<Func<DynamicStream, bool>> predicate);

        /// <summary>
        /// Checks the name of the table name exist in other streams.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="streamId">The stream identifier.</param>
        Task<bool> CheckTableNameExistInOtherStreams(string tableName, Guid streamId);

        Task Insert(DynamicStream dynamicStream);

        /// <summary>
        /// Deletes the by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        Task<bool> DeleteById(Guid id);

        /// <summary>
        /// Update takes the replacement stream as a whole object, not changed fields; UpdateAll
        /// does the same for a list.
        /// </summary>
        Task<bool> Update(DynamicStream newDynamicStream);

        /// <summary>
        /// Several methods load streams with different amounts of related data; choose by what the
        /// caller reads.
        /// </summary>
        Task<List<DynamicStream>> GetDynamicStreamsByIds(List<Guid> dynamicStreamIds);

        Task<bool> UpdateAll(List<DynamicStream> newDynamicStream);

        /// <summary>
        /// Gets the streams by name of the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        Task<DynamicStream> GetStreamsByTableName(string tableName);

        Task<List<DynamicStream>> GetDynamicStreamsByIdsNoInclude(List<Guid> dynamicStreamIds);

        Task<List<DynamicStream>> AllStreamsWithAttributesAndDateDimensionsMinimal();

        Task<List<DynamicStream>> AllStreamsOnlyMinimal();
    }
}
