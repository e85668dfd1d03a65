/*
 * Loads branding for the shell from XML. Brand is the observable wrapper exposed as the "Branding"
 * control. BrandInfo reads the "Branding" element found by RetrieveView and matches each child by
 * element name; an "App" child's own children supply the application name, color, version text and
 * about text. Colors pass through aRGBstringToColor into solid brushes.
 */
using IHydro.InterfaceClasses;
using IHydro.MVVMBaseClasses;
using IHydro.Tools;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Media;

namespace IHydro.ViewModels
{
  public class Brand : ObservableObject, IHydroControls
  {
    private BrandInfo _currentBranding;
    public BrandInfo CurrentBranding
    {
      get { return _currentBranding; }
      set
      {
        if (value != _currentBranding)
        {
          _currentBranding = value;
          OnPropertyChanged("CurrentBranding");
        }
      }
    }
    public string Name { get { return "Branding";} }
    public Brand(XElement BrandInXml, string BrandDataPath)
    {
      // Builds BrandInfo through the property, so a change notification is raised during
      // construction.
      CurrentBranding = new BrandInfo(BrandInXml, BrandDataPath);
    }
  }
  /// <summary>
  /// Plain holder filled once by its constructor; its setters skip equal values and raise no change
  /// notification, so bindings see only the values present at construction.
  /// </summary>
  public class BrandInfo
  {
    public string BrandName
    {
      get { return _brandName; }
      set
      {
        if (value != _brandName)
          _brandName = value;
      }
    }

    public Brush BrandBGcolor
    {
      get { return _brandBGcolor; }
      set
      {
        if (value != _brandBGcolor)
          _brandBGcolor = value;
      }
    }

    public string LogoPath
    {
      get { return _logoPath; }
      set
      {
        if (value != _logoPath)
          _logoPath = value;
      }
    }

    public string LogoText
    {
      get { return _logoText; }
      set
      {
        if (value != _logoText)
          _logoText = value;
      }
    }
    public string AppName
    {
        get { return _appName; }
        set
        {
            if (value != _appName)
                _appName = value;
        }
    }
    public Brush AppBGcolor
    {
        get { return _appBGcolor; }
        set
        {
            if (value != _appBGcolor)
                _appBGcolor = value;
        }
    }
    public string VersionPhrase
    {
      get { return _versiontext; }
      set
      {
        if (value != _versiontext)
          _versiontext = value;
      }
    }
    public string Version
    {
      get { return _versionValue; }
      set
      {
        if (value != _versionValue)
          _versionValue = value;
      }
    }
    public string About
    {
        get { return _versionAbout; }
        set
        {
            if (value != _versionAbout)
                _versionAbout = value;
        }
    }
    
    private string _brandName;
    private Brush _brandBGcolor;
    private string _logoPath;
    private string _logoText;
    private string _appName;
    private Brush _appBGcolor;
    private string _versiontext;
    private string _versionValue;
    private string _versionAbout;

    public BrandInfo(XElement BrandInXml, string brandDataPath)
    {
      XElement BrandInfo = new RetrieveView(BrandInXml, "Branding").View;
      // Without a Branding element every property stays null; unknown element names are skipped,
      // and a repeated name overwrites the earlier value.
      if (BrandInfo != null)
        foreach (var el in BrandInfo.Elements())
          switch (el.Name.ToString())
          {
            case "name":
              BrandName = el.Value;
              break;
            case "BGcolor":
              aRGBstringToColor brandBgc = new aRGBstringToColor(el.Value);
              BrandBGcolor = new SolidColorBrush(brandBgc.GetColor);
              break;
            case "logo":
              // The file name is appended to the data path with a backslash, e.g. data path
              // D:\Data and logo.png give D:\Data\logo.png.
              LogoPath = $"{brandDataPath}\\{el.Value}";
              break;
            case "logotext":
              LogoText = el.Value ?? "";
              break;
            case "App":
              foreach (var appNameEl in el.Elements())
                switch (appNameEl.Name.ToString())
                {
                    case "name":
                        AppName = appNameEl.Value;
                        break;
                    case "BGcolor":
                        aRGBstringToColor appBgc = new aRGBstringToColor(appNameEl.Value);
                        AppBGcolor = new SolidColorBrush(appBgc.GetColor);
                        break;
                    // Note the mapping: the version element fills VersionPhrase while status fills
                    // Version.
                    case "version":
                        VersionPhrase = appNameEl.Value;
                        break;
                    case "status":
                        Version = appNameEl.Value;
                        break;
                    case "about":
                        About = appNameEl.Value;
                        break;
                }
            // Ends the outer App case after all of its children are read.
            break;
          }
    }
  }
}
