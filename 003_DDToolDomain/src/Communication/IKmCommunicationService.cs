/*
 * Contract for talking to a Km device. It inherits the password, nonce, lock, connect and
 * disconnect members of IPasswordProtectableDeviceCommunicationService and adds connection tests,
 * address and settings transfers, status and measurement reads, and software resets. Most calls
 * take the Km object itself and the rest take an IP address. Every call takes a cancelId Guid of
 * the kind Cancel receives.
 */
using System.Net;
using DDTool.Domain.MonitoringDevice.KM;

namespace DDTool.Domain.Communication;

public interface IKmCommunicationService : IPasswordProtectableDeviceCommunicationService
{
    /// <summary>
    /// Pairs with IsInCommunicationProcess; the event carries plain EventArgs, so handlers read the
    /// property to learn the new state.
    /// </summary>
    event EventHandler OnIsInCommunicationProcessChanged;

    bool IsInCommunicationProcess { get; }

    Task<CommunicationResults<(bool isConnectionCutOff, bool isNotKm)>> CommunicationTest(IPAddress ipAddress, Km km, Guid cancelId);

    Task<CommunicationResults> WriteCommunicationAddressesWithoutConnectionOpen(
        IPAddress targetIPAddress,
        byte[] ipAddressBytes,
        byte[] subnetmaskBytes,
        byte[] defaultGatewayBytes,
        Km km, Guid cancelId);

    Task<CommunicationResults> ReadInitialSettings(Km km, Guid cancelId);

    Task<CommunicationResults> WriteFirstInitialSettingsWithoutConnectionOpen(Km km, Guid cancelId);
    
    Task<CommunicationResults> WriteSecondInitialSettingsWithoutConnectionOpen(Km km, Guid cancelId);

    Task<CommunicationResults<KmStatus>> ReadStatus(Km km, Guid cancelId);

    /// <summary>
    /// The payload type is a nullable tuple, so callers must check HasValue before reading
    /// measurementsSource or status.
    /// </summary>
    Task<CommunicationResults<(KmMonitoringMeasurements measurementsSource, KmStatus status)?>> ReadMeasurementsAndStatusKeepingConnection(IPAddress ipAddress,
                                                                                                                 IReadOnlyList<KmMeasurements> measurementsSource,
                                                                                                                 Guid cancelId);
    Task<CommunicationResults> OrderToSoftwareReset(IPAddress ipAddress, Guid cancelId);
    
    Task<CommunicationResults> OrderToSoftwareResetWithoutConnectionOpen(IPAddress ipAddress, Guid cancelId);
    
    Task<CommunicationResults> ReadOptionalSettings(Km km, Guid cancelId);

    Task<CommunicationResults> WriteOptionalSettingsWithoutConnectionOpen(Km km, Guid cancelId);

    Task<CommunicationResults<double?>> ReadMeasurementsValueKeepingConnection(IPAddress ipAddress,
                                                                               KmMeasurements targetMeasurements,
                                                                               Guid cancelId);
    Task<CommunicationResults<KmStatus>> ReadStatusKeepingConnection(Km km, Guid cancelId);

    /// <summary>
    /// Same signature as Cancel in the base interface; one public Cancel on an implementing class
    /// satisfies both.
    /// </summary>
    void Cancel(Guid cancelId);
}
