/*
 * Encodes a device's IP settings for a write of 8 words at register 0xC200. The address, subnet
 * mask, default gateway and setting method are packed back to back. Decoding is inherited and does
 * nothing.
 */
using System;
using System.Linq;
using System.Net;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using System.Runtime.Serialization;

namespace DDTool.Domain.Communication.K6PM
{
    [DataContract]
    [KnownType(typeof(DevIpAddress))]
    [KnownType(typeof(ComDataBase))]
    [KnownType(typeof(K6cm))]
    public class DevIpAddress : ComDataBase
    {
        public const ushort OFFSET_ADR = 0xC200;
        public const ushort WORD_NUM = 8;
        public IPAddress Address { get; set; }
        public byte[] SubnetMask { get; set; }
        public byte[] DefaultGateway { get; set; }
        public IpSettingMethod IpSettingMethod { get; set; }
        /// <summary>
        /// Stores the same four values as SetValue, and passes the fixed register address and word
        /// count of this block to the base class.
        /// </summary>
        public DevIpAddress(string deviceID, IPAddress address, byte[] subnet, byte[] gateway, IpSettingMethod settingMethod = IpSettingMethod.STATIC_IP) : 
            base(deviceID, DevIpAddress.OFFSET_ADR, DevIpAddress.WORD_NUM)
        {
            this.Address = address;
            this.SubnetMask = subnet;
            this.DefaultGateway = gateway;
            this.IpSettingMethod = settingMethod;
        }
        public void SetValue(IPAddress address,byte[] subnet, byte[] gateway, IpSettingMethod settingMethod = IpSettingMethod.STATIC_IP)
        {
            this.Address = address;
            this.SubnetMask = subnet;
            this.DefaultGateway = gateway;
            this.IpSettingMethod = settingMethod;
        }
        /// <summary>
        /// Packs the address bytes, the subnet mask, the gateway and the method as a big-endian
        /// 4-byte int. With an IPv4 address and a 4-byte mask and gateway this gives 4 + 4 + 4 + 4
        /// = 16 bytes, matching WORD_NUM 8. Subnet and gateway are appended as given.
        /// </summary>
        override public byte[] CnvObjectToSndData()
        {
            var ip_method = BitConverter.GetBytes((int)this.IpSettingMethod);
            ip_method = reverse(ip_method);
            return this.Address.GetAddressBytes().Concat(this.SubnetMask).Concat(this.DefaultGateway).Concat(ip_method).ToArray();
        }
    }
}
