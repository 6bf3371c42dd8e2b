// Stand-in for the NDEF Library for Proximity APIs (NdefLibrary.Ndef), which no registry here serves:
// only the message and record parsing that the SDK stand-in uses.
using System;
using System.Collections.Generic;

namespace NdefLibrary.Ndef
{
    /// <summary>Type Name Format of an NDEF record (NFC Forum NDEF, 3 bits of the header); the
    /// two that the SDK stand-in reads.</summary>
    public enum TypeNameFormatType : byte
    {
        NfcRtd = 0x01,
        Mime = 0x02
    }

    public class NdefRecord
    {
        public TypeNameFormatType TypeNameFormat { get; set; }
        public byte[] Type { get; set; }
        public byte[] Payload { get; set; }
    }

    /// <summary>An NDEF message: its records in the order they stand.</summary>
    public class NdefMessage : List<NdefRecord>
    {
        private const byte FlagMessageEnd = 0x40;
        private const byte FlagShortRecord = 0x10;
        private const byte FlagIdLength = 0x08;
        private const byte TnfMask = 0x07;

        /// <summary>
        /// Parses the records one after another: header (MB, ME, CF, SR, IL, TNF), type length,
        /// payload length (one byte for a short record, else four, big endian), the id length where
        /// IL is set, then type, id and payload. The record with ME ends the message.
        /// </summary>
        public static NdefMessage FromByteArray(byte[] data)
        {
            var message = new NdefMessage();
            int pos = 0;
            while (pos < data.Length)
            {
                byte header = data[pos++];
                int typeLength = data[pos++];
                int payloadLength;
                if ((header & FlagShortRecord) != 0)
                {
                    payloadLength = data[pos++];
                }
                else
                {
                    payloadLength = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                    pos += 4;
                }
                int idLength = (header & FlagIdLength) != 0 ? data[pos++] : 0;

                var record = new NdefRecord { TypeNameFormat = (TypeNameFormatType)(header & TnfMask) };
                record.Type = Slice(data, ref pos, typeLength);
                Slice(data, ref pos, idLength); // the id, which nothing reads
                record.Payload = Slice(data, ref pos, payloadLength);
                message.Add(record);

                if ((header & FlagMessageEnd) != 0)
                {
                    break;
                }
            }
            return message;
        }

        private static byte[] Slice(byte[] data, ref int pos, int length)
        {
            if (length < 0 || pos + length > data.Length)
            {
                throw new ArgumentException("NDEF record is longer than the message");
            }
            var part = new byte[length];
            Array.Copy(data, pos, part, 0, length);
            pos += length;
            return part;
        }
    }
}
