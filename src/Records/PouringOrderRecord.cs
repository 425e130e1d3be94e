/*
 * Stores one pouring order: its code, pouring time and quantity, optional ids of project, unit,
 * part and component, three check states with their users and security time, a recipe and a blend
 * state. As an ISoftDelete entity it is deleted by setting IsDeleted, which the DbContext's filter
 * then hides.
 */
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.PouringOrder.Enums;

namespace Zalvotia.Ics.PouringOrder.Records;

public class PouringOrderRecord : Entity<Guid>, ISoftDelete
{
    public string? Code { get; set; }
    public DateTime PouringTime { get; set; }
    public decimal ProdMete { get; set; }
    public Guid? ProjectId { get; set; }
    public Guid? UnitProjectId { get; set; }
    public Guid? PartProjectId { get; set; }
    public Guid? ComponentId { get; set; }
    public PouringOrderCheckState State { get; set; }
    public PouringOrderCheckState QualityState { get; set; }
    public Guid? QualityUserId { get; set; }
    public PouringOrderCheckState SecurityState { get; set; }
    public DateTime? SecurityTime { get; set; }
    public Guid? SecurityUserId { get; set; }
    public string? Recipe { get; set; }
    public PouringOrderRecordBlendState BlendState { get; set; }
    public bool IsDeleted { get; set; }
}
