/*
 * Represents one USB HID device of the Enlil kind as an MEF part exported under "Enlil", and
 * carries every device query over an EnlilProtocol built on a DatagramTransport for the device
 * path. When MEF satisfies the imports, OnImportsSatisfied builds that transport and protocol and
 * loads plugin components from *.CosmosPlugin.dll files. It hands them the protocol and this
 * device. UpdateDevicePath rebuilds transport and protocol for a new path that passes the filter,
 * then notifies the components. Most getters call m_DeviceProtocol with no null check, so a
 * protocol must exist first. Settings reads and the Aurora and OBLEMaster properties depend on the
 * inherited deviceMode.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;


using EUsbVendorIDs = Galmeria.Cosmos.EnlilProtocol.EUsbVendorIDs;

using DeviceInterface = NautilusSpecific.DeviceProtocol;

using Galmeria.Cosmos.UsbHid;


namespace Galmeria.Cosmos
{
  [Export("Enlil", typeof(ICosmosDevice))]
  public class EnlilDevice 
    : CosmosDevice, IPartImportsSatisfiedNotification, ICosmosDeviceConnection
  {
    /// <summary>
    /// Each part set to 0 or 0xFF replaces the matching part reported by
    /// Getdll_to_deviceProtocolVersion; any other value, such as the default 1.1.1, leaves the
    /// protocol's value in place.
    /// </summary>
    private Version TestVersionControl = new Version(1,1,1);  // used to fake the actual protocol version for testing


    #region Constructor

    /// <summary>
    /// MEF supplies the path, interface GUID and virtual flag through exports named "DevicePath",
    /// "DeviceInterface" and "VirtualDevice", so the composing container must provide all three.
    /// </summary>
    [ImportingConstructor]
    public EnlilDevice( [Import("DevicePath")] string devicePath, [Import("DeviceInterface")] Guid deviceInterface, [Import("VirtualDevice")] bool virtualDevice)
      : base(devicePath, deviceInterface, virtualDevice)
    {
      deviceFilter    = new EnlilDeviceFilter();

      // A non-null OEM id taken from the path takes precedence in GetDeviceOemId over the value
      // stored in device settings.
      smartPidOem     = UsbSmartPid.GetSmartPidOemId(devicePath);
    }
    #endregion

    #region Private Member Variables
    private ICosmosDeveloper       m_Developer;
    private IFirmwareUpgrade       m_FirmwareUpgrade;
    private ISettings              m_Settings;
    private IAurora                m_Aurora;
    private IOBLEMaster            m_OBLEMaster;
    /// <summary>
    /// Created in OnImportsSatisfied, replaced by UpdateDevicePath, and shared with plugin
    /// components through the container.
    /// </summary>
    private EnlilProtocol          m_DeviceProtocol;
    #endregion

    /// <summary>
    /// Only the components that MEF actually supplied are notified; each is notified once. The
    /// OBLE master reads the device's current protocol on every call and is not notified.
    /// </summary>
    protected override void ReconnectNotification()
    {
      if (m_Developer != null)
      {
        m_Developer.ReconnectNotification();
      }
      if (m_FirmwareUpgrade != null)
      {
        m_FirmwareUpgrade.ReconnectNotification();
      }
      if (m_Aurora != null)
      {
        m_Aurora.ReconnectNotification();
      }
      if (m_Settings != null)
      {
        m_Settings.ReconnectNotification();
      }
    }

    public override bool UpdateDevicePath(string devicePath)
    {
      bool isMatchingDevice = false;

      Match m = Regex.Match(devicePath, @"vid_([0-9a-f]+)&pid_([0-9a-f]+)");
      if (m.Success)
      {
        string hexVid = m.Groups[1].Value;
        string hexPid = m.Groups[2].Value;
      }
      // Only the filter result decides acceptance, checked against the manager's currently active
      // filter.
      if (deviceFilter.Match(devicePath, CosmosDeviceManager.Instance.GetActiveFilter()))
      {
        isMatchingDevice = true;
      }

      if (isMatchingDevice)
      {
        // The path is stored before the transport is built from it, and components are notified
        // only once the new protocol is in place.
        this.devicePath = devicePath;
        transport       = new UsbHid.DatagramTransport(devicePath);
        transport.Factory = new DatagramFactory(() => { return new Datagram(); });
        m_DeviceProtocol = new EnlilProtocol(new ProtocolEndpoint(transport));
        ReconnectNotification();
        return true;
      }
      else
      {
        return false;
      }
    }

    public override bool GetFirmwareVersion(out Version version)
    {
      byte versionTask;
      byte major;
      byte minor;
      byte build;

      // The task byte is ignored here; on success bytes 2, 5, 17 give Version 2.5.17, and on
      // failure 0.0.0 comes back with false.
      if (!m_DeviceProtocol.InfoVersion(out versionTask, out major, out minor, out build))
      {
        version = new Version(0, 0, 0);
        return false;
      }

      version = new Version(major, minor, build);
      return true;
    }

    public override bool GetBootloaderVersion(out Version version)
    {
      byte major;
      byte minor;
      byte build;

      if (!m_DeviceProtocol.InfoBootloaderVersion(out major, out minor, out build))
      {
        version = new Version(0, 0, 0);
        return false;
      }

      version = new Version(major, minor, build);
      return true;
    }

    public override bool GetDeviceMode(out EDeviceMode deviceMode)
    {
      byte versionTask;
      byte major;
      byte minor;
      byte build;

      // Nothing work in AutoDetect if e.g. connected USB-B cable but no mains 
      if( m_DeviceProtocol == null )
      {
        deviceMode = EDeviceMode.Unknown;
        return false;
      }

      if (!m_DeviceProtocol.InfoVersion(out versionTask, out major, out minor, out build))
      {
        deviceMode = EDeviceMode.Unknown;
        return false;
      }
      // A successful query with an unrecognised task byte still returns true, but with
      // EDeviceMode.Unknown.
      switch (versionTask)
      {
        case DeviceInterface.TASK_BOOT:
          deviceMode = EDeviceMode.Boot;
          break;
        case DeviceInterface.TASK_WSPAD:
          deviceMode = EDeviceMode.Developer;
          break;
        case DeviceInterface.TASK_SERVICE:
          deviceMode = EDeviceMode.Service;
          break;
        default:
          deviceMode = EDeviceMode.Unknown;
          break;
      }

      return true;
    }

    public override bool GetDeviceSafeModeStatus(out bool IsInSafeMode, out string SafeModeCause)
    {
      byte versionTask;
      byte major;
      byte minor;
      byte build;
      byte isInSafeMode;
      char[] safeModeCause;

      // Nothing work in AutoDetect if e.g. connected USB-B cable but no mains 
      if (m_DeviceProtocol == null)
      {
        IsInSafeMode = false; SafeModeCause = string.Empty;
        return false;
      }

      // Safe mode is only asked for while the application task (TASK_WSPAD) is running; otherwise
      // the result is false with an empty cause.
      if ( !m_DeviceProtocol.InfoVersion(out versionTask, out major, out minor, out build) || 
            versionTask != DeviceInterface.TASK_WSPAD )
      {
        IsInSafeMode = false; SafeModeCause = string.Empty;
        return false;
      }


      if (!m_DeviceProtocol.SelfTestSafeModeInfo(out isInSafeMode, out safeModeCause))
      {
        IsInSafeMode = false; SafeModeCause = string.Empty;
        return false;
      }
      IsInSafeMode = isInSafeMode != 0;

      int ii = 0;
      // Stops at the first NUL or the array end, so {'E','r','r','\0','x'} gives "Err" and an
      // array with no NUL is used whole.
      for (; ii < safeModeCause.Length && safeModeCause[ii] != 0; ii++);
      SafeModeCause = new string(safeModeCause, 0, ii);

      return true;
    }

    public override bool GetProtocolVersion(out Version version)
    {
      byte major;
      byte minor;
      byte build;

      if (!m_DeviceProtocol.InfoProtocolVersion(out major, out minor, out build))
      {
        version = new Version(0, 0, 0);
        return false;
      }

      version = new Version(major, minor, build);
      return true;
    }

    public override bool Getdll_to_deviceProtocolVersion(out Version version)
    {
      byte major;
      byte minor;
      byte build;

      // The parts shift by one: the NAUTILUS constant becomes Major, MAJOR becomes Minor, MINOR
      // becomes Build; with protocol parts 3, 4, 5 and TestVersionControl 0.1.255 the result is
      // 0.4.255.
      major = m_DeviceProtocol.PROTOCOL_VERSION_NAUTILUS();
      if (TestVersionControl.Major == 0) { major = 0; }
      if (TestVersionControl.Major == 0xFF) { major = 0xFF; }

      minor = m_DeviceProtocol.PROTOCOL_VERSION_MAJOR();
      if (TestVersionControl.Minor == 0) { minor = 0; }
      if (TestVersionControl.Minor == 0xFF) { minor = 0xFF; }

      build = m_DeviceProtocol.PROTOCOL_VERSION_MINOR();
      if (TestVersionControl.Build == 0) { build = 0; }
      if (TestVersionControl.Build == 0xFF) { build = 0xFF; }

      version = new Version(major, minor, build);
      return true;
    }

    public override bool TestSetdll_to_deviceProtocolVersion(Version version)
    {
      // The stored version affects only later calls of Getdll_to_deviceProtocolVersion; the device
      // is not contacted.
      this.TestVersionControl = version;
      return true;
    }

    public bool CheckApplicationIntegrity(int iMaxWaitTime, int iPollInterval, out string errorMessage)
    {
      errorMessage = null;
      return true;
    }

    public bool RunImageMode(byte ImageMode)
    {
      byte versionTask;
      byte major;
      byte minor;
      byte build;

      if (!m_DeviceProtocol.InfoVersion(out versionTask, out major, out minor, out build))
      {
        return false;
      }

      // A device already running the requested image returns true with no reset or reconnect.
      if (versionTask != ImageMode)
      {
        // The base is readied for reconnect before the image switch is sent, since the device
        // drops off the bus once it accepts the command.
        base.PrepareForReconnect(10000);

        byte runImage;
        if (!m_DeviceProtocol.BootRunImage(ImageMode, out runImage))
        {
          return false;
        }
        // A zero reply byte means the device refused the switch, so no reconnect is awaited.
        if (runImage == 0)
        {
          return false;
        }

        if (!WaitForReconnect())
        {
          return false;
        }

        // Querying again after reconnect confirms that the device actually came up in the
        // requested image.
        if (!m_DeviceProtocol.InfoVersion(out versionTask, out major, out minor, out build))
        {
          return false;
        }
        if (versionTask != ImageMode)
        {
          return false;
        }
      }
      return true;
    }

    public bool RunBootloaderMode()
    {
      return RunImageMode(DeviceInterface.TASK_BOOT);
    }

    public bool RunApplicationMode()
    {
      return RunImageMode(DeviceInterface.TASK_WSPAD);
    }

    public bool RunServiceMode()
    {
      return RunImageMode(DeviceInterface.TASK_SERVICE);
    }


    /// <summary>
    /// ReadSettingDirect yields null outside Developer or Service mode or on any failed step, which
    /// gives -1 and false.
    /// </summary>
    public override bool GetSerialNumber(out int serial)
    {
      int? serialNumber = ReadSettingDirect(DeviceInterface.SETTINGS_TARGET_FILE_DEFAULT,
                                            DeviceInterface.SETTINGS_COLLECTION_DEVICE,
                                            DeviceInterface.SETTING_KEY_DEVICE_SERIAL);
      if (serialNumber != null)
      {
        serial = (int)serialNumber;
        return true;
      }
      else
      {
        serial = -1;
        return false;
      }
    }

    public override bool GetProduct(out string product)
    {
      char[] bytes;
      if (!m_DeviceProtocol.InfoProduct(out bytes))
      {
        product = "";
        return false;
      }
      string productName = new string(bytes);
      int iTerminator = productName.IndexOf('\0');
      // A NUL at index 0 is not trimmed, so a buffer that starts with padding comes back as NUL
      // characters.
      if (iTerminator > 0)
      {
        productName = productName.Remove(iTerminator);
      }
      product = productName;
      return true;
    }

    public override bool GetVendor(out string vendor)
    {
      char[] bytes;
      if (!m_DeviceProtocol.InfoVendor(out bytes))
      {
        vendor = "";
        return false;
      }
      string vendorName = new string(bytes);
      int iTerminator = vendorName.IndexOf('\0');
      if (iTerminator > 0)
      {
        vendorName = vendorName.Remove(iTerminator);
      }
      vendor = vendorName;
      return true;
    }

    public override bool GetDeviceOemId(out int oem)
    {
      bool isOk = false;

      oem = -1;
      // Settings are read only when the path gave no OEM id.
      if (smartPidOem==null)
      {
        int? oemId = ReadSettingDirect(DeviceInterface.SETTINGS_TARGET_FILE_DEFAULT,
                                          DeviceInterface.SETTINGS_COLLECTION_DEVICE,
                                          DeviceInterface.SETTING_KEY_DEVICE_OEM_ID);
        if (oemId != null)
        {
          oem = (int)oemId;
          return true;
        }
        oem = -1;
        return false;
      }
      oem = (int)smartPidOem;
      isOk = true;
      return isOk;
    }

    public override bool GetCompanyId(out int company)
    {
      int? companyId = ReadSettingDirect(DeviceInterface.SETTINGS_TARGET_FILE_DEFAULT,
                                        DeviceInterface.SETTINGS_COLLECTION_DEVICE,
                                        DeviceInterface.SETTING_KEY_COMPANY_ID);
      if (companyId != null)
      {
        company = (int)companyId;
        return true;
      }
      else
      {
        company = -1;
        return false;
      }
    }

    public override bool GetBoard(out string board)
    {
      char[] bytes;
      if (!m_DeviceProtocol.InfoBoard(out bytes))
      {
        board = "";
        return false;
      }
      string productName = new string(bytes);
      int iTerminator = productName.IndexOf('\0');
      if (iTerminator > 0)
      {
        productName = productName.Remove(iTerminator);
      }
      board = productName;
      return true;
    }


    #region Property Overrides

    public override IFirmwareUpgrade FirmwareUpgrade
    {
      get
      {
        return m_FirmwareUpgrade;
      }
    }

    public override ISettings Settings
    {
      get
      {
        return m_Settings;
      }
    }

    public override IAurora Aurora
    {
      get
      {
        // The Aurora component is exposed only while the device is in Service mode; in any other
        // mode callers get null.
        if (deviceMode == EDeviceMode.Service)
        {
          return m_Aurora;
        }
        else
        {
          return null;
        }
      }
    }

    public override ICosmosDeveloper Developer
    {
      get
      {
        return m_Developer;
      }
    }

    public override IOBLEMaster OBLEMaster
    {
      get
      {
        // The OBLE master is exposed only in Developer mode.
        if (deviceMode == EDeviceMode.Developer)
        {
          return m_OBLEMaster;
        }
        else
        {
          return null;
        }
      }
    }

    #endregion

    #region IPartImportsSatisfiedNotification Members

    public void OnImportsSatisfied()
    {
      // Scans the directory of the executing assembly, its escaped code base turned into a local
      // path, for plugin files matching *.CosmosPlugin.dll.
      var catalog = new DirectoryCatalog(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath), @"*.CosmosPlugin.dll");

      //Create the CompositionContainer with the parts in the catalog
      var container = new CompositionContainer(catalog);
      // Transport and protocol must exist before composition so that plugins importing
      // EnlilProtocol receive this instance.
      transport = new UsbHid.DatagramTransport(devicePath);
      transport.Factory = new DatagramFactory(() => { return new Datagram(); });
      m_DeviceProtocol = new EnlilProtocol(new ProtocolEndpoint(transport));

      // Registers the protocol and this device as exports so plugin parts can import them.
      container.ComposeExportedValue<EnlilProtocol>(m_DeviceProtocol);
      container.ComposeExportedValue<EnlilDevice>(this);

      //Fill the imports of this object
      m_FirmwareUpgrade = container.GetExportedValueOrDefault<IFirmwareUpgrade>("Enlil");
      m_Developer       = container.GetExportedValueOrDefault<ICosmosDeveloper>("Enlil");
      m_Settings        = container.GetExportedValueOrDefault<ISettings>("Enlil");
      m_Aurora          = container.GetExportedValueOrDefault<IAurora>("Enlil");
      m_OBLEMaster      = container.GetExportedValueOrDefault<IOBLEMaster>("Enlil");
    }

    #endregion

    #region Private/Protected Methods
    private int? ReadSettingDirect(byte target, byte collection, ushort key)
    {
      // Other modes return null without touching the settings interface.
      if (deviceMode == EDeviceMode.Developer || deviceMode == EDeviceMode.Service)
      {
        byte iStatus;
        if (m_DeviceProtocol.SettingsInterfaceOpen(target, out iStatus))
        {
          // A status byte of 1 means success, for both open and read.
          if (iStatus == 1)
          {
            int setting;
            try
            {
              if (m_DeviceProtocol.SettingsInterfaceRead(target, collection, key, out setting, out iStatus))
              {
                if (iStatus == 1)
                {
                  return setting;
                }
              }
            }
            finally
            {
              // Runs after every successful open, including the early return and any exception
              // from the read; the close status is not checked.
              m_DeviceProtocol.SettingsInterfaceClose(target, out iStatus);
            }
          }
        }
      }
      return null;
    }
    #endregion

    public override bool GetProductCategory(out string ProductCategory)
    {
      // Always reports this fixed category string.
      ProductCategory = "TVA3";
      return true;
    }

    public override bool GetDeviceTypeInformation(out string DeviceTypeInformation)
    {
      HattoriUpdatePackageIdentificationData PkgIdData;
      HattoriVariable PC = null, IIB = null, RPV = null, FIV = null, SRS = null;

      // Loads the package identification data, fills its category, OEM and version variables from
      // the device, then serialises the whole structure.
      PkgIdData = HattoriUpdatePackageIdentificationData.Load();

      DeviceTypeInformation = "";

      String PC_ = "";
      if (!GetProductCategory(out PC_))
      {
        return false;
      }

      int  DigitalDataLinkStandard = 0;
      // The OEM value comes from GetOemId and is written into the InternalInstrumentBrand
      // variable.
      if (!GetOemId(out DigitalDataLinkStandard))
      {
        return false;
      }

      System.Version Ver;
      if (!GetFirmwareVersion(out Ver))
      {
        return false;
      }
      
      // Variables are found by Link name, with those of every content setup flattened into one
      // list; Find gives null for no match, and any exception is swallowed, leaving the remaining
      // variables null.
      try
      {
        PC  = PkgIdData.ProductCategory.Variables.VariableList.Find(hv => hv.Link == "ProductCategory");
        IIB = PkgIdData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList)
                                                                          .ToList().Find(hv => hv.Link == "InternalInstrumentBrand");
        RPV = PkgIdData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList)
                                                                          .ToList().Find(hv => hv.Link == "ReleasePackageVersion");
        FIV = PkgIdData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList)
                                                                          .ToList().Find(hv => hv.Link == "FinalImageVersion");
        SRS = PkgIdData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList)
                                                                          .ToList().Find(hv => hv.Link == "software_revision_string");
      }
      catch { }

      // A missing InternalInstrumentBrand variable ends the call with false and an empty string.
      if (IIB == null) return false;

      PC.PrimValue = PC_;
      IIB.PrimValue = DigitalDataLinkStandard.ToString();
     
      // For firmware 2.5.17, ReleasePackageVersion and FinalImageVersion get "[2,5,17]" and
      // software_revision_string gets "2.5.17".
      string VersionStr = string.Format("[{0:D},{1:D},{2:D}]", Ver.Major, Ver.Minor, Ver.Build);
      string VersionStr3 = string.Format("{0:D}.{1:D}.{2:D}", Ver.Major, Ver.Minor, Ver.Build);
      RPV.PrimValue = VersionStr;
      FIV.PrimValue = VersionStr;
      SRS.PrimValue = VersionStr3;

      DeviceTypeInformation = PkgIdData.ToString();

      return true;
    }

    public EnlilProtocol GetProtocol()
    {
      // Returns the current instance; a caller holding it keeps the old protocol after
      // UpdateDevicePath replaces it.
      return m_DeviceProtocol;
    }
  }
}
