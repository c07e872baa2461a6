namespace DDTool.Domain.Ethernet;

public interface IEthernetDevice
{
        /// <summary>
        /// 初期状態のIPアドレス 
        /// </summary>
        byte[] DefaultBytesOfIpAddress { get; }

        /// <summary>
        /// 初期状態のサブネットマスク
        /// </summary>
        byte[] DefaultBytesOfSubnetmask { get; }

        /// <summary>
        /// 初期状態のデフォルトゲートウェイ
        /// </summary>
        byte[] DefaultBytesOfDefaultGateway { get; }

        /// <summary>
        /// IPアドレス 
        /// </summary>
        byte[] IpAddressBytes { get; set; }

        /// <summary>
        /// サブネットマスク値 
        /// </summary>
        byte[] SubnetMaskBytes { get; set; }

        /// <summary>
        /// デフォルトゲートウェイ値 
        /// </summary>
        byte[] DefaultGatewayBytes { get; set; }
}
