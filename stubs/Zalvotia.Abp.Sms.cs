// Stand-in for the SMS gateway: the sender logs each message.
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Zalvotia.Abp.Sms;

public class AbpSmsModule : AbpModule;

public class SmsMessage(string[] phoneNumbers)
{
    public string[] PhoneNumbers { get; } = phoneNumbers;
    public string? TemplateId { get; set; }
    public string[] TemplateParamSet { get; set; } = [];
}

public interface ISmsSender
{
    Task SendAsync(SmsMessage message);
}

public class LoggingSmsSender(ILogger<LoggingSmsSender> logger) : ISmsSender, ITransientDependency
{
    public Task SendAsync(SmsMessage message)
    {
        logger.LogInformation("SMS to {PhoneNumbers}, template {TemplateId}, parameters {TemplateParamSet}",
            string.Join(",", message.PhoneNumbers), message.TemplateId, string.Join(",", message.TemplateParamSet));
        return Task.CompletedTask;
    }
}
