// Stand-in for the scanners' NM API. The scanners are a device and are not rebuilt: this keeps the
// connected devices in memory, tells the registered listeners of a change, and lets a caller
// simulate a device connecting or leaving.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NMApi
{
    public class NMDevice
    {
        public string IpAddress;
        public string DeviceType;
        public string SerialNumber;
        public string FirmwareVersion;
        public string HardwareVersion;
        /// <summary> 1 when the device is in use. </summary>
        public int DeviceState;
        public bool IsProxy;
        public bool IsProxyClient;
    }

    public static class NMDevices
    {
        /// <summary> Called with the listener's context, the device, and true when it connected. </summary>
        public delegate void DeviceChangeCallback(IntPtr context, NMDevice device, bool connected);

        private static readonly object s_lock = new object();
        private static readonly List<NMDevice> s_devices = new List<NMDevice>();
        private static readonly Dictionary<IntPtr, DeviceChangeCallback> s_listeners = new Dictionary<IntPtr, DeviceChangeCallback>();

        public static NMDevice[] GetDevices()
        {
            lock (s_lock)
            {
                return s_devices.ToArray();
            }
        }

        public static void RegisterDeviceChangeCallback(IntPtr context, DeviceChangeCallback callback)
        {
            lock (s_lock)
            {
                s_listeners[context] = callback;
            }
        }

        public static void UnregisterDeviceChangeCallback(IntPtr context)
        {
            lock (s_lock)
            {
                s_listeners.Remove(context);
            }
        }

        /// <summary> Simulates a device plugged in. </summary>
        public static void Connect(NMDevice device)
        {
            lock (s_lock)
            {
                s_devices.Add(device);
            }
            Notify(device, true);
        }

        /// <summary> Simulates the device with this serial number leaving. </summary>
        public static void Disconnect(string serialNumber)
        {
            NMDevice device;
            lock (s_lock)
            {
                device = s_devices.First(d => d.SerialNumber == serialNumber);
                s_devices.Remove(device);
            }
            Notify(device, false);
        }

        private static void Notify(NMDevice device, bool connected)
        {
            KeyValuePair<IntPtr, DeviceChangeCallback>[] listeners;
            lock (s_lock)
            {
                listeners = s_listeners.ToArray();
            }
            foreach (var listener in listeners)
            {
                listener.Value(listener.Key, device, connected);
            }
        }
    }
}
