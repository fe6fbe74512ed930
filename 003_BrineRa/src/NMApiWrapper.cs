/*
 * Wraps a BrineRaCL instance for the main window: calls for the device list and pointer cleanup
 * pass straight through, and device-change XML from the library goes on to the window's pop-up.
 */
using BrineRaClassLibrary;

namespace BrineRa
{
  public class NMApiWrapper
  {
    private BrineRaCL m_brineRaCl = null;
    private MainWindow m_viewWindow = null;

    public NMApiWrapper(MainWindow viewWindow)
    {
      m_viewWindow = viewWindow;
      m_brineRaCl = new BrineRaCL();

      // Registering the callback here means device-change notifications can arrive as soon as
      // construction finishes.
      m_brineRaCl.StoreCallbackFunction(DeviceChangeCallBack);
    }

    public string GetAvailableDeviceListAsXml()
    {
      return m_brineRaCl.OnGetAvailableDevicesAsXml();
    }

    public void CleanUpPointers()
    {
      m_brineRaCl.CleanPointers();
    }

    public void DeviceChangeCallBack(string deviceChangeInfoAsXml)
    {
      m_viewWindow.ShowDeviceChangePopUpCallBack(deviceChangeInfoAsXml);
    }
  }

} // end: namespace BrineRa
