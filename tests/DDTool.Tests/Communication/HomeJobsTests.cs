/*
 * Exercises home screen jobs against devices started by StartStandIn. SecuritySettingsService
 * enables the KM security function under a scripted user, and a K7TM log is read and exported to
 * CSV. ScriptedUserInteraction replaces the dialogs: notifications run their OK action, questions
 * are answered no, and password prompts are counted and either answered with a fixed text or
 * cancelled. EnableSecurityFunction reads the settings, switches the function on and writes,
 * waiting for the service's Updated event after each step. The tests then check the device
 * registers and the state of both the service and the Km object.
 */
using DDTool.Application.DataFile;
using DDTool.Application.Settings.SecuritySettings;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using Xunit;

namespace DDTool.Tests.Communication;

/// <summary>Home screen jobs that talk to a device: the KM security function (16) and the K7TM log read (17).</summary>
public sealed class HomeJobsTests : StandInTests
{
    /// <summary>Answers every password request with Password, or cancels it when Password is null.</summary>
    private sealed class ScriptedUserInteraction : IUserInteractionService
    {
        /// <summary>
        /// When Password is null, every password prompt is cancelled.
        /// </summary>
        public string? Password { get; init; }
        public int PasswordRequests { get; private set; }

        public void Notify(string title, string message, Action? okAction = null) => okAction?.Invoke();
        public void Wait(string title, string message, Action? cancelAction) { }
        /// <summary>
        /// Every question is answered no, and the yes action never runs.
        /// </summary>
        public void Ask(string title, string message, Action? yesAction, Action? noAction) => noAction?.Invoke();
        public void Clear() { }

        public void RequestForInput(string title, string message, InputTextInfo inputTextInfo, Func<string, bool> canOk, Action<string> okAction, Action? cancelAction = null)
        {
            PasswordRequests++;
            // The password goes to okAction only if canOk accepts it; otherwise the cancel action
            // runs.
            if (Password is not null && canOk(Password)) okAction(Password);
            else cancelAction?.Invoke();
        }
    }

    private async Task<(SecuritySettingsService service, Km km)> EnableSecurityFunction(IUserInteractionService userInteraction, System.Net.IPAddress address)
    {
        var communicationServices = new CommunicationServiceContainer();
        // The settings service receives communication services through a container, so a KM
        // service is registered into one first.
        communicationServices.RegisterItem<IKmCommunicationService>(new KmCommunicationService(modbus));
        var km = new Km();
        var service = new SecuritySettingsService(communicationServices, userInteraction, address, km, () => { });
        var finished = new TaskCompletionSource();
        // Updated completes the current TaskCompletionSource; TrySetResult ignores further events
        // once it is completed.
        service.Updated += (s, e) => finished.TrySetResult();

        service.SettingsRead.Execute();
        await finished.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // A fresh TaskCompletionSource is needed before the write, or the await would return at
        // once on the one the read already completed.
        finished = new TaskCompletionSource();
        service.SecurityFunctionEnabledDisabled = SecurityFunctionEnabledDisabled.Enable;
        service.SettingsWrite.Execute();
        // A successful write ends with the device's software reset and its 10 s link-up wait.
        await finished.Task.WaitAsync(TimeSpan.FromSeconds(30));
        return (service, km);
    }

    [Fact]
    public async Task KmSecurityFunctionIsEnabledWithThePasswordTwice()
    {
        var address = StartStandIn("KM");
        var userInteraction = new ScriptedUserInteraction { Password = "pump-2026" };

        var (service, km) = await EnableSecurityFunction(userInteraction, address);

        // Enabling asks for the password twice, and both prompts get the same answer.
        Assert.Equal(2, userInteraction.PasswordRequests);
        // The assertions read the registers of unit 1 at 0xC300 and 0xCA00 directly from the first
        // started device.
        Assert.Equal((ushort)SecurityFunctionEnabledDisabled.Enable, standIns[0][1, 0xC300]);
        Assert.NotEqual(0, standIns[0][1, 0xCA00]);
        Assert.Equal(SecurityFunctionEnabledDisabled.Enable, km.SecurityFunctionEnabledDisabled);
        Assert.Equal(SecurityFunctionEnabledDisabled.Enable, service.SecurityFunctionEnabledDisabled);
    }

    [Fact]
    public async Task KmSecurityFunctionIsLeftAsItIsWhenThePasswordPromptIsCancelled()
    {
        var address = StartStandIn("KM");

        var (service, _) = await EnableSecurityFunction(new ScriptedUserInteraction(), address);

        // With the prompt cancelled, neither register changes and the service goes back to showing
        // Disable.
        Assert.Equal((ushort)SecurityFunctionEnabledDisabled.Disable, standIns[0][1, 0xC300]);
        Assert.Equal(0, standIns[0][1, 0xCA00]);
        Assert.Equal(SecurityFunctionEnabledDisabled.Disable, service.SecurityFunctionEnabledDisabled);
    }

    [Fact]
    public async Task K7tmLogIsReadIntoACsvFile()
    {
        var address = StartStandIn("K7TM");
        IK7tmCommunicationService service = new K7tmCommunicationService(modbus);
        var k7tm = new K7tm();
        IDataFileService dataFileService = new DataFileService(new CsvReader(), new CsvWriter());
        var folder = Directory.CreateTempSubdirectory().FullName;

        // ReadLog fills the channel parameters of k7tm, which the export then writes to a file in
        // the temporary folder.
        Assert.True((await service.ReadLog(address, 1, k7tm, Guid.NewGuid())).IsSucceeded);
        var path = dataFileService.ExportK7tmLogDataFile(folder, k7tm.ChannelParameters);

        Assert.StartsWith("K7tmLog_", Path.GetFileName(path));
        // Index 2 skips the two header lines to reach the first record.
        var firstRecord = File.ReadAllLines(path)[2].Split(',');
        // The first column is 100 as written; each following column is the raw value scaled by its
        // feature's decimal place.
        Assert.Equal(["100", Scaled(25, k7tm.GetFeaturesDecimalPlace("RRVCR", 1)), Scaled(200, k7tm.GetFeaturesDecimalPlace("VOLV", 1)), Scaled(10, k7tm.GetFeaturesDecimalPlace("CURV", 1))],
            firstRecord.Take(4));
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// For example, raw 25 with one decimal place gives 2.5, formatted with the current culture, as
    /// the file is expected to be.
    /// </summary>
    private static string Scaled(int raw, int decimalPlace) => (raw / Math.Pow(10, decimalPlace)).ToString();
}
