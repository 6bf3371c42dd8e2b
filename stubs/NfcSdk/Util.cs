// Stand-in for the reader maker's NFC SDK (NDEF helpers): decodes the NFC Forum URI, Text and vCard records.
using System;
using System.Linq;
using System.Text;
using NdefLibrary.Ndef;

namespace NFC21_SDK_Common.Util
{
    public static class NdefUtil
    {
        /// <summary>The prefixes of the NFC Forum URI identifier codes 0x01 to 0x23; code 0 adds none.</summary>
        public static readonly string[] URIIDENTIFIERCODES =
        {
            "http://www.", "https://www.", "http://", "https://", "tel:", "mailto:", "ftp://anonymous:anonymous@",
            "ftp://ftp.", "ftps://", "sftp://", "smb://", "nfs://", "ftp://", "dav://", "news:", "telnet://", "imap:",
            "rtsp://", "urn:", "pop:", "sip:", "sips:", "tftp:", "btspp://", "btl2cap://", "btgoep://", "tcpobex://",
            "irdaobex://", "file://", "urn:epc:id:", "urn:epc:tag:", "urn:epc:pat:", "urn:epc:raw:", "urn:epc:", "urn:nfc:"
        };

        public static string GetUrlAsString(NdefMessage message)
        {
            return message.Select(GetUrlAsString).FirstOrDefault(s => s != null);
        }

        public static string GetPlainTextAsString(NdefMessage message)
        {
            return message.Select(GetTextAsString).FirstOrDefault(s => s != null);
        }

        public static string GetVCardAsString(NdefMessage message)
        {
            return message.Select(GetVCardAsString).FirstOrDefault(s => s != null);
        }

        /// <summary>A well-known "U" record: the identifier code's prefix, then the rest as UTF-8.</summary>
        public static string GetUrlAsString(NdefRecord record)
        {
            if (!IsWellKnown(record, "U") || record.Payload.Length == 0)
            {
                return null;
            }
            int code = record.Payload[0];
            string prefix = code >= 1 && code <= URIIDENTIFIERCODES.Length ? URIIDENTIFIERCODES[code - 1] : "";
            return prefix + Encoding.UTF8.GetString(record.Payload, 1, record.Payload.Length - 1);
        }

        /// <summary>
        /// A well-known "T" record: a status byte (bit 7 set for UTF-16, bits 0-5 the length of the
        /// language code), the language code, then the text.
        /// </summary>
        public static string GetTextAsString(NdefRecord record)
        {
            if (!IsWellKnown(record, "T") || record.Payload.Length == 0)
            {
                return null;
            }
            byte status = record.Payload[0];
            int start = 1 + (status & 0x3F);
            Encoding encoding = (status & 0x80) != 0 ? Encoding.BigEndianUnicode : Encoding.UTF8;
            return encoding.GetString(record.Payload, start, record.Payload.Length - start);
        }

        /// <summary>A MIME record of type text/vcard or text/x-vcard, as UTF-8 text.</summary>
        public static string GetVCardAsString(NdefRecord record)
        {
            if (record.TypeNameFormat != TypeNameFormatType.Mime)
            {
                return null;
            }
            string type = Encoding.ASCII.GetString(record.Type);
            if (!type.Equals("text/vcard", StringComparison.OrdinalIgnoreCase) && !type.Equals("text/x-vcard", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return Encoding.UTF8.GetString(record.Payload);
        }

        private static bool IsWellKnown(NdefRecord record, string type)
        {
            return record.TypeNameFormat == TypeNameFormatType.NfcRtd && Encoding.ASCII.GetString(record.Type) == type;
        }
    }
}
