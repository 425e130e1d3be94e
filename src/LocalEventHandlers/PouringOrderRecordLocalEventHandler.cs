/*
 * Checks the order of a pouring order record's check states on every change, syncs the linked
 * component's pouring-order flag, state and completion time, and then texts a phone list from
 * settings. Validation runs first, so a rejected change throws before the component is touched or
 * any SMS is sent.
 */
using Zalvotia.Abp.Sms;
using Zalvotia.Ics.Cpm.Enums;
using Zalvotia.Ics.Cpm.InventoryManagement;
using Zalvotia.Ics.PouringOrder.Enums;
using Zalvotia.Ics.PouringOrder.Localization;
using Zalvotia.Ics.PouringOrder.Records;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.Settings;

namespace Zalvotia.Ics.PouringOrder.LocalEventHandlers;

public class PouringOrderRecordLocalEventHandler :
    ILocalEventHandler<EntityChangedEventData<PouringOrderRecord>>,
    ITransientDependency
{
    private readonly ICpmComponentRepository _componentRepository;
    private readonly ISmsSender _smsSender;
    private readonly ISettingProvider _settingProvider;
    private readonly IStringLocalizer L;
    
    public PouringOrderRecordLocalEventHandler(ICpmComponentRepository componentRepository,
        ISmsSender smsSender,
        ISettingProvider settingProvider,
        IStringLocalizerFactory stringLocalizerFactory)
    {
        _componentRepository = componentRepository;
        _smsSender = smsSender;
        _settingProvider = settingProvider;
        L = stringLocalizerFactory.Create<PouringOrderResource>();
    }

    public async Task HandleEventAsync(EntityChangedEventData<PouringOrderRecord> eventData)
    {
        var entity = eventData.Entity;

        // A record with State Checked may not have QualityState UnChecked; the next check applies
        // the same rule to QualityState against SecurityState.
        if (entity.State == PouringOrderCheckState.Checked && entity.QualityState == PouringOrderCheckState.UnChecked)
        {
            throw new UserFriendlyException(L["StateCanNoUnCheckedMessage"]);
        }

        if (entity.QualityState == PouringOrderCheckState.Checked && entity.SecurityState == PouringOrderCheckState.UnChecked)
        {
            throw new UserFriendlyException(L["QualityStateCanNoUnCheckedMessage"]);
        }

        if (entity.ComponentId is not null)
        {
            // If the component is null, only the SMS step runs. Changes are made on the loaded
            // object, and this handler makes no update call.
            var component = await _componentRepository.GetAsync(entity.ComponentId.Value, true);
            if (component is not null)
            {
                // PouringOrderState always ends as the opposite of IsDeleted, and is assigned only
                // when it differs. For example, a deleted record (true) turns a true flag to
                // false.
                if(component.PouringOrderState == entity.IsDeleted)
                {
                    component.PouringOrderState = !entity.IsDeleted;
                }
                // With SecurityState Checked, a component already in either SecurityChecked state
                // rejects the change with that state's own message.
                if (entity.SecurityState == PouringOrderCheckState.Checked)
                {
                    switch (component.CpmComponentState)
                    {
                        case CpmComponentState.SecurityCheckedYRK:
                            throw new UserFriendlyException(L["SecurityStateNoUnCheckedMessageYRK"]);
                        case CpmComponentState.SecurityCheckedYCK:
                            throw new UserFriendlyException(L["SecurityStateNoUnCheckedMessageYCK"]);
                        default:
                            break;
                    }
                }

                // Only a record that is not deleted and has SecurityState UnChecked maps to
                // TestRoomCheckedUnSecurity; any other case maps to TestRoomChecked.
                var cpmComponentState = !entity.IsDeleted && entity.SecurityState == PouringOrderCheckState.UnChecked ?
                    CpmComponentState.TestRoomCheckedUnSecurity : CpmComponentState.TestRoomChecked;

                if (component.CpmComponentState != cpmComponentState)
                {
                    component.CpmComponentState = cpmComponentState;

                    // CompleteTime is rewritten only when the state changes: it takes SecurityTime
                    // for TestRoomCheckedUnSecurity and is cleared otherwise.
                    component.CompleteTime = cpmComponentState == CpmComponentState.TestRoomCheckedUnSecurity ?
                        entity.SecurityTime : null;
                }
            }
        }

        //质检检测推送消息
        if (entity.State == PouringOrderCheckState.UnChecked && entity.QualityState != PouringOrderCheckState.UnChecked )
        {
            // All three branches need State UnChecked and are tried top-down: QualityState not
            // UnChecked comes first, then SecurityState not UnChecked, then all three UnChecked;
            // any other State sends nothing.
            string phoneNumbersStr = await _settingProvider.GetOrNullAsync("Ics.PouringOrder.QualityPhoneNumbers");
            await SendSmsAsync("1742234", phoneNumbersStr, new[] {"浇筑令质检检测", entity.Code });
        }
        //试验室检测推送消息
        else if (entity.State == PouringOrderCheckState.UnChecked && entity.QualityState == PouringOrderCheckState.UnChecked && entity.SecurityState != PouringOrderCheckState.UnChecked)
        {
            string phoneNumbersStr = await _settingProvider.GetOrNullAsync("Ics.PouringOrder.SecurityUserPhoneNumbers");
            await SendSmsAsync("1742234", phoneNumbersStr, new[] { "浇筑令试验室检测", entity.Code });
        }
        //审核完成推送消息
        else if (entity.State == PouringOrderCheckState.UnChecked && entity.QualityState == PouringOrderCheckState.UnChecked && entity.SecurityState == PouringOrderCheckState.UnChecked)
        {
            string phoneNumbersStr = await _settingProvider.GetOrNullAsync("Ics.PouringOrder.BlendPhoneNumbers");
            // This template takes the code, the pouring date as yyyy-MM-dd and ProdMete as text,
            // with no stage label.
            await SendSmsAsync("1743143", phoneNumbersStr, new[] { entity.Code, entity.PouringTime.ToString("yyyy-MM-dd"), entity.ProdMete.ToString() });
        }
    }

    /// <summary>
    /// The setting is a comma-separated list, and a null or empty value sends nothing. An entry
    /// with no "+86" anywhere gets it prepended, so "123,+86456" becomes "+86123" and "+86456", and
    /// one message goes to all of them.
    /// </summary>
    private async Task SendSmsAsync(string templateId, string? phoneNumbersStr, string[] templateParamSet)
    {
        if (string.IsNullOrEmpty(phoneNumbersStr))
        {
            return;
        }

        //手机号码改成 +86*********** 的形式
        var phoneNumbers = phoneNumbersStr.Split(',')
            .Select(item => item.IndexOf("+86") >= 0 ? item : ("+86" + item)).ToArray();

        var message = new SmsMessage(phoneNumbers)
        {
            TemplateId = templateId,
            TemplateParamSet = templateParamSet
        };

        await _smsSender.SendAsync(message);
    }
}
