/*
 * Declares the record repository with only the generic Guid-keyed operations.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.PouringOrder.Records;

public interface IPouringOrderRecordRepository : IRepository<PouringOrderRecord, Guid>;
