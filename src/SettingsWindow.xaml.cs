/*
 * Lets the user map each tag type to an action. It stores the action's Description() string in
 * user settings, and MonitorSingleton.ExecuteTagAction compares against that same string. Every
 * drop-down or checkbox change is saved at once. Each list offers only actions that
 * ExecuteTagAction also accepts for that type.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using de.talnolio.reader.Actions;

namespace de.talnolio.reader
{
    public partial class SettingsWindow : Window
    {
        private readonly IAction clipboard = new Action_Clipboard();
        private readonly IAction defaultAction = new Action_OpenWithDefault();
        private readonly IAction sendKeys = new Action_Sendkeys();
        private readonly IAction messageAction = new Action_ShowMessage();
        private readonly IAction noAction = new Action_Nothing();
        private readonly IAction triggerBrowserAction = new Action_TriggerBrowser();
        private readonly IAction copyPasteAction = new Action_CopyPaste();

        public SettingsWindow()
        {
            InitializeComponent();
            // The handlers are attached before the saved values are applied further down. Applying
            // a saved value that differs from these defaults therefore raises SelectionChanged,
            // which writes the same value back and saves it.
            textDropDown.SelectedItem = sendKeys.Description();
            textDropDown.ItemsSource = new ArrayList() { clipboard.Description(), sendKeys.Description(), copyPasteAction.Description() };
            textDropDown.SelectionChanged += TextDropDownOnSelectedIndexChanged;

            urlDropDown.SelectedItem = defaultAction.Description();
            urlDropDown.ItemsSource = new ArrayList() { defaultAction.Description(), clipboard.Description(), sendKeys.Description() };
            urlDropDown.SelectionChanged += UrlDropDownOnSelectedIndexChanged;

            vcardDropDown.SelectedItem = defaultAction.Description();
            vcardDropDown.ItemsSource = new ArrayList() { defaultAction.Description(), sendKeys.Description() };
            vcardDropDown.SelectionChanged += VcardDropDownOnSelectedIndexChanged;

            emptyDropDown.SelectedItem = noAction.Description();
            emptyDropDown.ItemsSource = new ArrayList() { noAction.Description() };
            emptyDropDown.SelectionChanged += EmptyDropDownOnSelectedIndexChanged;

            if (Properties.Settings.Default.enterAfterWriting)
            {
                enterAfterwardsCheckbox.IsChecked = true;
            }

            if (Properties.Settings.Default.readUID)
            {
                readUidCheckbox.IsChecked = true;
            }


            if (Properties.Settings.Default.activeTextTagAction != null)
            {
                textDropDown.SelectedItem = Properties.Settings.Default.activeTextTagAction;
            }


            if (Properties.Settings.Default.activeVcardTagAction != null)
            {
                vcardDropDown.SelectedItem = Properties.Settings.Default.activeVcardTagAction;
            }

            if (Properties.Settings.Default.activeURLTagAction != null)
            {
                urlDropDown.SelectedItem = Properties.Settings.Default.activeURLTagAction;
            }
        }

        private void VcardDropDownOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // The selected item is the description string itself, so ToString gives exactly what
            // ExecuteTagAction compares against.
            Properties.Settings.Default.activeVcardTagAction = ((ComboBox)sender).SelectedItem.ToString();
            Properties.Settings.Default.Save();
        }

        private void UrlDropDownOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            Properties.Settings.Default.activeURLTagAction = ((ComboBox)sender).SelectedItem.ToString();
            Properties.Settings.Default.Save();
        }

        private void TextDropDownOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            Properties.Settings.Default.activeTextTagAction = ((ComboBox)sender).SelectedItem.ToString();
            Properties.Settings.Default.Save();
        }

        private void EmptyDropDownOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // Empty tags have no setting of their own: their one choice is the nothing action.
        }


        #region button

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void linkLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://product-website.example");
        }

        /// <summary>
        /// Reads the box's current state instead of assuming true, so the stored value is right
        /// whichever check event calls this handler.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            bool enterAfterWriting = enterAfterwardsCheckbox.IsChecked.Value;
            Properties.Settings.Default.enterAfterWriting = enterAfterWriting;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// readUID decides whether MonitorSingleton types a tag's UID through send-keys after its
        /// content, and for empty tags.
        /// </summary>
        private void UidCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            bool readUid = readUidCheckbox.IsChecked.Value;
            Properties.Settings.Default.readUID = readUid;
            Properties.Settings.Default.Save();
        }

        #endregion
    }
}
