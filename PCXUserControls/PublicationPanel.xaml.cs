/*
 * Lists publications in a tree with an ENC branch and, optionally, a paper chart branch.
 * InitializeTree must run first to create the branches. ShowPublications then clears them and adds
 * one leaf per publication, keeping the Publication in the leaf's Tag. Selecting a leaf raises
 * SelectedItemChanged with the product details of that publication.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PrivoZa;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for PublicationPanel.xaml: the ENC and paper chart publications
    /// in a tree; selecting one gives its details
    /// </summary>
    public partial class PublicationPanel : UserControl
    {
        public event EventHandler<ProductDetail> SelectedItemChanged;

        private TreeViewItem tviENC;
        private TreeViewItem tviPaper;

        public PublicationPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Build the tree: ENC publications and, when checked as well, the paper charts
        /// </summary>
        public void InitializeTree(bool checkPaperCharts)
        {
            tvPublications.Items.Clear();
            tviENC = new TreeViewItem() { Header = "ENC", IsExpanded = true };
            tvPublications.Items.Add(tviENC);
            // Cleared so that a rebuild without paper charts drops the old paper branch from later
            // fills.
            tviPaper = null;
            if (checkPaperCharts)
            {
                tviPaper = new TreeViewItem() { Header = "Paper charts", IsExpanded = true };
                tvPublications.Items.Add(tviPaper);
            }
        }

        public void ShowPublications(List<Publication> publications)
        {
            Reset();
            if (publications == null) return;
            foreach (Publication pub in publications)
            {
                // Only a Type of exactly "ENC" goes to the ENC branch; every other type, null
                // included, goes to the paper branch. A publication whose branch is null, such as
                // before InitializeTree or without paper charts, is skipped.
                TreeViewItem branch = ("ENC".Equals(pub.Type)) ? tviENC : tviPaper;
                if (branch != null)
                {
                    // Example: Number "" and Name "Bay" give the header "Bay" after trimming.
                    branch.Items.Add(new TreeViewItem() { Header = (pub.Number + " " + pub.Name).Trim(), Tag = pub });
                }
            }
        }

        public void Reset()
        {
            if (tviENC != null) tviENC.Items.Clear();
            if (tviPaper != null) tviPaper.Items.Clear();
        }

        private void tvPublications_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = e.NewValue as TreeViewItem;
            // The branch headers carry no Tag, so selecting them raises nothing.
            if (item != null && item.Tag is Publication && SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new ProductDetail(((Publication)item.Tag).ProductMetaInfo()));
            }
        }
    }
}
