/*
 * Both enums start at zero, so new records default to UnChecked and UnUsed.
 */
namespace Zalvotia.Ics.PouringOrder.Enums;

public enum PouringOrderCheckState
{
    UnChecked,
    Checked
}

public enum PouringOrderRecordBlendState
{
    UnUsed,
    Used
}
