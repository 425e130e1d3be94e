/*
 * Declares the record service: the CRUD calls of ICrudAppService over these DTOs, plus two calls
 * that record a quality or security check and return the updated record.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.PouringOrder.Records.Dtos;

namespace Zalvotia.Ics.PouringOrder.Records;

public interface IPouringOrderRecordAppService :
    ICrudAppService<PouringOrderRecordDto, Guid, PouringOrderRecordPagedAndSortedResultRequestDto, CreatePouringOrderRecordDto, UpdatePouringOrderRecordDto>
{
    Task<PouringOrderRecordDto> UpdateQualityAsync(Guid id, UpdatePouringOrderRecordQualityDto input);
    Task<PouringOrderRecordDto> UpdateSecurityAsync(Guid id, UpdatePouringOrderRecordSecurityDto input);
}
