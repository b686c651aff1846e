/*
 * Keys naming configuration settings, such as work-day start and end, attempt limits and yes/no
 * options. No member has an explicit value, so each number is its position counted from zero.
 * Inserting or reordering members renumbers every member after it, which changes the meaning of
 * any number already stored.
 */
namespace Dashboard.DB.Models
{
    public enum ConfigurationFields
    {
        /// <summary>
        /// Being 0, ContractNumber is also the enum's default value.
        /// </summary>
        ContractNumber,
        BegindWorkTime,
        EndWorkTime,
        ContactRefusalDays,
        DeadLineForCalculateSalary,
        TimeStepForCalendar,
        AmontAttemptsForResendingSms,
        MaxTaskFileSize,
        ServicePlanNotifyBeforeInHours,
        AmountAttemptsForSmsAuthorize,
        ReservationCreatedTimeLeftInMinutes,
        ReservationBeforeTimeInHours,
        ProjectName,
        ServicePlanConfirmAdvance,
        CheckPassport,
        ServicePlanCreatePast,
        AskWeighting,
        DisplayName,
        CommisionPercent,
        CreateFastPassage,
        isConsumablesNeed,
        StartContactTicketWithFirstPassage,
        ContactTicketExtraDays,
        IsAddressNeed,
        ConfirmByCard,
        OnCheckReservation,
        NotifyAboutServicePlanCreate,
        BundleOptimize,
        TaskNotificationEnabled,
        PathModuleConfiguragionPath,
        IsPassportNeed,
        IsViewTargetVisit,
        IsViewPatron,
        IsGeneratePact,
        IdEmsServiceGood,
        IdAnalysisServiceGood,
        BackDatingDays,
        BonusPerPerson,
        DiscountPercent,
        IsNeedCommentForTicketBuy
    }
}
