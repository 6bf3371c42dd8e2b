/*
 * Holds process-wide static lists of readers, one per SDK, filled when the tray menu is built.
 * Each entry records a reader's name, serial number and two flags.
 */
using System.Collections.Generic;

namespace de.talnolio.reader {
    class AvailableReader {
        public static List<Reader> availableUfrReader = new List<Reader> ();
        public static List<Reader> availablePcscReader = new List<Reader> ();
        public class Reader {
            public string ReaderName { get; set; }
            public string SerialNb { get; set; }
            public bool IsActive { get; set; }
            public bool IsChecked { get; set; }
        }
    }
}
