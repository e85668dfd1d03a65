/*
 * Wraps a borderless WPF TreeView that starts with a single root item named by the constructor.
 * Callers hang their own items under that root with AddBough. They fetch the view with GetTree,
 * which expands the root first. Selection changes are passed on through the class's own event,
 * with the TreeView as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GeneralControls.TreeHandler
{
    public class StemTree
    {
        private TreeView _treeStem;
        public event EventHandler<RoutedPropertyChangedEventArgs<object>> SelectedItemChanged;

        public StemTree(string name)
        {
            _treeStem = new TreeView();
            _treeStem.BorderThickness = new Thickness(0);
            _treeStem.Items.Add(CreateStem(name));

            _treeStem.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(_treeStem_SelectedItemChanged);
        }

        /// <summary>
        /// For every TVI access to the type of TVI and the ID are to be implement by the user
        /// </summary>
        /// <param name="Bough"></param>
        public void AddBough(TreeViewItem Bough)
        {
            ((TreeViewItem)_treeStem.Items[0]).Items.Add(Bough);
        }

        public TreeView GetTree()
        {
            if (_treeStem.HasItems)
            {
                ((TreeViewItem)_treeStem.Items[0]).IsExpanded = true;
            }

            return _treeStem;
        }

        private TreeViewItem CreateStem(string name)
        {
            // The root item carries a tviMeta Tag with ID root, so a selection handler can
            // recognise it by its Tag.
            return new TreeViewItem() { Header = name, Tag = new tviMeta(0, "root") };
        }

        private void _treeStem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (SelectedItemChanged != null)
                SelectedItemChanged(sender, e);
        }
    }
}
