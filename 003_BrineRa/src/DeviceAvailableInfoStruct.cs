/*
 * Holds one device's details as read from the available-device XML: address, type, serial,
 * firmware and hardware versions, plus numeric state and proxy flags.
 */
using System;
using System.Collections.Generic;

namespace BrineRa
{
    /// <summary>
    /// Defines values for DevicesUi List
    /// </summary>
    public struct DeviceAvailableInfoStruct
    {
        public string m_ipaddress;
        public string m_deviceType;
        public string m_serialNumber;
        public string m_firmwareVersion;
        public string m_hardwareVersion;
        public Int64 m_deviceState;
        public Int64 m_isProxy;
        public Int64 m_isProxyClient;
    }
}
