/*
 * Pairs one machine with the monitoring device that watches it, together with that pair's logging,
 * alarm and feature-picking settings, as a single serializable entity. Each pair gets its own new
 * Guid, and the settings objects start as fresh defaults.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.FeaturesPicking;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using System.Runtime.Serialization;

namespace DDTool.Application.MachineAndMonitoringDevices
{
	/// <summary>
	/// MonitoringDevice is typed as an interface, so each concrete device type is listed for the
	/// serializer to accept.
	/// </summary>
	[DataContract(Namespace = "")]
	[KnownType(typeof(K7dd))]
	[KnownType(typeof(K6pm))]
	[KnownType(typeof(K6cm))]
	[KnownType(typeof(K7ge))]
	[KnownType(typeof(K7tm))]
	[KnownType(typeof(Km))]
	public class MachineAndMonitoringDevice : Entity
	{
        [DataMember]
		public Machine.Machine Machine { get; private set; }
		[DataMember]
		public IMonitoringDevice MonitoringDevice { get; private set; }
		[DataMember]
		public LoggingInfo LoggingInfo { get; private set; } = new LoggingInfo();
		[DataMember]
		public AlarmSettingsInfo AlarmSettingsInfo { get; private set; } = new AlarmSettingsInfo();
		[DataMember]
		public FeaturesPickingInfo FeaturesPickingInfo { get; private set; } = new FeaturesPickingInfo();

		/// <summary>
		/// Builds a new Machine from the name; the device instance is stored as passed, not copied.
		/// </summary>
		internal MachineAndMonitoringDevice(
			string machineName,
			IMonitoringDevice monitoringDevice
			) : base(Guid.NewGuid())
		{
			Machine = new Machine.Machine(machineName);
			MonitoringDevice = monitoringDevice;
		}
	}
}
