/*
 * A user control that edits a Military Grid Reference System (MGRS) reference, with a read-only
 * datum field and a combo box for the number of digits. Its constructor stores a display mode, and
 * the Loaded handler uses that mode to decide which parts are visible. Text and datum requests
 * from the child fields, and Copy and Paste from a shared context menu, are passed on to the host
 * as the control's own events. Copy puts the current MGRS text into the event arguments. Paste
 * only signals the request, and the host is expected to write the result back through
 * MGRSCodeString.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
   public partial class MGRSprojectionPanel : UserControl
   {
      #region Constructor
      public MGRSprojectionPanel(int UseMode)
      {
         InitializeComponent();
         // The mode must be stored before the Loaded event can fire, because the Loaded handler
         // reads it to choose the visible parts.
         DisplayMode = UseMode;
         InitializeFields();
         this.Loaded += new RoutedEventHandler(MGRSprojectionPanel_Loaded);
      }
      #endregion
      #region Public events and commands
      public event EventHandler DatumRenew;
      public event EventHandler MGRSTextChanged;
      public event EventHandler<CBAttrib> CBCopyPaste;
      #endregion
      #region Public methods
      
      public string getselectedItem()
      {
         // Each item starts with its digit count, for example "3 = 100 m", so the first character
         // is the number of digits.
         var z = cmbxNrDigits.SelectedValue.ToString();
         return z.Substring(0,1);
      }

      public int Accuracy
      {
         get
         {
            // The first character of the selected item is parsed as a number, so "5 = 1 m" gives
            // 5.
            return Convert.ToInt16(getselectedItem());
         }
         set
         {
            // Values 1 to 5 map to combo indexes 0 to 4, so 3 selects "3 = 100 m"; any other value
            // is ignored and leaves the selection as it was.
            if (value > 0 && value < 6)
               cmbxNrDigits.SelectedIndex = value - 1;
         }
      }

      int DisplayMode;
      private void MGRSprojectionPanel_Loaded(object sender, RoutedEventArgs e)
      {
         // Everything starts collapsed; mode 0 then shows only the accuracy selector, mode 2 only
         // the MGRS field, and any other mode shows all three.
         sbDatum.Visibility = Visibility.Collapsed;
         stkpnlAccuracy.Visibility = Visibility.Collapsed;
         sbMGRS.Visibility = Visibility.Collapsed;
         
         if (DisplayMode == 0)
            stkpnlAccuracy.Visibility = Visibility.Visible;
         else if (DisplayMode == 2)
            sbMGRS.Visibility = Visibility.Visible;
         else
         {
            stkpnlAccuracy.Visibility = Visibility.Visible;
            sbDatum.Visibility = Visibility.Visible;
            sbMGRS.Visibility = Visibility.Visible;
            // The host's MGRSTextChanged event is wired only in the full mode, so in modes 0 and 2
            // it is never raised.
            sbMGRS.TextChanged += SbMGRS_TextChanged;
         }
      }

      private void SbMGRS_TextChanged(object sender, EventArgs e)
      {
         if (MGRSTextChanged != null)
            MGRSTextChanged(this, e);
      }

      public void Activate(bool enable)
      {
         if (enable)
            sbMGRS.Activate(true);
         else
            sbMGRS.Activate(false);
      }
      #region Datum display property
      public string Datum
      {
         get
         {
            return sbDatum.GetString();
         }
         set
         {
            sbDatum.SetString(value);
         }
      }
      #endregion

      #region MGRS ref property
      public string MGRSCodeString
      {
         get
         {
            return sbMGRS.GetString();
         }
         set
         {
            sbMGRS.SetString(value, false);
         }
      }
      #endregion

      public void CleanField()
      {
         sbMGRS.SetString("", false);
      }
      #endregion
      #region Private methods and variables
      private string[] _items;
      private GeneralControls.CPCcontext cm;
      private void InitializeFields()
      {
         cm = new GeneralControls.CPCcontext();
         cm.ehClear += cm_ehClear;
         cm.ehCopy += cm_ehCopy;
         cm.ehPaste += cm_ehPaste;

         // The context menu is attached to the outer border, so the same Clear, Copy and Paste
         // menu covers the whole panel.
         brdrLayout.ContextMenu = cm.theMenu;

         MGRSStandard();
         cmbxNrDigits.ItemsSource = _items;
         // Index 4 is the last entry, so the default accuracy is 5 digits (1 m).
         cmbxNrDigits.SelectedIndex = 4;

         sbDatum.SetLabel("Datum:");
         sbDatum.txtbx_String.Width = 199.0;
         // The datum is only shown here; a new one is requested through GetNewDatum, which is
         // passed on as DatumRenew.
         sbDatum.txtbx_String.IsReadOnly = true;
         sbDatum.GetNewDatum += sbDatum_GetNewDatum;
         sbMGRS.SetLabel("MGRS:");
         sbMGRS.txtbx_String.Width = 190.0;
         sbMGRS.UpOrLowerCase(true);
      }
      private void MGRSStandard()
      {
         _items = new string[5];
         _items[0] = "1 = 10000 m";
         _items[1] = "2 = 1000 m";
         _items[2] = "3 = 100 m";
         _items[3] = "4 = 10 m";
         _items[4] = "5 = 1 m";
      }

      private void cm_ehPaste(object sender, EventArgs e)
      {
         var Cp = new CBAttrib();
         Cp.CBAction = CBAttrib.CopyOrPaste.paste;
         Cp.CBPointType = CBAttrib.PointType.mgrs;
         if (CBCopyPaste != null)
            CBCopyPaste(this, Cp);
      }

      private void cm_ehCopy(object sender, EventArgs e)
      {
         var Cp = new CBAttrib();
         Cp.CBAction = CBAttrib.CopyOrPaste.copy;
         Cp.CBPointType = CBAttrib.PointType.mgrs;
         // Only Copy fills in the point text; Paste sends empty point data and leaves the host to
         // supply the value.
         Cp.CBpoint = sbMGRS.GetString();
         if (CBCopyPaste != null)
            CBCopyPaste(this, Cp);
      }

      private void cm_ehClear(object sender, EventArgs e)
      {
         sbMGRS.SetString("", false);
      }
      #endregion
      #region CPC methods
      /// <summary>
      /// Passes the flag to the context menu, which lets the host control whether Paste is
      /// available, for example when the clipboard holds a suitable point.
      /// </summary>
      public void SetPaste(bool actie)
      {
         cm.SetPaste( actie);
      }
      #endregion

      #region GetDatum Event
      private void sbDatum_GetNewDatum(object sender, EventArgs e)
      {
         if (DatumRenew != null)
            DatumRenew(this,e);
      }
      #endregion
   }
}
