/*
 * Partners the generated settings class with a public constructor and two empty handlers for
 * setting changes and saves.
 */
namespace de.talnolio.reader.Properties {
    public sealed partial class Settings {
        
        public Settings() {
        }
        
        /// <summary>
        /// Runs before a value is stored; setting e.Cancel to true would keep the old value.
        /// </summary>
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
