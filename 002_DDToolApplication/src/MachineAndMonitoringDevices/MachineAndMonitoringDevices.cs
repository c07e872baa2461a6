/*
 * Holds the project's list of machine and device pairs and answers lookups against it. The list is
 * changed only through the internal ItemsSource, while callers outside the assembly see the
 * read-only Items view.
 */
using DDTool.Application.Machine;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DDTool.Application.MachineAndMonitoringDevices
{
	[DataContract(Namespace = "")]
	public class MachineAndMonitoringDevices : Entity
	{
		[DataMember]
		internal List<MachineAndMonitoringDevice> ItemsSource { get; private set; } = new();
		public IReadOnlyList<MachineAndMonitoringDevice> Items => ItemsSource;

		internal MachineAndMonitoringDevices() : base(Guid.NewGuid()) { }

		/// <summary>
		/// Search order: pair Id first, then machine Id, then device Id; the first match wins, and
		/// null is returned when none matches.
		/// </summary>
		public MachineAndMonitoringDevice? GetItem(Guid id)
		{
			var item = Items.FirstOrDefault(item => item.Id == id);
			if (item != null)
			{
				return item;
			}

			item = Items.FirstOrDefault(item => item.Machine.Id == id);
			if (item != null)
			{
				return item;
			}

			item = Items.FirstOrDefault(item => item.MonitoringDevice.Id == id);
			if (item != null)
			{
				return item;
			}

			return null;
		}

		public bool ExistsSameNameMachine(string machineName)
		{
			// Compares names with ordinary string equality, so it is case-sensitive and exact.
			return Items.Any(item => item.Machine.Name == machineName);
		}

		public Guid GetMachineId(IMonitoringDevice monitoringDevice)
		{
			var item = Items.FirstOrDefault(i => i.MonitoringDevice.Id == monitoringDevice.Id);
			// Returns Guid.Empty when no pair holds a device with that Id.
			return item?.Machine.Id ?? Guid.Empty;
		}
	}
}
