// Stand-in for the reader maker's NFC SDK (PC/SC and uFR APIs): pcsc/<reader name>/ and ufr/<serial number>/
// under NFC_READERS_DIR are the readers; see FolderNfcApi.
using System.Collections.Generic;
using NdefLibrary.Ndef;
using NFC21_SDK_Common;
using NFC21_SDK_Common.Model;
using NFC21_SDK_Common.Types;
using NFC21_SDK_PCSC.Model;
using NFC21_SDK_UFR.Model;

namespace NFC21_SDK_PCSC.Model
{
    public class TagPcsc : Tag
    {
        /// <summary>The tag's NDEF message, null on an empty tag.</summary>
        public NdefMessage NdefMessage { get; set; }
    }
}

namespace NFC21_SDK_UFR.Model
{
    public class TagUfr : Tag
    {
        /// <summary>The tag's NDEF records, empty on an empty tag.</summary>
        public List<NdefRecord> NdefRecords { get; set; }
    }
}

namespace NFC21_SDK_PCSC
{
    public class NfcApiPcsc : FolderNfcApi
    {
        public NfcApiPcsc() : base("pcsc", ApiType.PCSC)
        {
        }

        /// <summary>A tag file always gives the UID and the NDEF message, which is what the config asks for.</summary>
        public NfcApiPcsc(ReaderConfig config) : this()
        {
        }

        protected override string ReaderName(string folderName)
        {
            return folderName;
        }

        protected override Tag ReadTag(string uid, byte[] ndef)
        {
            return new TagPcsc
            {
                UID = uid,
                Tag_Type = new TagType { ChipName = "PC/SC tag file" },
                NdefMessage = ndef.Length == 0 ? null : NdefMessage.FromByteArray(ndef)
            };
        }
    }
}

namespace NFC21_SDK_UFR
{
    public class NfcApiUfr : FolderNfcApi
    {
        public NfcApiUfr() : base("ufr", ApiType.UFR)
        {
        }

        public List<NfcDevice> GetAllReaders()
        {
            return GetReaders(false);
        }

        protected override string ReaderName(string folderName)
        {
            return "uFR " + folderName;
        }

        protected override Tag ReadTag(string uid, byte[] ndef)
        {
            return new TagUfr
            {
                UID = uid,
                Tag_Type = new TagType { ChipName = "uFR tag file" },
                NdefRecords = ndef.Length == 0 ? new List<NdefRecord>() : NdefMessage.FromByteArray(ndef)
            };
        }
    }
}
