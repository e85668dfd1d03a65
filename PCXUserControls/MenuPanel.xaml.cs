/*
 * A menu bar control whose File and POI menus are filled at run time by the host. The host calls
 * the Add methods, and these add items only when the POI database flags passed to the constructor
 * allow them. The "Read flat file" and "Read XML file" items exclude each other: checking one
 * disables the other, and unchecking it enables the other again. Each item click toggles its check
 * mark where it has one and then raises the matching event with the original sender.
 * ResetFileInputSelection lets the host bring the check marks back in line with the file names it
 * actually holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCXUserControls
{
   /// <summary>
   /// The read options of the File menu (bits of AddReadFile options)
   /// </summary>
   public enum fileMenu { flat = 1, xml = 2, any = 4 }

   public partial class MenuPanel : UserControl
   {
      #region Constructor
      public MenuPanel()
      {
         InitializeComponent();
         // The File menu stays hidden until an AddReadFile, AddStoreFile or AddPOIExportFile call
         // makes it visible.
         miFile.Visibility = Visibility.Collapsed;
      }

      public MenuPanel(bool DBExist, bool DBWrite)
      {
         InitializeComponent();
         miFile.Visibility = Visibility.Collapsed;
         // With the parameterless constructor both flags stay false, so the POI Add methods add
         // nothing.
         this.PoiDBExist = DBExist;
         this.WriteAccessToPoi = DBWrite;
      }
      #endregion      
      #region Public events and commands
      public event EventHandler FilterPOI;
      public event EventHandler StorePOI;
      public event EventHandler UpdatePOI;
      public event EventHandler ReadFlatFile;
      public event EventHandler ReadXmlFile;
      public event EventHandler ReadAnyFile;
      public event EventHandler SaveToFile;
      public event EventHandler ExportPoiFile;
      #endregion
      #region Public methods
      public void AddFilterDB()
      {
         if (PoiDBExist)
         {
            MenuItem fkp = new MenuItem();
            fkp.Header = "Search POI";
            fkp.Click += fkp_Click;
            mnPOI.Items.Add(fkp);
         }
      }

      public void AddReadFile(int itemchecked, fileMenu options)
      {
         AddReadFile(itemchecked, (int)options);
      }

      /// <summary>
      /// Options is a bit set matching fileMenu, so 3 (flat | xml) adds both read items and 0 adds
      /// none but still shows the File menu. Itemchecked 0, 1 or 2 checks the flat, XML or any-file
      /// item. Disabling the opposite read item only works if that item already exists at that
      /// point. For example, options 3 with itemchecked 1 creates rff unchecked, then checks rxf
      /// and disables rff.
      /// </summary>
      public void AddReadFile(int itemchecked, int options = 0)
      {
         miFile.Visibility = Visibility.Visible;
         if ((options & 1) > 0)
         {
            rff = new MenuItem();
            rff.Header = "Read flat file";
            rff.Click += rff_Click;
            if (itemchecked == 0)
            {
               rff.IsChecked = true;
               if (rxf != null)
                  rxf.IsEnabled = false;
            }
            mnFile.Items.Add(rff);
         }
         if ((options & 2) > 0)
         {
            rxf = new MenuItem();
            rxf.Header = "Read XML file";
            rxf.Click += rxf_Click;
            if (itemchecked == 1)
            {
               rxf.IsChecked = true;
               if (rff != null)
                  rff.IsEnabled = false;
            }
            mnFile.Items.Add(rxf);
         }
         if ((options & 4)> 0)
         {
            raf = new MenuItem();
            raf.Header = "Select any file";
            raf.Click += raf_Click;
            if (itemchecked == 2)
            {
               raf.IsChecked = true;
            }
            mnFile.Items.Add(raf);
         }
      }

      public void AddStoreDB()
      {
         if (PoiDBExist && WriteAccessToPoi)
         {
            MenuItem skp = new MenuItem();
            skp.Header = "Store to POI";
            skp.Click += skp_Click;
            mnPOI.Items.Add(skp);
         }
      }

      public void AddUpdateDB()
      {
         if (PoiDBExist && WriteAccessToPoi)
         {
            MenuItem upi = new MenuItem();
            upi.Header = "Update POI";
            upi.Click += upi_Click;
            mnPOI.Items.Add(upi);
         }
      }

      public void AddStoreFile(bool itemchecked)
      {
         miFile.Visibility = Visibility.Visible;
         stf = new MenuItem();
         stf.Header = "Output file ...";
         stf.Click += stf_Click;
         stf.IsChecked = itemchecked;
         // If the POI export item is already present, the output item goes to the top of the File
         // menu, ahead of it.
         if(epf != null)
            mnFile.Items.Insert(0,stf);
         else
            mnFile.Items.Add(stf);
      }

      public void AddPOIExportFile()
      {
         if (PoiDBExist)
         {
            miFile.Visibility = Visibility.Visible;
            epf = new MenuItem();
            epf.Header = "POI export file ...";
            epf.Click += epf_Click;
            mnFile.Items.Add(epf);
         }
      }

      /// <summary>
      /// Adds the search item, then the update and store items, in that order, each under its own
      /// database condition.
      /// </summary>
      public void SetDefaultBP1()
      {
         AddFilterDB();
         AddUpdateDB();
         AddStoreDB();
      }

      public void ResetFileInputSelection(Uri FileNameIn = null, Uri FileNameOut = null)
      {
         string fi = FileNameIn == null ? "" : FileNameIn.AbsolutePath;
         string fo = FileNameOut == null ? "" : FileNameOut.AbsolutePath;

         // A checked read item keeps its check only if a non-empty input path was given, and it is
         // always enabled again. This clears the disabled state left by the opposite item's click.
         if (rff != null && rff.IsChecked == true)
         {
            rff.IsChecked = string.IsNullOrEmpty(fi) ? false : true;
            rff.IsEnabled = true;
         }
         if (rxf != null && rxf.IsChecked == true)
         {
            rxf.IsChecked = string.IsNullOrEmpty(fi) ? false : true;
            rxf.IsEnabled = true;
         }
         // The output item is updated only when all three of stf, rff and rxf exist and a read
         // item is still checked after the reset above. With no output file name it is unchecked.
         if ((stf != null) && (rff != null) && (rxf != null))
            if ((rff.IsChecked == true) || (rxf.IsChecked == true))
            {
               stf.IsChecked = string.IsNullOrEmpty(fo) ? false : true;
               stf.IsEnabled = true;
            }
      }
      #endregion    
      #region Private methods and fields
      private bool PoiDBExist;
      private bool WriteAccessToPoi;
      private MenuItem rff;
      private MenuItem rxf;
      private MenuItem raf;
      private MenuItem stf;
      private MenuItem epf;

      private void fkp_Click(object sender, RoutedEventArgs e)
      {
         if (FilterPOI != null)
            FilterPOI(sender, e);
      }


      private void rff_Click(object sender, RoutedEventArgs e)
      {
         // The toggle is done by hand: the current check state picks the new state, and the
         // opposite read item gets the inverse enabled state.
         if (rff.IsChecked == true)
         {
            rff.IsChecked = false;
            if (rxf != null)
               rxf.IsEnabled = true;
         }
         else
         {
            rff.IsChecked = true;
            if (rxf != null)
               rxf.IsEnabled = false;
         }

         if (ReadFlatFile != null)
            ReadFlatFile(sender, e);
      }

      private void rxf_Click(object sender, RoutedEventArgs e)
      {
         if (rxf.IsChecked == true)
         {
            rxf.IsChecked = false;
            if(rff != null)
               rff.IsEnabled = true;
         }
         else
         {
            rxf.IsChecked = true;
            if (rff != null)
               rff.IsEnabled = false;
         }

         if (ReadXmlFile != null)
            ReadXmlFile(sender, e);
      }

      private void raf_Click(object sender, RoutedEventArgs e)
      {
         if (raf.IsChecked == true)
            raf.IsChecked = false;
         else
            raf.IsChecked = true;

         if (ReadAnyFile != null)
            ReadAnyFile(sender, e);
      }

      private void skp_Click(object sender, RoutedEventArgs e)
      {
         if (StorePOI != null)
            StorePOI(sender, e);
      }

      private void upi_Click(object sender, RoutedEventArgs e)
      {
         if (UpdatePOI != null)
            UpdatePOI(sender, e);
      }

      private void stf_Click(object sender, RoutedEventArgs e)
      {  
         if (stf.IsChecked == true)
            stf.IsChecked = false;
         else
            stf.IsChecked = true;

         if (SaveToFile != null)
            SaveToFile(sender, e);
      }

      private void epf_Click(object sender, RoutedEventArgs e)
      {       
         if (epf.IsChecked == true)
            epf.IsChecked = false;
         else
            epf.IsChecked = true;
         
         if (ExportPoiFile != null)
            ExportPoiFile(sender, e);      
      }

      private void DoPoi_PreviewMouseDown(object sender, MouseButtonEventArgs e)
      {
         // The placeholder is added only to an empty POI menu, so it appears once. Its text says
         // whether the database exists but offers no items, or is not defined at all.
         if (!mnPOI.HasItems)
         {
            var item = new MenuItem();
            item.Header = "No POI DB defined!";
            if (PoiDBExist)
            {
               item.Header = "POI DB not applicable";
            }
            mnPOI.Items.Add(item);
         }
      }
      #endregion

   }
}
