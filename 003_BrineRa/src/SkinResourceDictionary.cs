/*
 * Resource dictionary that holds a blue and a dark source URI and loads the one matching App.Skin.
 * Setting either property re-runs the choice.
 */
using System;
using System.Windows;

namespace BrineRa
{
  public class SkinResourceDictionary : ResourceDictionary
  {
    private Uri _blueSource;
    public Uri BlueSource
    {
      get { return _blueSource; }
      set
      {
        _blueSource = value;
        UpdateSource();
      }
    }

    private Uri _darkSource;
    public Uri DarkSource
    {
      get { return _darkSource; }
      set
      {
        _darkSource = value;
        UpdateSource();
      }
    }

    private void UpdateSource()
    {
      var appSkin = App.Skin;
      switch (appSkin)
      {
        // Source is reassigned only when the chosen URI is set and differs. Under the Dark skin,
        // setting BlueSource leaves Source unchanged.
        case Skin.Blue: var oldBluevalue = Source; var newBluevalue = this.BlueSource; if (newBluevalue != null && oldBluevalue != newBluevalue) Source = newBluevalue; break;
        // Dark and any other skin value fall through to DarkSource.
        case Skin.Dark:
        default: var oldDarkValue = Source; var newDarkValue = this.DarkSource; if (newDarkValue != null && oldDarkValue != newDarkValue) Source = newDarkValue; break;
      }


    }
  }
} // end: namespace BrineRa
