/*
 * Shapes the record API. The read DTO adds display names for the project, unit, part and check
 * users to the stored fields. Create input takes only the basic order data, and update input adds
 * State and BlendState. Two narrow inputs carry the quality and security check results, and the
 * list request adds a QueryType filter to the paging values.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.PouringOrder.Enums;

namespace Zalvotia.Ics.PouringOrder.Records.Dtos;

public class PouringOrderRecordDto : EntityDto<Guid>
{
    public string Code { get; set; }
    public DateTime PouringTime { get; set; }
    public decimal ProdMete { get; set; }
    public Guid? ProjectId { get; set; }
    /// <summary>
    /// The record stores none of these names. The tests expect them filled from the linked
    /// entities, for example ProjectName "Bridge" from the seeded project.
    /// </summary>
    public string ProjectName { get; set; }
    public Guid? UnitProjectId { get; set; }
    public string UnitProjectName { get; set; }
    public Guid? PartProjectId { get; set; }
    public string PartProjectName { get; set; }
    public Guid? ComponentId { get; set; }
    public PouringOrderCheckState State { get; set; }
    public PouringOrderCheckState QualityState { get; set; }
    public Guid? QualityUserId { get; set; }
    public string QualityUserName { get; set; }
    public PouringOrderCheckState SecurityState { get; set; }
    public DateTime? SecurityTime { get; set; }
    public Guid? SecurityUserId { get; set; }
    public string SecurityUserName { get; set; }
    public string Recipe { get; set; }
    public PouringOrderRecordBlendState BlendState { get; set; }
}

public class CreatePouringOrderRecordDto
{
    public string Code { get; set; }
    public DateTime PouringTime { get; set; }
    public decimal ProdMete { get; set; }
    public Guid? ProjectId { get; set; }
    public Guid? UnitProjectId { get; set; }
    public Guid? PartProjectId { get; set; }
    public Guid? ComponentId { get; set; }
}

public class UpdatePouringOrderRecordDto : CreatePouringOrderRecordDto
{
    public PouringOrderCheckState State { get; set; }
    public PouringOrderRecordBlendState BlendState { get; set; }
}

public class UpdatePouringOrderRecordQualityDto
{
    public PouringOrderCheckState QualityState { get; set; }
}

public class UpdatePouringOrderRecordSecurityDto
{
    public PouringOrderCheckState SecurityState { get; set; }
    public DateTime? SecurityTime { get; set; }
    public string Recipe { get; set; }
}

public class PouringOrderRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// QueryType stays null when the query string omits it. The tests use the values Q, S and BI.
    /// </summary>
    public string QueryType { get; set; }
}
