/*
 * Implements the add, duplicate, look-up and delete operations on the project's machine and device
 * pairs, working directly on the list held by projectService.Project. A new pair is accepted only
 * with a non-blank name not already used by a machine. Modbus RTU devices get a free slave address
 * before being added, and a default abnormal condition is then added for the new machine through
 * machineService. ItemChanged is raised after every successful add or delete.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using System.Net;
using System.Runtime.Serialization;
using System.Xml.Linq;
using DDTool.Domain.Common;

namespace DDTool.Application.MachineAndMonitoringDevices
{
	public class MachineAndMonitoringDevicesService : IMachineAndMonitoringDevicesService, IApplicationService
	{
		bool IApplicationService.CanOperate => CanOperate();

		private readonly IProjectService projectService;
		private readonly IMachineService machineService;

		public event EventHandler ItemChanged;

		public MachineAndMonitoringDevicesService(
			IProjectService projectService,
			IMachineService machineService)
		{
			this.projectService = projectService;
			this.machineService = machineService;
		}

		/// <summary>
		/// Returns a new list holding the same pair objects, so callers can change the list itself
		/// without touching the project.
		/// </summary>
		List<MachineAndMonitoringDevice> IMachineAndMonitoringDevicesService.GetItemsCopy()
		{
			return new List<MachineAndMonitoringDevice>(projectService.Project.MachineAndMonitoringDevices.Items);
		}

		Guid IMachineAndMonitoringDevicesService.GetMachineAndMonitoringDeviceId(Guid abnormalId)
		{
			foreach (var item in projectService.Project.MachineAndMonitoringDevices.Items)
			{
				foreach (var condition in item.Machine.AbnormalConditions.Items)
				{
					if (condition.Id == abnormalId)
					{
						return item.Id;
					}
				}
			}

			// Returns Guid.Empty when no machine holds an abnormal condition with that Id.
			return default;
		}

		IEnumerable<int> IMachineAndMonitoringDevicesService.GetValidSlaveAddresses(IModbusRtuSlave modbusRtuSlave)
		{
			return GetValidSlaveAddresses(modbusRtuSlave);
		}

		bool IMachineAndMonitoringDevicesService.CanAddItem(string machineName)
		{
			return CanAddItem(machineName);
		}

		void IMachineAndMonitoringDevicesService.AddNewItem(
			string newMachineName,
			IMonitoringDevice monitoringDevice)
		{
			if (CanAddItem(newMachineName) == false)
			{
				return;
			}

			var machineAndMonitoringDevice = new MachineAndMonitoringDevice(
				newMachineName,
				monitoringDevice);

			// MachineAndMonitoringDevice生成時に自由なスレーブアドレスを設定する
			if (machineAndMonitoringDevice.MonitoringDevice is IModbusRtuSlave modbusRtuSlave)
			{
				ResolveModbusSlaveAddress(modbusRtuSlave);
			}

			projectService.Project.MachineAndMonitoringDevices.ItemsSource.Add(machineAndMonitoringDevice);

			// Runs after the pair has been added to the project, using the new machine's Id.
			machineService.AddDefaultAbnormalCondition(machineAndMonitoringDevice.Machine.Id);

			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		void IMachineAndMonitoringDevicesService.DuplicateAndAddNewItem(Guid machineAndMonitoringDeviceId, string newMachineName)
		{
			var source = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndMonitoringDeviceId);
			// A missing source or an invalid or duplicate name makes this a silent no-op.
			if (source == null || CanAddItem(newMachineName) == false)
			{
				return;
			}

			// 計測器の設定をDataContractのXMLで複写し、複写した計測器には新しいIDを付ける
			var serializer = new DataContractSerializer(source.MonitoringDevice.GetType());
			using var stream = new MemoryStream();
			serializer.WriteObject(stream, source.MonitoringDevice);
			stream.Position = 0;
			var document = XDocument.Load(stream);

			// Only the device's Id element is replaced, so the copy keeps every other setting but
			// cannot be mistaken for the source when looked up by Id.
			document.Root!.Elements().First(element => element.Name.LocalName == nameof(Entity.Id)).Value = Guid.NewGuid().ToString();
			using var reader = document.CreateReader();
			var monitoringDevice = (IMonitoringDevice)serializer.ReadObject(reader)!;
			ProjectService.InitializeLoadedDevice(monitoringDevice);

			((IMachineAndMonitoringDevicesService)this).AddNewItem(newMachineName, monitoringDevice);
		}

		bool IMachineAndMonitoringDevicesService.CanDeleteItem()
		{
			return CanOperate();
		}

		void IMachineAndMonitoringDevicesService.DeleteItem(Guid machineAndMonitoringDeviceId)
		{
			if (CanOperate() == false)
			{
				return;
			}

			var item = projectService.Project.MachineAndMonitoringDevices.Items
				.FirstOrDefault(item => item.Id == machineAndMonitoringDeviceId);

			if (item != null)
			{
				projectService.Project.MachineAndMonitoringDevices.ItemsSource.Remove(item);

				// The machine's folder is sent to the recycle bin rather than deleted outright,
				// and dialogs appear only if that fails.
				var directoryPath = projectService.Project.GetMachineFolderPath(item.Machine.Id);
				if (Directory.Exists(directoryPath))
				{
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(
						directoryPath,
						Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
						Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
				}

				// Raised only when a pair with that Id was found and removed.
				ItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private bool CanOperate()
		{
			return true;
		}

		private bool CanAddItem(string machineName)
		{
			// Example: "Press1" is rejected if any machine already has exactly that name, and "  "
			// is rejected as blank.
			return
				string.IsNullOrWhiteSpace(machineName) == false &&
				projectService.Project.MachineAndMonitoringDevices.ExistsSameNameMachine(machineName) == false &&
				CanOperate();
		}

		public bool IsMaxDevice()
		{
			return false;
		}

		private void ResolveModbusSlaveAddress(IModbusRtuSlave modbusRtuSlave)
		{
			// Any and FirstOrDefault each re-run the lazy query below; when nothing is free, the
			// current address is kept.
			var validSlaveAddresses = GetValidSlaveAddresses(modbusRtuSlave);
			if (validSlaveAddresses.Any() == false)
			{
				return;
			}

			modbusRtuSlave.SlaveAddress.SetValue(validSlaveAddresses.FirstOrDefault());
		}

		/// <summary>
		/// Only devices with the same IP address as this one count as occupying an address; if the
		/// slave is not an IMonitoringDevice, ipAddress stays null and nothing is marked used.
		/// </summary>
		private IEnumerable<int> GetValidSlaveAddresses(IModbusRtuSlave modbusRtuSlave)
		{
			var usedAddress = new List<int>();
			IPAddress? ipAddress = default(IPAddress);
			if (modbusRtuSlave is IMonitoringDevice targetMonitoringDevice)
			{
				ipAddress = targetMonitoringDevice.IpAddress;
			}

			foreach (var item in projectService.Project.MachineAndMonitoringDevices.Items)
			{
				if (item.MonitoringDevice != modbusRtuSlave &&
					ipAddress != null &&
					item.MonitoringDevice.IpAddress.Equals(ipAddress))
				{
					if (item.MonitoringDevice is IModbusRtuSlave itemModbusRtuSlave)
					{
						usedAddress.Add(itemModbusRtuSlave.SlaveAddress.Value);
					}
				}
			}

			// Range starts at MinValue and yields MaxValue numbers; example with MinValue 1 and
			// address 1 taken by another device at this IP: the first value yielded is 2.
			return Enumerable.Range(modbusRtuSlave.SlaveAddress.MinValue, modbusRtuSlave.SlaveAddress.MaxValue)
				.Where(x => usedAddress.Contains(x) == false);
		}
	}
}
