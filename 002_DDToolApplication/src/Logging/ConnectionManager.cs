/*
 * Keeps a per-IP registry of open Modbus connections, each paired with a repeating timer that
 * pings the device in the background. OpenConnection connects through the communication service
 * and registers and starts a timer, RefreshConnectionKeep restarts an existing timer's countdown,
 * and CloseConnection unregisters, stops and disposes it and then disconnects. The list is read
 * and changed only inside lockObject, while timer calls happen outside the lock. IsConnected
 * reports only whether an address is registered, not whether the device answers.
 */
using DDTool.Domain.Communication;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;

namespace DDTool.Application.Logging
{
	public class ConnectionManager
	{
		private readonly IModbusCommunicationService modbusCommunicationService;
		private readonly object lockObject = new object();
		private readonly double pingInterval;
		/// <summary>
		/// Holds at most one entry per address, because AddTargetWithLock skips an address that is
		/// already present; the timer interval is pingInterval milliseconds.
		/// </summary>
		private readonly List<(IPAddress, System.Timers.Timer)> targets = new List<(IPAddress, System.Timers.Timer)>();

		public ConnectionManager(
			IModbusCommunicationService communicationService, 
			double pingInterval)
		{
			this.modbusCommunicationService = communicationService;
			this.pingInterval = pingInterval;
		}

		public bool IsConnected(IPAddress ipAddress)
		{
			var item = false;
			lock (lockObject)
			{
				item = targets.Any(x => x.Item1.Equals(ipAddress));
			}

			return item;
		}

		public async Task<bool> OpenConnection(IPAddress ipAddress, Guid cancelId)
		{
			try
			{
				// An address that is already registered is not reconnected; only its ping
				// countdown is restarted.
				if (IsConnected(ipAddress))
				{
					RefreshConnectionKeep(ipAddress);
					return true;
				}

				var result = await modbusCommunicationService.ConnectAsync(ipAddress, cancelId);
				if (result == false)
				{
					return false;
				}

				var pingTimer = new System.Timers.Timer(this.pingInterval);
				// If another caller registered this address between the check above and here, the
				// add is skipped, so the identity check below decides whether this timer was
				// stored or must be thrown away.
				AddTargetWithLock(ipAddress, pingTimer);
				lock (lockObject)
				{
					if (targets.Any(x => x.Item1.Equals(ipAddress) && x.Item2 == pingTimer))
					{
						StartToKeepConnection(ipAddress, pingTimer);
					}
					else
					{
						pingTimer.Dispose();
					}
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void RefreshConnectionKeep(IPAddress ipAddress)
		{
			try
			{
				(IPAddress, System.Timers.Timer) item;
				lock (lockObject)
				{
					// FirstOrDefault on a tuple list yields (null, null) when nothing matches,
					// which the null checks below detect.
					item = targets.FirstOrDefault(x => x.Item1.Equals(ipAddress));
				}
				if (item.Item1 != null && item.Item2 != null)
				{
					var pingTimer = item.Item2;
					// Stop then Start restarts the countdown, so the next ping comes a full
					// interval from now; a timer that is not running is left stopped.
					if (pingTimer.Enabled)
					{
						pingTimer.Stop();
						pingTimer.Start();
					}
				}
			}
			catch (Exception)
			{

			}
		}

		public void CloseConnection(IPAddress ipAddress, Guid cancelId)
		{
			try
			{
				(IPAddress, System.Timers.Timer) item;
				lock (lockObject)
				{
					item = targets.FirstOrDefault(x => x.Item1.Equals(ipAddress));
				}
				if (item.Item1 == null || item.Item2 == null)
				{
					return;
				}

				// The entry is removed before the timer is stopped and disposed, so other callers
				// stop seeing the address before the disconnect.
				RemoveTargetWithLock(ipAddress);
				item.Item2.Stop();
				item.Item2.Dispose();
				modbusCommunicationService.Disconnect(ipAddress, cancelId);
			}
			catch (Exception)
			{

			}
		}

		private void StartToKeepConnection(IPAddress ipAddress, System.Timers.Timer pingTimer)
		{
			// Each Elapsed runs one ping on the thread pool; the status is discarded and any ping
			// error is swallowed.
			pingTimer.Elapsed += delegate
			{
				var task = Task.Run(() =>
				{
					try
					{
						using (var ping = new Ping())
						{
							var _ = ping.Send(ipAddress).Status;
						}
					}
					catch (Exception)
					{

					}
				});
			};

			pingTimer.Start();
		}

		private void AddTargetWithLock(IPAddress ipAddress, System.Timers.Timer pingTimer)
		{
			lock (lockObject)
			{
				if (targets.Any(x => x.Item1.Equals(ipAddress)) == false)
				{
					targets.Add((ipAddress, pingTimer));
				}
			}
		}

		private void RemoveTargetWithLock(IPAddress ipAddress)
		{
			lock (lockObject)
			{
				var item = targets.FirstOrDefault(x => x.Item1.Equals(ipAddress));
				if (item.Item1 != null && item.Item2 != null)
				{
					targets.Remove(item);
				}
			}
		}
	}
}
