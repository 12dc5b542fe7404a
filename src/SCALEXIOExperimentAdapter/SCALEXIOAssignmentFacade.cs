/*
 * Exposes a SCALEXIO platform's assignment settings (board name, MAC address, network client
 * address, alias and assignment mode) in two ways: as explicit automation interface members and as
 * property-grid properties backed by the shared assignmentInfo record. The automation members move
 * the call onto the STAInvoker's thread when needed, then work inside an AutomationFlag scope, and
 * their setters first consult an app-domain setting that can block configuration. The grid setters
 * report each change to Parent.CheckIsPlatformDirty before writing assignmentInfo and then raise
 * OnPropertyChanged. Only the Client and MacAddress modes are accepted, and the current mode
 * decides which fields are editable and which field CheckAssignmentInfos validates.
 */
using torneTec.Common.Automation;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using PAO = torneTec.PlatformAdapterObjects;
using PM = torneTec.PlatformManagement;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using PMAuto = torneTec.PlatformManagement.Automation;
using PMF = torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformManagement.PlatformObjects;
using torneTec.PlatformObjects.Common;
using torneTec.PlatformObjects.RDV.Resources;
using torneTec.PlatformObjects.UITypeEditors;
using System.Collections.Generic;

namespace torneTec.SCALEXIOExperimentAdapter
{
  /// <summary>
  /// implementation of interface IPmSCALEXIOAssignment
  /// </summary>
  [TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
  [ComDefaultInterface(typeof(PMAuto.IPmSCALEXIOAssignment))]
  [ComVisible(true)]
  public class SCALEXIOAssignmentFacade : PAO.AssignmentFacade<AssignmentInfo>, PMAuto.IPmSCALEXIOAssignment, IRecentNetworkClients
  {
    #region IPmSCALEXIODeviceAssignment
    string PMAuto.IPmSCALEXIOAssignment.BoardName
    {
      get
      {
        // When the caller is not on the invoker's thread, the lambda re-enters this same getter
        // through the invoker, so the code after this check is the part that actually does the
        // work, and its result is passed back.
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((PMAuto.IPmSCALEXIOAssignment)this).BoardName));
        }
        // The using block ends the AutomationFlag scope when the base value has been read, even if
        // the read throws.
        using (new AutomationFlag(true))
        {
          return base.BoardName;
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // The value is handed to the marshalled setter, and the return stops the calling thread
          // from running the assignment a second time.
          m_STAInvoker.Call<string>(new STAInvoker.STACallWrapperVoid<string>(v => ((PMAuto.IPmSCALEXIOAssignment)this).BoardName = v), value);
          return;
        }
        using (new AutomationFlag(true))
        {
          // The check runs before the write, so a blocked configuration throws and leaves the
          // board name unchanged.
          CheckConfigurationAllowed();
          base.BoardName = value;
        }
      }
    }

    /// <summary>
    /// Follows the same marshal, flag, check-then-write pattern as BoardName.
    /// </summary>
    string PMAuto.IPmSCALEXIOAssignment.MACAddress
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((PMAuto.IPmSCALEXIOAssignment)this).MACAddress));
        }
        using (new AutomationFlag(true))
        {
          return base.MACAddress;
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call<string>(new STAInvoker.STACallWrapperVoid<string>(v => ((PMAuto.IPmSCALEXIOAssignment)this).MACAddress = v), value);
          return;
        }
        using (new AutomationFlag(true))
        {
          CheckConfigurationAllowed();
          base.MACAddress = value;
        }
      }
    }

    string PMAuto.IPmSCALEXIOAssignment.NetClient
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((PMAuto.IPmSCALEXIOAssignment)this).NetClient));
        }
        using (new AutomationFlag(true))
        {
          return base.NetClient;
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call<string>(new STAInvoker.STACallWrapperVoid<string>(v => ((PMAuto.IPmSCALEXIOAssignment)this).NetClient = v), value);
          return;
        }
        using (new AutomationFlag(true))
        {
          CheckConfigurationAllowed();
          base.NetClient = value;
        }
      }
    }

    string PMAuto.IPmSCALEXIOAssignment.AliasName
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((PMAuto.IPmSCALEXIOAssignment)this).AliasName));
        }
        using (new AutomationFlag(true))
        {
          return base.AliasName;
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call<string>(new STAInvoker.STACallWrapperVoid<string>(v => ((PMAuto.IPmSCALEXIOAssignment)this).AliasName = v), value);
          return;
        }
        using (new AutomationFlag(true))
        {
          CheckConfigurationAllowed();
          base.AliasName = value;
        }
      }
    }

    /// <summary>
    /// The mode is marshalled the same way as the string properties; the check-then-write order in
    /// the setter also applies here.
    /// </summary>
    PMAuto.AssignmentMode PMAuto.IPmSCALEXIOAssignment.Mode
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call<PMAuto.AssignmentMode>(new STAInvoker.STACallWrapper<PMAuto.AssignmentMode>(() => ((PMAuto.IPmSCALEXIOAssignment)this).Mode));
        }
        using (new AutomationFlag(true))
        {
          return base.Mode;
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call<PMAuto.AssignmentMode>(new STAInvoker.STACallWrapperVoid<PMAuto.AssignmentMode>(v => ((PMAuto.IPmSCALEXIOAssignment)this).Mode = v), value);
          return;
        }
        using (new AutomationFlag(true))
        {
          CheckConfigurationAllowed();
          base.Mode = value;
        }
      }
    }

    /// <summary>
    /// Delegates to the public override, so automation clients and the property grid both get their
    /// answer from the ModeInternal case of IsValidEnumValue.
    /// </summary>
    bool PMAuto.IPmSCALEXIOAssignment.SupportsAssignmentMode(PMAuto.AssignmentMode Mode)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        return m_STAInvoker.Call<bool, PMAuto.AssignmentMode>(new STAInvoker.STACallWrapper<bool, PMAuto.AssignmentMode>(m => ((PMAuto.IPmSCALEXIOAssignment)this).SupportsAssignmentMode(m)), Mode);
      }
      using (new AutomationFlag(true))
      {
        return SupportsAssignmentMode(Mode);
      }
    }

    /// <summary>
    /// Throws only when the app-domain slot holds a two-element object array whose first element is
    /// the bool false and whose second element is a non-null string; that string becomes the
    /// message. For example, {false, "Locked"} throws InvalidOperationException("Locked"), while
    /// {false, null}, {true, "x"} or a missing slot let the caller proceed.
    /// </summary>
    private static void CheckConfigurationAllowed()
    {
      object[] configurationAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
      if (configurationAllowed != null && configurationAllowed.Length == 2 && configurationAllowed[0] is bool && !(bool)configurationAllowed[0])
      {
        string message = configurationAllowed[1] as string;
        if (message != null)
        {
          throw new InvalidOperationException(message);
        }
      }
    }

    /// <summary>
    /// One invoker per facade, shared by every automation member in this class.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    #endregion

    public const string DS_NAME_STARTAPPLICATIONAFTERLOAD = "StartingApplicationAfterLoad";

    #region construction

    /// <summary>
    /// The parent is also kept in Parent, and every grid setter calls Parent.CheckIsPlatformDirty,
    /// so it must be non-null before any of those setters is used.
    /// </summary>
    public SCALEXIOAssignmentFacade(PAO.IsDisconnectedDelegate isDisconnected, PAO.IsAutomatedDelegate isAutomated, PAO.ExtensionNGBase parent)
        : base(isDisconnected, isAutomated,parent)
    {
      assignmentInfo.ConnectionType = InterfaceConnectionType.Direct;
      assignmentInfo.Mode = AssignmentMode.Client; //Set client as default
      // The platform type also becomes the storage key for the recent network client list through
      // RecentNetworkClientsUCDEntryName.
      assignmentInfo.PlatformType = PlatformType.SCALEXIO;

      Parent = parent;
    }

    private PAO.ExtensionNGBase Parent;

    #endregion

    [SortOrder(20800)]
    [LocalizableDescriptionAttribute("IDS_DESCRIPTION_ASSIGNMENT_MODE", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_ASSIGNMENT_MODE", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [DependencyInvokeBinding("AssignmentModeEditable", true)]
    [LocalizableCategoryAttribute("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 20000)]
    [Browsable(true)]
    [Editor(typeof(RestrictedEnumUITypeEditor), typeof(UITypeEditor))]
    [HelpID(0x3027001)]
    public virtual AssignmentMode ModeInternal
    {
      get
      {
        return assignmentInfo.Mode;
      }
      set
      {
        // The dirty check receives the old value and the new value, so it must run before the
        // assignment overwrites the old one.
        Parent.CheckIsPlatformDirty(RDVResources.IDS_DISPLAY_NAME_ASSIGNMENT_MODE, assignmentInfo.Mode, value);
        assignmentInfo.Mode = value;
        // Editability is recomputed right after the write because CalculateEditables reads
        // assignmentInfo.Mode to decide which fields open up.
        CalculateEditables();
        OnPropertyChanged();
      }
    }

    [LocalizableCategoryAttribute("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 20000)]
    [SortOrder(20600)]
    [LocalizableDescriptionAttribute("IDS_DESCRIPTION_ASSIGNMENT_CONNECTIONTYPE", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_ASSIGNMENT_CONNECTIONTYPE", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [HelpID(0x3027002)]
    [Browsable(false)]
    [DependencyInvokeBinding("ConnectionTypeEditable", true)]
    public InterfaceConnectionType ConnectionTypeInternal
    {
      get
      {
        // Always reports Direct whatever assignmentInfo.ConnectionType holds, and because there is
        // no setter the grid cannot change it.
        return InterfaceConnectionType.Direct;
      }
    }

    [SortOrder(20500)]
    [LocalizableDescriptionAttribute("IDS_DESCRIPTION_ASSIGNMENT_ALIASNAME", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_ALIAS_NAME", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableCategoryAttribute("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 20000)]
    [DependencyInvokeBinding("AliasNameEditable", true)]
    [Browsable(true)]
    [HelpID(0x3027003)]
    public string AliasNameInternal
    {
      get
      {
        // A null or empty alias is shown as "---" through StringToDefaultString.
        return StringToDefaultString(assignmentInfo.AliasName);
      }
      set
      {        
        Parent.CheckIsPlatformDirty(RDVResources.IDS_DISPLAY_NAME_ALIAS_NAME, assignmentInfo.AliasName, value);
        assignmentInfo.AliasName = value;
        OnPropertyChanged();
      }
    }

    [SortOrder(20400)]
    [LocalizableDescriptionAttribute("IDS_DESCRIPTION_ASSIGNMENT_NETCLIENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_IPADDRESS", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableCategoryAttribute("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 20000)]
    [DependencyInvokeBinding("NetClientEditable", true)]
    [Browsable(true)]
    [Editor(typeof(RecentNetworkClientsTypeEditor), typeof(UITypeEditor))]
    [HelpID(0x3027004)]
    public string IPAddressInternal
    {
      get
      {
        return StringToDefaultString(assignmentInfo.NetClient);
      }
      set
      {
        // IP address can be an empty string if the assignment mode is not client
        if (NetworkClientsHelper.IsValidIpAddress(ref value) || RDVResources.IDS_DEFAULT_VALUE == value || string.Empty == value)
        {
          Parent.CheckIsPlatformDirty(RDVResources.IDS_DISPLAY_NAME_IPADDRESS, assignmentInfo.NetClient, value);
          // The default-value marker is never added to the recent network client list.
          if (RDVResources.IDS_DEFAULT_VALUE != value)
          {
            RecentNetworkClientsUCDHelper.AddToRecentNetworkClientsInUCD(value, RecentNetworkClientsUCDEntryName);
          }
          // because IP address must not have a value with standard value
          if (RDVResources.IDS_DEFAULT_VALUE == value)
          {
            assignmentInfo.NetClient = string.Empty;
          }
          else
          {
            assignmentInfo.NetClient = value;
          }
          OnPropertyChanged();
        }
      }
    }

    [SortOrder(20700)]
    [HelpID(0x3027005)]
    [LocalizableCategoryAttribute("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 20000)]
    [LocalizableDescriptionAttribute("IDS_DESCRIPTION_ASSIGNMENT_BOARDNAME", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_ASSIGNMENT_BOARDNAME", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [Browsable(true)]
    [DependencyInvokeBinding("BoardNameEditable", true)]
    public string BoardNameInternal
    {
      get
      {
        return StringToDefaultString(assignmentInfo.BoardName);
      }
      set
      {        
        Parent.CheckIsPlatformDirty(RDVResources.IDS_DISPLAY_NAME_ASSIGNMENT_BOARDNAME, assignmentInfo.BoardName, value);
        assignmentInfo.BoardName = value;
        OnPropertyChanged();
      }
    }

    [SortOrder(20300)]
    [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_ASSIGNMENT_MACADDRESS", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [HelpID(0x3027006)]
    [LocalizableDescriptionAttribute("IDS_DESCRIPTION_ASSIGNMENT_MACADDRESS", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
    [LocalizableCategoryAttribute("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 20000)]
    [Browsable(true)]
    [DependencyInvokeBinding("MacAddressEditable", true)]
    public string MACAddressInternal
    {
      get
      {
        return StringToDefaultString(assignmentInfo.MACAddress);
      }
      set
      {
        // As with the IP address, a value that fails IsValidMacAddress is ignored with no dirty
        // check, no write and no notification.
        if (IsValidMacAddress(value, true))
        {
          Parent.CheckIsPlatformDirty(RDVResources.IDS_DISPLAY_NAME_ASSIGNMENT_MACADDRESS, assignmentInfo.MACAddress, value);
          // Maps the default-value marker to empty storage, in the same way as IPAddressInternal.
          if (RDVResources.IDS_DEFAULT_VALUE == value)
          {
            assignmentInfo.MACAddress = string.Empty;
          }
          else
          {
            assignmentInfo.MACAddress = value;
          }
          OnPropertyChanged();
        }
      }
    }

    public override bool SupportsAssignmentMode(AssignmentMode Mode)
    {
      // Asks the ModeInternal branch of IsValidEnumValue, so this method reports true for Client
      // and MacAddress only.
      return IsValidEnumValue("ModeInternal", typeof(AssignmentMode), Mode);
    }

    public override bool IsValidEnumValue(string propertyName, Type enumType, object enumValue)
    {
      if (propertyName == "ModeInternal")
      {
        // The cast requires enumValue to be a boxed AssignmentMode. Client and MacAddress return
        // true, and every other mode falls through to false.
        switch ((AssignmentMode)enumValue)
        {

          case AssignmentMode.Client:
          case AssignmentMode.MacAddress:
            return true;
        }
        return false;
      }
      // Properties other than ModeInternal are left to the base class.
      return base.IsValidEnumValue(propertyName, enumType, enumValue);
    }

    protected override void CalculateEditables()
    {
      // While disconnected, the base defaults are computed first and the mode's own fields are
      // then opened over them. Client opens the net client, alias and board name; MacAddress opens
      // only the MAC address. A disconnected facade in any other mode runs neither branch, so the
      // flags keep their previous values. While connected, only the base rules apply.
      if (IsDisconnected())
      {
        if (assignmentInfo.Mode == AssignmentMode.Client)
        {
          base.CalculateEditables();
          netClientEditable = true;
          // aliasName does not only depend on connectiontype
          aliasNameEditable = true;
          boardNameEditable = true;
        }
        else
        if (assignmentInfo.Mode == AssignmentMode.MacAddress)
        {
          base.CalculateEditables();
          macAddressEditable = true;
        }
      }
      else
      {
        base.CalculateEditables();
      }
    }

    protected override bool CheckAssignmentInfos()
    {
      // Only the field that belongs to the current mode is validated, and any mode other than
      // Client or MacAddress returns false.
      if (assignmentInfo.Mode == AssignmentMode.Client)
      {
        // check IP address
        string ip = assignmentInfo.NetClient;
        // The value is copied to a local first because IsValidIpAddress takes a ref argument, so
        // the check cannot alter the stored NetClient. An empty address or the default-value
        // marker also passes.
        if (NetworkClientsHelper.IsValidIpAddress(ref ip) || RDVResources.IDS_DEFAULT_VALUE == ip || string.Empty == ip)
        {
          return true;
        }
      }
      else if (assignmentInfo.Mode == AssignmentMode.MacAddress)
      {
        if (IsValidMacAddress(assignmentInfo.MACAddress, true))
        {
          return true;
        } 
      }
      return false;
    }

    [Browsable(false)]
    public bool AssignmentModeEditable
    {
      get
      {
        // ModeInternal binds to this through DependencyInvokeBinding, so the mode can only be
        // changed while the platform is disconnected.
        return (IsDisconnected());
      }
    }

    private string StringToDefaultString(string value)
    {
      // Both null and empty become "---", and any other string is returned unchanged.
      if (String.IsNullOrEmpty(value))
      {
        value = "---";
      }
      return value;
    }

    [Browsable(false)]
    private string RecentNetworkClientsUCDEntryName
    {
      get
      {
        // Assignments that share a platform type share one recent-client list, because the entry
        // name is simply the type's ToString().
        return assignmentInfo.PlatformType.ToString();
      }
    }

    [Browsable(false)]
    public List<string> RecentNetworkClients
    {
      get
      {
        // Each read and each write goes straight to RecentNetworkClientsUCDHelper with no cached
        // copy, so the list always reflects the stored entry for this platform type.
        return RecentNetworkClientsUCDHelper.ReadRecentNetworkClientsFromUCD(RecentNetworkClientsUCDEntryName);
      }

      set
      {
        RecentNetworkClientsUCDHelper.WriteRecentNetworkClientsToUCD(value, RecentNetworkClientsUCDEntryName);
      }
    }
  }
}
