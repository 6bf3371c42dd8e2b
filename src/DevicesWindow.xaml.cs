/*
 * Builds one check box per registered reader, uFR readers in one panel and PC/SC readers in the
 * other, and stores each reader object in its box's Tag. On OK it compares each box with its
 * reader, writes back only the differences, and records per kind whether anything changed. It also
 * refreshes activeReader before closing. Callers read the three public fields after the window has
 * closed; closing it any other way leaves both changed flags false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace de.talnolio.reader
{
    /// <summary>
    /// Lets the user choose which registered readers are monitored. OK writes the choices to
    /// IsChecked; the tray menu then restarts the backends whose readers changed.
    /// </summary>
    public partial class DevicesWindow : Window
    {
        /// <summary>
        /// True only after OK, and only if at least one uFR box now differs from its reader's
        /// previous IsChecked.
        /// </summary>
        public bool activeUfrReaderChanged;
        public bool activePcscReaderChanged;
        /// <summary>
        /// Set once at construction and again on OK, so closing without OK still reports the state
        /// from before the window opened.
        /// </summary>
        public bool activeReader;

        public DevicesWindow()
        {
            InitializeComponent();
            Title = Properties.Resources.reader_select_title;
            infoText.Text = Properties.Resources.reader_select_info;
            // With an empty list the label takes the "none" text and AddReaders adds nothing to
            // the panel.
            ufrLabel.Content = AvailableReader.availableUfrReader.Count > 0 ? Properties.Resources.reader_select_ufr : Properties.Resources.reader_select_ufr_none;
            AddReaders(ufrPanel, AvailableReader.availableUfrReader);
            pcscLabel.Content = AvailableReader.availablePcscReader.Count > 0 ? Properties.Resources.reader_select_pcsc : Properties.Resources.reader_select_pcsc_none;
            AddReaders(pcscPanel, AvailableReader.availablePcscReader);
            if (Program.Mode == Program.AppMode.PUBLIC)
            {
                publicText.Text = Properties.Resources.reader_select_public;
                publicText.Visibility = Visibility.Visible;
            }
            activeReader = AnyReaderChecked();
        }

        /// <summary>
        /// The Tag holds the very reader object, so ApplyChoices can write back to it without
        /// looking the reader up again.
        /// </summary>
        private static void AddReaders(Panel panel, List<AvailableReader.Reader> readers)
        {
            foreach (var reader in readers)
            {
                panel.Children.Add(new CheckBox
                {
                    Content = reader.ReaderName + " (" + reader.SerialNb + ")",
                    IsChecked = reader.IsChecked,
                    Tag = reader,
                    Margin = new Thickness(0, 2, 0, 2)
                });
            }
        }

        /// <summary>Writes the check boxes back to IsChecked and tells whether any reader changed.</summary>
        private static bool ApplyChoices(Panel panel)
        {
            bool changed = false;
            foreach (var box in panel.Children.OfType<CheckBox>())
            {
                var reader = (AvailableReader.Reader)box.Tag;
                // CheckBox.IsChecked is a bool?, so the indeterminate null state counts as
                // unchecked here.
                bool isChecked = box.IsChecked == true;
                // Only real differences count: a box clicked on and then off again reports no
                // change.
                if (reader.IsChecked != isChecked)
                {
                    reader.IsChecked = isChecked;
                    changed = true;
                }
            }
            return changed;
        }

        private static bool AnyReaderChecked()
        {
            return AvailableReader.availableUfrReader.Concat(AvailableReader.availablePcscReader).Any(reader => reader.IsChecked);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The two kinds are applied and flagged separately, so a caller can restart only the
            // backend whose readers changed.
            activeUfrReaderChanged = ApplyChoices(ufrPanel);
            activePcscReaderChanged = ApplyChoices(pcscPanel);
            // Recomputed after the write-back, over both static lists together.
            activeReader = AnyReaderChecked();
            Close();
        }
    }
}
