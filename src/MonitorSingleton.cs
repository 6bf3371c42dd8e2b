/*
 * Watches PC/SC and uFR NFC readers through two SDK objects and turns each tag that is read into
 * actions chosen in the user's settings. The constructor wires both SDKs' read and remove events
 * to the handlers here. The StartMonitoring and StopMonitoring methods pick which devices to watch
 * by matching serial numbers against the shared AvailableReader lists, and they update those
 * lists' IsActive and IsChecked flags. On a read, the handler records the UID in tag-presence.txt
 * and in an environment variable. The Prepare methods then pull URL, text and vCard payloads from
 * the NDEF data and pass each one to ExecuteTagAction, while a tag removal resets both markers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using de.talnolio.reader.Actions;
using NdefLibrary.Ndef;
using NFC21_SDK_Common;
using NFC21_SDK_Common.Model;
using NFC21_SDK_Common.Types;
using NFC21_SDK_Common.Util;
using NFC21_SDK_PCSC;
using NFC21_SDK_PCSC.Model;
using NFC21_SDK_UFR;
using NFC21_SDK_UFR.Model;
using NLog;

namespace de.talnolio.reader
{
    class MonitorSingleton
    {
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only at process scope through the two-argument SetEnvironmentVariable, so it is seen
        /// by this process and by processes it starts afterwards: "true" after a read has been
        /// handled, "false" after a removal.
        /// </summary>
        private static readonly string EnvName = "NFC21_Reader_CARD_PRESENT";

        private readonly NfcApiPcsc sdkPcsc;
        private readonly NfcApiUfr sdkUfr;
        public static ApiType selectedApiType = ApiType.PCSC;


        /// <summary>
        /// Each action object is created once per monitor and reused for every tag;
        /// ExecuteTagAction picks one by comparing its Description() with the stored setting.
        /// </summary>
        private readonly IAction clipboardAction = new Action_Clipboard();
        private readonly IAction defaultAction = new Action_OpenWithDefault();
        private readonly IAction sendKeysAction = new Action_Sendkeys();
        private readonly IAction copyPasteAction = new Action_CopyPaste();
        private readonly IAction doNothingAction = new Action_Nothing();
        private readonly IAction triggerBrowserAction = new Action_TriggerBrowser();


        /// <summary>
        /// ReadUid plus NDEF read mode make PC/SC read events carry both the UID and the parsed
        /// NdefMessage that the read handler relies on. If any constructor call throws, the error
        /// is only logged and the SDK fields that were not yet assigned stay null; the Start
        /// methods then hit their catch blocks and return false.
        /// </summary>
        public MonitorSingleton()
        {
            ReaderConfig config = new ReaderConfig();
            config.ReadUid = true;
            config.ReadMode = ReadMode.NDEF;

            try
            {
                sdkPcsc = new NfcApiPcsc(config);

                sdkUfr = new NfcApiUfr();

                // Both SDKs share one removal handler, because a removal is handled the same way
                // whichever API reports it.
                sdkPcsc.OnTagRead += Sdk_OnTagSuccessfulReadEvent;
                sdkPcsc.OnTagRemoved += sdk_OnTagRemovedEvent;

                sdkUfr.OnTagRead += Sdk_OnTagSuccessfulReadEventUfr;
                sdkUfr.OnTagRemoved += sdk_OnTagRemovedEvent;
            }
            catch (Exception ex)
            {
                LOG.Error("Coud not init readers");
            }

        }

        /// <summary>
        /// Handles reads from the PC/SC SDK, so the cast to TagPcsc assumes the event came from
        /// sdkPcsc. The presence file is a relative path, so it lands in the current working
        /// directory, and CreateText truncates it, leaving only the latest UID. A failed write is
        /// logged and does not stop the actions. A tag with a null NdefMessage counts as empty: its
        /// UID is typed through send-keys only when readUID is on. The environment flag is set only
        /// after every action has run.
        /// </summary>
        private void Sdk_OnTagSuccessfulReadEvent(object sender, INfcApi.NfcApiEventArgs args)
        {
            LOG.Debug("Tag read. Type={0} UID={1}", args.Tag.Tag_Type.ChipName, args.Tag.UID);
            try
            {
                using (StreamWriter writer = File.CreateText("tag-presence.txt"))
                {
                    writer.WriteLine(args.Tag.UID);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Could not write tag presence file.");
            }

            if (((TagPcsc)args.Tag).NdefMessage != null)
            {
                PrepareTagPcsc((TagPcsc)args.Tag);
            }
            else
            {
                LOG.Info("Tag was empty.");
                ExecuteableTag tag = new ExecuteableTag();
                tag.data = args.Tag.UID;
                if (Properties.Settings.Default.readUID)
                {
                    sendKeysAction.Execute(tag);
                }
            }
            Environment.SetEnvironmentVariable(EnvName, "true");
        }

        /// <summary>
        /// Same flow as the PC/SC handler, except that emptiness here means a null record list or
        /// one with zero records, and the tag is cast to TagUfr.
        /// </summary>
        private void Sdk_OnTagSuccessfulReadEventUfr(object sender, INfcApi.NfcApiEventArgs args)
        {
            LOG.Debug("Tag read. Type={0} UID={1}", args.Tag.Tag_Type.ChipName, args.Tag.UID);
            try
            {
                using (StreamWriter writer = File.CreateText("tag-presence.txt"))
                {
                    writer.WriteLine(args.Tag.UID);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Could not write tag presence file.");
            }

            if (((TagUfr)args.Tag).NdefRecords != null && ((TagUfr)args.Tag).NdefRecords.Count > 0)
            {
                PrepareTagUfr((TagUfr)args.Tag);
            }
            else
            {
                LOG.Info("Tag was empty.");
                ExecuteableTag tag = new ExecuteableTag();
                tag.data = args.Tag.UID;
                if (Properties.Settings.Default.readUID)
                {
                    sendKeysAction.Execute(tag);
                }
            }
            Environment.SetEnvironmentVariable(EnvName, "true");
        }

        /// <summary>
        /// Writes "none" with Write rather than WriteLine, so unlike the UID lines the file has no
        /// trailing newline; readers of the file should compare trimmed text.
        /// </summary>
        private void sdk_OnTagRemovedEvent(object sender, INfcApi.NfcApiEventArgs args)
        {
            LOG.Debug("Tag removed");
            try
            {
                using (StreamWriter writer = File.CreateText("tag-presence.txt"))
                {
                    writer.Write("none");
                }
            }
            catch (Exception e)
            {
                LOG.Error("Could not write tag presence file.");
            }

            Environment.SetEnvironmentVariable(EnvName, "false");
        }

        /// <summary>
        /// The settings hold the Description() string of the chosen action, not an enum. When the
        /// stored string matches no action offered for the type, the fallback saves a default, runs
        /// it and only then persists the settings. Text falls back to send-keys; URL and vCard fall
        /// back to opening with the default handler. For example, a URL setting holding the
        /// copy-paste description matches none of the three URL branches and is rewritten to the
        /// default action. Mime types outside these three cases run nothing.
        /// </summary>
        private void ExecuteTagAction(ExecuteableTag tag)
        {
            LOG.Debug("Executing action for tag {0}", tag.mimeType);

            switch (tag.mimeType)
            {
                case MimeType.TEXT:
                    if (Properties.Settings.Default.activeTextTagAction.Equals(defaultAction.Description()))
                    {
                        defaultAction.Execute(tag);
                    }
                    else if (Properties.Settings.Default.activeTextTagAction.Equals(clipboardAction.Description()))
                    {
                        clipboardAction.Execute(tag);
                    }
                    else if (Properties.Settings.Default.activeTextTagAction.Equals(sendKeysAction.Description()))
                    {
                        sendKeysAction.Execute(tag);
                    }
                    else if (Properties.Settings.Default.activeTextTagAction.Equals(copyPasteAction.Description()))
                    {
                        copyPasteAction.Execute(tag);
                    }
                    else
                    {
                        Properties.Settings.Default.activeTextTagAction = sendKeysAction.Description();
                        sendKeysAction.Execute(tag);
                        Properties.Settings.Default.Save();
                    }
                    break;
                case MimeType.URL:
                    if (Properties.Settings.Default.activeURLTagAction.Equals(defaultAction.Description()))
                    {
                        defaultAction.Execute(tag);
                    }
                    else if (Properties.Settings.Default.activeURLTagAction.Equals(clipboardAction.Description()))
                    {
                        clipboardAction.Execute(tag);
                    }
                    else if (Properties.Settings.Default.activeURLTagAction.Equals(sendKeysAction.Description()))
                    {
                        sendKeysAction.Execute(tag);
                    }
                    else
                    {
                        Properties.Settings.Default.activeURLTagAction = defaultAction.Description();
                        defaultAction.Execute(tag);
                        Properties.Settings.Default.Save();
                    }
                    break;
                case MimeType.VCARD:
                    if (Properties.Settings.Default.activeVcardTagAction.Equals(defaultAction.Description()))
                    { defaultAction.Execute(tag);}
                    else if (Properties.Settings.Default.activeVcardTagAction.Equals(sendKeysAction.Description()))
                    {
                        sendKeysAction.Execute(tag);
                    }
                    else
                    {
                        Properties.Settings.Default.activeVcardTagAction = defaultAction.Description();
                        defaultAction.Execute(tag);
                        Properties.Settings.Default.Save();
                    }
                    break;
            }
        }

        /// <summary>
        /// With addressAll, the first maxReaders devices from the SDK are taken, and every listed
        /// reader is marked checked and active, even those past the cap. Without it, only checked
        /// readers are matched by serial; each adds at most one device, and no cap applies. The cap
        /// comes from Mode: PUBLIC with 3 devices takes devices 0 and 1, while INTERNAL leaves the
        /// cap at 0, so nothing is monitored. The result is true only when some device was chosen
        /// and the SDK's StartMonitoring returned true. Any exception is logged and turns into
        /// false.
        /// </summary>
        public bool StartMonitoringPcsc(bool addressAll = false)
        {
            LOG.Debug("Start Monitoring PC/SC Devices");

            bool success = false;

            try
            {
                List<AvailableReader.Reader> availableReaders = AvailableReader.availablePcscReader;
                if (availableReaders.Count > 0)
                {
                    var devices = sdkPcsc.GetReaders(false);
                    var relevantDevices = new List<NfcDevice>();

                    // Stays 0 for any mode other than BUSINESS or PUBLIC.
                    int maxReaders = 0;
                    if (Program.Mode == Program.AppMode.BUSINESS)
                    {
                        maxReaders = Program.PARALLEL_READERS_BUSINESS;
                    }
                    else if (Program.Mode == Program.AppMode.PUBLIC)
                    {
                        maxReaders = Program.PARALLEL_READERS_PUBLIC;
                    }


                    if (addressAll)
                    {
                        if (devices.Count > maxReaders)
                        {
                            for (int i = 0; i < maxReaders; i++)
                            {
                                relevantDevices.Add(devices[i]);
                            }
                        }
                        else
                        {
                            relevantDevices = devices;
                        }
                        foreach (var availableReader in availableReaders)
                        {
                            availableReader.IsActive = true;
                            availableReader.IsChecked = true;
                        }
                    }
                    else
                    {
                        foreach (var availableReader in availableReaders)
                        {
                            if (availableReader.IsChecked)
                            {
                                foreach (var nfcDevice in devices)
                                {
                                    if (availableReader.SerialNb == nfcDevice.SerialNb)
                                    {
                                        relevantDevices.Add(nfcDevice);
                                        availableReader.IsActive = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (availableReaders == null || availableReaders.Count == 0)
                    {
                        success = false;
                    }

                    if (relevantDevices.Count > 0)
                    {
                        success = sdkPcsc.StartMonitoring(relevantDevices);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error("No PCSC Reader found - cannot monitor.", ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Same selection rules as StartMonitoringPcsc, applied to the uFR reader list and to every
        /// device from GetAllReaders.
        /// </summary>
        public bool StartMonitoringUfr(bool addressAll = false)
        {
            LOG.Debug("Start Monitoring uFR Devices");

            bool success = false;

            try
            {
                List<AvailableReader.Reader> availableReaders = AvailableReader.availableUfrReader;
                if (availableReaders.Count > 0)
                {
                    var devices = sdkUfr.GetAllReaders();
                    var relevantDevices = new List<NfcDevice>();

                    int maxReaders = 0;
                    if (Program.Mode == Program.AppMode.BUSINESS)
                    {
                        maxReaders = Program.PARALLEL_READERS_BUSINESS;
                    }
                    else if (Program.Mode == Program.AppMode.PUBLIC)
                    {
                        maxReaders = Program.PARALLEL_READERS_PUBLIC;
                    }


                    if (addressAll)
                    {
                        if (devices.Count > maxReaders)
                        {
                            for (int i = 0; i < maxReaders; i++)
                            {
                                relevantDevices.Add(devices[i]);
                            }
                        }
                        else
                        {
                            relevantDevices = devices;
                        }
                        foreach (var availableReader in availableReaders)
                        {
                            availableReader.IsActive = true;
                            availableReader.IsChecked = true;
                        }
                    }
                    else
                    {
                        foreach (var availableReader in availableReaders)
                        {
                            if(availableReader.IsChecked)
                            {
                                foreach (var nfcDevice in devices)
                                {
                                    if (availableReader.SerialNb == nfcDevice.SerialNb)
                                    {
                                        relevantDevices.Add(nfcDevice);
                                        availableReader.IsActive = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (availableReaders == null || availableReaders.Count == 0)
                    {
                        success = false;
                    }

                    if (relevantDevices.Count > 0)
                    {
                        success = sdkUfr.StartMonitoring(relevantDevices);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error("No PCSC Reader found - cannot monitor.", ex);
                success = false;
            }

            return success;
        }


        /// <summary>
        /// Combines the result with |=, which, unlike ||, still runs StartMonitoringUfr after a
        /// PC/SC success and cannot reset that success to false. The overall result is true if
        /// either API started monitoring.
        /// </summary>
        public bool StartMonitoring(bool addressAll = false)
        {
            bool success = false;
            if (AvailableReader.availablePcscReader.Count > 0)
            {

                    success = StartMonitoringPcsc(addressAll);
            }
            if (AvailableReader.availableUfrReader.Count > 0)
            {

                    success |= StartMonitoringUfr(addressAll);
            }

            return success;
        }

        /// <summary>
        /// Clears IsActive on every active reader whose serial is currently attached, but leaves
        /// IsChecked alone, so the user's selection survives a restart. It then asks the SDK to
        /// stop every PC/SC device it reports, whether or not that device was selected. An
        /// exception from the SDK is only logged.
        /// </summary>
        public void StopMonitoringPcsc()
        {
            List<AvailableReader.Reader> availableReaders = AvailableReader.availablePcscReader;
            var devices = sdkPcsc.GetReaders(false);

            foreach (var availableReader in availableReaders)
            {
                if(availableReader.IsActive)
                {
                    foreach (var nfcDevice in devices)
                    {
                        if (availableReader.SerialNb == nfcDevice.SerialNb)
                        {
                            availableReader.IsActive = false;
                            break;
                        }
                    }
                }
            }

            LOG.Debug("Stop Monitoring Pcsc Devices");
            try
            {
                sdkPcsc.StopMonitoring(devices);
            }
            catch (Exception ex)
            {
                LOG.Error("Cannot stop monitoring twice", ex);
            }
        }

        /// <summary>
        /// With addressAll, every uFR device is stopped and every listed reader is unchecked and
        /// deactivated. Otherwise, only readers that are still active but no longer checked are
        /// stopped and deactivated, so readers that stay checked keep running.
        /// </summary>
        public void StopMonitoringUfr(bool addressAll)
        {
            List<AvailableReader.Reader> availableReaders = AvailableReader.availableUfrReader;
            var devices = sdkUfr.GetAllReaders();
            List<NfcDevice> relevantDevices = new List<NfcDevice>();

            if (addressAll)
            {
                relevantDevices = devices;
                foreach (var availableReader in availableReaders)
                {
                    availableReader.IsActive = false;
                    availableReader.IsChecked = false;
                }
            }
            else
            {
                foreach (var availableReader in availableReaders)
                {
                    if (!availableReader.IsChecked && availableReader.IsActive)
                    {
                        foreach (var nfcDevice in devices)
                        {
                            if (availableReader.SerialNb == nfcDevice.SerialNb)
                            {
                                relevantDevices.Add(nfcDevice);
                                availableReader.IsActive = false;
                                break;
                            }
                        }
                    }
                }
            }
            LOG.Debug("Stop Monitoring uFr Devices");
            try
            {
                sdkUfr.StopMonitoring(relevantDevices);
            }
            catch (Exception ex)
            {
                LOG.Error("Cannot stop monitoring twice", ex);
            }
        }

        /// <summary>
        /// addressAll reaches only the uFR path, because the PC/SC stop always covers every device.
        /// </summary>
        public void StopMonitoring(bool addressAll = false)
        {
            if (AvailableReader.availablePcscReader.Count > 0)
            {
                StopMonitoringPcsc();
            }
            if (AvailableReader.availableUfrReader.Count > 0)
            {
                StopMonitoringUfr(addressAll);
            }
        }

        /// <summary>
        /// Tests the whole message for a URL, then plain text, then a vCard, and runs one action
        /// for each kind found, so a tag holding both a URL and text triggers two actions. An
        /// invalid URL shows a message box and returns at once, which also skips the text, the
        /// vCard and the UID step. When readUID is on, the UID is typed last, after all the content
        /// actions.
        /// </summary>
        private void PrepareTagPcsc(TagPcsc tag)
        {
            String destUrl = NdefUtil.GetUrlAsString(tag.NdefMessage);
            if (destUrl != null)
            {
                if (!CheckIfUrlValid(destUrl))
                {
                    System.Windows.MessageBox.Show("URL-Tag is not valid");
                    return;
                }

                ExecuteableTag t = new ExecuteableTag();
                t.mimeType = MimeType.URL;
                t.data = destUrl;
                ExecuteTagAction(t);
            }

            String plainText = NdefUtil.GetPlainTextAsString(tag.NdefMessage);
            if (plainText != null)
            {
                ExecuteableTag t = new ExecuteableTag();
                t.mimeType = MimeType.TEXT;
                t.data = plainText;
                ExecuteTagAction(t);
            }

            String vcard = NdefUtil.GetVCardAsString(tag.NdefMessage);
            if (vcard != null)
            {
                ExecuteableTag t = new ExecuteableTag();
                t.mimeType = MimeType.VCARD;
                t.data = vcard;
                ExecuteTagAction(t);
            }

            if (Properties.Settings.Default.readUID)
            {
                ExecuteableTag tag2 = new ExecuteableTag();
                tag2.data = tag.UID;
                sendKeysAction.Execute(tag2);
            }
        }

        /// <summary>
        /// Tests each record separately for URL, text and vCard, using GetTextAsString rather than
        /// the plain-text helper used for PC/SC. An invalid URL skips only the rest of that record,
        /// so later records are still handled and the UID is still typed.
        /// </summary>
        private void PrepareTagUfr(TagUfr tag)
        {
            foreach (var record in tag.NdefRecords)
            {
                String destUrl = NdefUtil.GetUrlAsString(record);
                if (destUrl != null)
                {
                    if (!CheckIfUrlValid(destUrl))
                    {
                        System.Windows.MessageBox.Show("URL-Tag is not valid");
                        continue;
                    }

                    ExecuteableTag t = new ExecuteableTag();
                    t.mimeType = MimeType.URL;
                    t.data = destUrl;
                    ExecuteTagAction(t);
                }

                String plainText = NdefUtil.GetTextAsString(record);
                if (plainText != null)
                {
                    ExecuteableTag t = new ExecuteableTag();
                    t.mimeType = MimeType.TEXT;
                    t.data = plainText;
                    ExecuteTagAction(t);
                }

                String vcard = NdefUtil.GetVCardAsString(record);
                if (vcard != null)
                {
                    ExecuteableTag t = new ExecuteableTag();
                    t.mimeType = MimeType.VCARD;
                    t.data = vcard;
                    ExecuteTagAction(t);
                }
            }

            if (Properties.Settings.Default.readUID)
            {
                ExecuteableTag tag2 = new ExecuteableTag();
                tag2.data = tag.UID;
                sendKeysAction.Execute(tag2);
            }
        }

        /// <summary>
        /// Accepts the string as soon as it starts with any prefix in NdefUtil.URIIDENTIFIERCODES;
        /// otherwise it falls back to the pattern below.
        /// </summary>
        internal bool CheckIfUrlValid(String url)
        {
            foreach (string urlBegin in NdefUtil.URIIDENTIFIERCODES)
            {
                if (url.StartsWith(urlBegin))
                {
                    return true;
                }
            }

            // The pattern is not anchored, so a match anywhere is enough: one or more letters or
            // digits, one or more colons, then at least one character of any kind. "mailto:x"
            // passes, "note: a" also passes because a space satisfies the last group, and
            // "example.com" fails for lack of a colon.
            string regexForURL = "[a-zA-Z0-9]+[\\:]+([a-zA-Z0-9]|[^a-zA-Z0-9])+";

            Regex reg = new Regex(regexForURL);
            MatchCollection matches = reg.Matches(url);

            if (matches.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
