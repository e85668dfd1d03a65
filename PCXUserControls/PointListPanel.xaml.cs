/*
 * A panel that shows a PolygonPointList in a data grid and reports delete, edit and clear requests
 * to the host as row-index events. Editing locks the grid and the clear button. The lock is lifted
 * only when the host assigns PointList again, so the host is expected to reassign the list after
 * it has dealt with the edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCXUserControls
{
   public partial class PointListPanel : UserControl
   {
      #region Constructor
      public PointListPanel()
      {
         InitializeComponent();
         this.Loaded += new RoutedEventHandler(PointListPanel_Loaded);
      }
      #endregion
      #region Public events
      public event EventHandler<PointIndex> RemovePoint;
      public event EventHandler<PointIndex> EditPoint;
      #endregion
      #region Public methods
      private PolygonPointList pointList;
      public PolygonPointList PointList
      {
         get
         {
            return pointList;
         }
         set
         {
            pointList = value;
            // The source is cleared first so the grid rebinds even when the same list instance is
            // set again. Assigning null leaves the grid empty but still enables it.
            PolyPointDG.ItemsSource = null;
            PolyPointDG.IsEnabled = true;
            btnClearList.IsEnabled = true;
            if (value != null)
            {
               PolyPointDG.ItemsSource = value.ListOfPoints;
            }
         }
      }
      #endregion
      #region Private methods and variables
      private void PointListPanel_Loaded(object sender, RoutedEventArgs e)
      {
         PolyPointDG.DataContext = this;
         // The title label is bound to the DataContext the panel receives from its parent, not to
         // the panel itself.
         TitleLabel.DataContext = this.DataContext;
      }

      private void MenuDeleteClicked(object sender, RoutedEventArgs e)
      {
         if (RemovePoint != null)
         {
            RemovePoint(this, new PointIndex(PolyPointDG.SelectedIndex));
         }
      }
      private void MenuEditClicked(object sender, RoutedEventArgs e)
      {
         if (EditPoint != null)
         {
            EditPoint(this, new PointIndex(PolyPointDG.SelectedIndex));
            PolyPointDG.IsEnabled = false;
            btnClearList.IsEnabled = false;
         }
      }
      private void OnDeletePressed(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Delete)
         {
            // The Delete key follows the same path as the context menu's delete command.
            MenuDeleteClicked(sender, e);
         }
      }

      private void btnClearList_Click(object sender, RoutedEventArgs e)
      {
         if (RemovePoint != null)
         {
            // An index of -1 asks the host to remove all points.
            RemovePoint(this,new PointIndex(-1));
         }
      }
      #endregion
   }
   public class PointIndex : EventArgs
   {
      public PointIndex(int index)
      {         
         pIndex = index;
      }

      public int pIndex { get; set; }
   }
}
