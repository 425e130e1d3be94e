// Stand-in for Volo.Abp.Security.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Users;

public class CurrentUser : IScopedDependency
{
    /// <summary>
    /// Id is settable here. ABP reads the current user's id from the claims principal and offers no
    /// setter.
    /// </summary>
    public Guid? Id { get; set; }
}
