/*
 * A button whose label and raised event depend on Mode: the default of -1 means Add, while other
 * values mean the host wants a point replaced.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
   public partial class PointlistAddButton : UserControl
   {
      private int _mode = -1;
      public PointlistAddButton()
      {
         InitializeComponent();
      }
      public event EventHandler AddPointButtonClicked;
      public event EventHandler ReplacePointButtonClicked;
      public int Mode
      {
         get
         {
            return _mode;
         }
         set
         {
            _mode = value;
            btnAddPoint.Content = "Add >>";
            // Only values above -1 change the label; the click handler raises Add only for exactly
            // -1.
            if (_mode > -1)
               btnAddPoint.Content = "Replace >>";
         }
      }

      private void btnAddPoint_Click(object sender, RoutedEventArgs e)
      {
         if (_mode == -1)
         {
            if (AddPointButtonClicked != null)
               AddPointButtonClicked(this, e);
         }
         else
         {
            if (ReplacePointButtonClicked != null)
            {
               ReplacePointButtonClicked(this, e);
            }
         }
      }
   }
}
