/*
 * Temporarily changes the Internet Explorer page-setup registry values (header, footer, margins)
 * and remembers the user's previous values. ClearBrowserPrintHeaderAndFooter writes the defaults
 * and stores what it replaced; RestoreUserBrowserPrintSettings writes the stored values back.
 * Restore before any Clear passes null, which throws inside the try and is only logged, so nothing
 * is written.
 */
using System;
using Microsoft.Win32;

namespace VELLABEX.Nabivalka.PU6
{
  public class RegistrySettings
  {
    private static BrowserPrintSettings _currentBrowserPrintSettings;

    public static void ClearBrowserPrintHeaderAndFooter()
    {
      _currentBrowserPrintSettings = SetBrowserPrintHeaderAndFooterRegistryKeys(new BrowserPrintSettings());
    }

    public static void RestoreUserBrowserPrintSettings()
    {
      SetBrowserPrintHeaderAndFooterRegistryKeys(_currentBrowserPrintSettings);
    }

    /// <summary>
    /// Opens the current-user key, falling back to the local-machine key, and reads the existing
    /// values into a new settings object. It then writes the given values and returns the ones
    /// read. Any exception is logged and default settings are returned, so a later restore after a
    /// failed clear writes the defaults.
    /// </summary>
    private static BrowserPrintSettings SetBrowserPrintHeaderAndFooterRegistryKeys(BrowserPrintSettings printSettings)
    {
      RegistryKey key = null;
      try
      {
        var savedPrintSettings = new BrowserPrintSettings();
        var subKeyPath = "Software\\\\Microsoft\\\\Internet Explorer\\\\PageSetup";
        key = Registry.CurrentUser.OpenSubKey(subKeyPath, true);
        if (key == null)
        {
          key = Registry.LocalMachine.OpenSubKey(subKeyPath, true);
        }

        var currentHeader = key.GetValue("header");
        if (currentHeader != null) savedPrintSettings.Header = currentHeader.ToString();
        var currentFooter = key.GetValue("footer");
        if (currentFooter != null) savedPrintSettings.Footer = currentFooter.ToString();
        var currentMarginTop = key.GetValue("margin_top");
        if (currentMarginTop != null) savedPrintSettings.Margin_top = currentMarginTop.ToString();
        var currentMarginBottom = key.GetValue("margin_bottom");
        if (currentMarginBottom != null) savedPrintSettings.Margin_bottom = currentMarginBottom.ToString();

        key.SetValue("header", printSettings.Header);
        key.SetValue("footer", printSettings.Footer);
        key.SetValue("margin_top", printSettings.Margin_top);
        key.SetValue("margin_bottom", printSettings.Margin_bottom);
        key.SetValue("", 12);
        key.Close();
        return savedPrintSettings;
      }
      catch (Exception ex)
      {
        Program.Log.Error(ex);
        return new BrowserPrintSettings();
      }
      finally
      {
        if (key != null) key.Close();
      }
    }


    /// <summary>
    /// Its field initialisers are the values written on a clear: empty header and footer with
    /// margins "0.55" and "0.7".
    /// </summary>
    private class BrowserPrintSettings
    {
      public string Header = "";
      public string Footer = "";
      public string Margin_top = "0.55";
      public string Margin_bottom = "0.7";
    }
  }
}
