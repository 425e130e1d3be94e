/*
 * Declares an empty class with no members or behavior.
 */
namespace Zalvotia.Ics.PouringOrder.Localization;

public class PouringOrderResource;
