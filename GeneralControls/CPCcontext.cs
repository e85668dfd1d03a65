/*
 * Builds a WPF context menu with Copy, Paste and Clear items and turns each item's click into one
 * of three plain events. A host can attach the menu and handle the actions without touching the
 * menu items. Paste starts disabled, and the host switches it on or off through SetPaste.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GeneralControls
{
    public class CPCcontext
    {
        public MenuItem mia, mib, mic;
        public ContextMenu theMenu;
        public event EventHandler ehCopy;
        public event EventHandler ehPaste;
        public event EventHandler ehClear;

        public CPCcontext()
        {
            theMenu = new ContextMenu();
            mia = new MenuItem();
            mia.Header = "Copy";
            mia.Click += mia_Click;
            theMenu.Items.Add(mia);

            mib = new MenuItem();
            mib.Header = "Paste";
            mib.IsEnabled = false;
            mib.Click += mib_Click;
            theMenu.Items.Add(mib);

            mic = new MenuItem();
            mic.Header = "Clear";
            mic.Click += mic_Click;
            theMenu.Items.Add(mic);
        }

        public void SetPaste(bool actie)
        {
            mib.IsEnabled = actie;
        }

        void mia_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised with this menu wrapper as sender, not the clicked MenuItem, and
            // passes on the original routed args.
            ehCopy?.Invoke(this, e);
        }

        void mib_Click(object sender, RoutedEventArgs e)
        {
            ehPaste?.Invoke(this, e);
        }

        void mic_Click(object sender, RoutedEventArgs e)
        {
            ehClear?.Invoke(this, e);
        }
    }
}
