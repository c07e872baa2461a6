/*
 * Wraps one machine-and-device pairing so views can bind to its machine and device directly, while
 * keeping the original pairing in Source.
 */
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Logging
{
    internal class LoggingTargetMachineAndDevice : PropertyChangeNotifier
    {
        public MachineAndMonitoringDevice Source { get; }
        public Machine Machine { get; }
        public IMonitoringDevice MonitoringDevice { get; }

        public LoggingTargetMachineAndDevice(MachineAndMonitoringDevice source)
        {
            Source = source;
            Machine = source.Machine;
            MonitoringDevice = source.MonitoringDevice;
        }

        /// <summary>
        /// The properties are set once in the constructor, so this only tells bindings to read
        /// MonitoringDevice again after that device object changes; it never reloads anything from
        /// Source.
        /// </summary>
        public void RaiseMonitoringDeviceChanged()
        {
            RaisePropertyChanged("MonitoringDevice");
        }
    }
}
