using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using NMApi;

namespace BrineRaClassLibrary
{
    /// <summary>
    /// The native-side device helper that BrineRaCL holds in the block it allocates. It reads the
    /// devices from the NM API and, once constructed, hears of their changes, which it passes as XML
    /// to the stored CL callback.
    /// </summary>
    internal unsafe struct BrineRaWin32
    {
        private nint m_callback;

        public BrineRaWin32* Construct()
        {
            m_callback = 0;
            fixed (BrineRaWin32* self = &this)
            {
                NMDevices.RegisterDeviceChangeCallback((IntPtr)self, OnDeviceChange);
                return self;
            }
        }

        public void StoreCallback(nint callback)
        {
            m_callback = callback;
        }

        public void ClearCallbacks()
        {
            m_callback = 0;
            fixed (BrineRaWin32* self = &this)
            {
                NMDevices.UnregisterDeviceChangeCallback((IntPtr)self);
            }
        }

        /// <summary>
        /// One AvailableDevice element a device; DeviceState, IsProxy and IsProxyClient as numbers.
        /// </summary>
        public string GetAvailableDevicesAsXml()
        {
            return new XElement("AvailableDevices",
                NMDevices.GetDevices().Select(device => new XElement("AvailableDevice", DeviceFields(device)))).ToString();
        }

        private static XElement[] DeviceFields(NMDevice device)
        {
            return new[]
            {
                new XElement("IpAddress", device.IpAddress),
                new XElement("DeviceType", device.DeviceType),
                new XElement("SerialNumber", device.SerialNumber),
                new XElement("FirmwareVersion", device.FirmwareVersion),
                new XElement("HardwareVersion", device.HardwareVersion),
                new XElement("DeviceState", device.DeviceState),
                new XElement("IsProxy", device.IsProxy ? 1 : 0),
                new XElement("IsProxyClient", device.IsProxyClient ? 1 : 0),
            };
        }

        private static void OnDeviceChange(IntPtr context, NMDevice device, bool connected)
        {
            BrineRaWin32* helper = (BrineRaWin32*)context;
            if (helper->m_callback == 0)
            {
                return;
            }

            string changeAsXml = new XElement(connected ? "DeviceConnected" : "DeviceLeft", DeviceFields(device)).ToString();
            fixed (char* buffer = changeAsXml)
            {
                NativeString nativeString = new NativeString { m_buffer = buffer, m_length = changeAsXml.Length };
                Marshal.GetDelegateForFunctionPointer<BrineRaCL.CLCallback>(helper->m_callback)(&nativeString);
            }
        }
    }
}
