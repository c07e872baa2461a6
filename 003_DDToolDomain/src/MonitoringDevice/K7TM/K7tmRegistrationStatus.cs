/*
 * Registration progress with explicit numbers 0 to 7, each labelled by a RegistrationStatus
 * resource except None, which uses the Blank resource.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7tmRegistrationStatus
    {
        /// <summary>
        /// None is 0, which is also default(K7tmRegistrationStatus), so an unset field shows the
        /// Blank label.
        /// </summary>
        [Display(Name = nameof(Resources.Blank), ResourceType = typeof(Resources))]
        None = 0,

        [Display(Name = nameof(Resources.RegistrationStatus_WaitingEvaluation), ResourceType = typeof(Resources))]
        WaitingEvaluation = 1,

        [Display(Name = nameof(Resources.RegistrationStatus_UnderEvaluation), ResourceType = typeof(Resources))]
        UnderEvaluation = 2,

        [Display(Name = nameof(Resources.RegistrationStatus_Succeeded), ResourceType = typeof(Resources))]
        Succeeded = 3,

        [Display(Name = nameof(Resources.RegistrationStatus_Failed), ResourceType = typeof(Resources))]
        Failed = 4,

        /// <summary>
        /// Member names and resource keys differ here: RegistrationAborted uses
        /// RegistrationStatus_Aborted, and CommunicationFailure below uses
        /// RegistrationStatus_ComFailed.
        /// </summary>
        [Display(Name = nameof(Resources.RegistrationStatus_Aborted), ResourceType = typeof(Resources))]
        RegistrationAborted = 5,

        [Display(Name = nameof(Resources.RegistrationStatus_ComFailed), ResourceType = typeof(Resources))]
        CommunicationFailure = 6,

        [Display(Name = nameof(Resources.RegistrationStatus_Canceled), ResourceType = typeof(Resources))]
        Canceled = 7
    }
}
