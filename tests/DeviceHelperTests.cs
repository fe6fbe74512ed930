/*
 * Tests BrineRaCL's device helper against NMDevices. Devices are added with NMDevices.Connect and
 * read back as XML. Change notices reach m_changes through the callback stored in the constructor.
 * NMDevices keeps its devices in static state, so Dispose disconnects every device still listed
 * before disposing the CL, and each test starts with no devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BrineRaClassLibrary;
using NMApi;
using Xunit;

public class DeviceHelperTests : IDisposable
{
    private readonly BrineRaCL m_brineRaCl = new BrineRaCL();
    private readonly List<string> m_changes = new List<string>();

    /// <summary>
    /// Proxy and ProxyClient share one IP address and differ in DeviceState and the proxy flags, so
    /// the expected rows tell them apart field by field.
    /// </summary>
    private static readonly NMDevice Proxy = new NMDevice
    {
        IpAddress = "192.0.2.10", DeviceType = "Proxy", SerialNumber = "P-1",
        FirmwareVersion = "2.1", HardwareVersion = "B", DeviceState = 1, IsProxy = true,
    };

    private static readonly NMDevice ProxyClient = new NMDevice
    {
        IpAddress = "192.0.2.10", DeviceType = "Scanner", SerialNumber = "S-7",
        FirmwareVersion = "3.4", HardwareVersion = "C", DeviceState = 0, IsProxyClient = true,
    };

    public DeviceHelperTests()
    {
        // As NMApiWrapper hands on the device-change callback.
        m_brineRaCl.StoreCallbackFunction(m_changes.Add);
    }

    [Fact]
    public void DeviceListHoldsAProxyAndItsClientAsMainWindowReadsThem()
    {
        NMDevices.Connect(Proxy);
        NMDevices.Connect(ProxyClient);

        // Each AvailableDevice becomes one pipe-joined row. The numeric fields pass through
        // Convert.ToInt64, so IsProxy true, written as 1, gives "1" in the row.
        var devices = XElement.Parse(m_brineRaCl.OnGetAvailableDevicesAsXml()).Elements("AvailableDevice")
            .Select(d => string.Join("|", d.Element("IpAddress").Value, d.Element("DeviceType").Value,
                d.Element("SerialNumber").Value, d.Element("FirmwareVersion").Value, d.Element("HardwareVersion").Value,
                Convert.ToInt64(d.Element("DeviceState").Value), Convert.ToInt64(d.Element("IsProxy").Value),
                Convert.ToInt64(d.Element("IsProxyClient").Value)));

        // Rows are compared in order, which is the connect order because GetDevices copies its
        // list as devices were added.
        Assert.Equal(new[] { "192.0.2.10|Proxy|P-1|2.1|B|1|1|0", "192.0.2.10|Scanner|S-7|3.4|C|0|0|1" }, devices);
    }

    [Fact]
    public void NoDeviceGivesAnEmptyRoot()
    {
        Assert.Empty(XElement.Parse(m_brineRaCl.OnGetAvailableDevicesAsXml()).Elements());
    }

    [Fact]
    public void ADeviceConnectingAndLeavingReachesTheCallback()
    {
        NMDevices.Connect(ProxyClient);
        NMDevices.Disconnect(ProxyClient.SerialNumber);

        Assert.Equal(new[] { "DeviceConnected", "DeviceLeft" }, m_changes.Select(c => XElement.Parse(c).Name.LocalName));
        Assert.All(m_changes, c => Assert.Equal("S-7", XElement.Parse(c).Element("SerialNumber").Value));
    }

    [Fact]
    public void NoCallbackComesAfterCleanPointers()
    {
        m_brineRaCl.CleanPointers();

        NMDevices.Connect(Proxy);

        Assert.Empty(m_changes);
    }

    public void Dispose()
    {
        foreach (NMDevice device in NMDevices.GetDevices())
        {
            NMDevices.Disconnect(device.SerialNumber);
        }
        m_brineRaCl.Dispose();
    }
}
