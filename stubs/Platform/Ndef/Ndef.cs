// Stand-in for the NDEF library for proximity APIs (NdefLibrary.Ndef), which can't be had here: parses
// an NDEF message as the NFC Forum's NDEF format says (message begin and end, short and long records,
// the ID field, the type name format) and reads a URI record with the URI record type's identifier codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NdefLibrary.Ndef
{
    public class NdefMessage : List<NdefRecord>
    {
        public static NdefMessage FromByteArray(byte[] rawMessage)
        {
            var message = new NdefMessage();
            int at = 0;
            byte[] Take(long count)
            {
                if (count > rawMessage.Length - at) throw new ArgumentException("The NDEF message ends inside a record.");
                var part = rawMessage.Skip(at).Take((int)count).ToArray();
                at += (int)count;
                return part;
            }
            while (at < rawMessage.Length)
            {
                byte header = Take(1)[0];
                if (message.Count == 0 && (header & 0x80) == 0) throw new ArgumentException("The first record has no Message Begin flag.");
                if ((header & 0x20) != 0) throw new NotSupportedException("Chunked records are not read.");
                int typeLength = Take(1)[0];
                long payloadLength = (header & 0x10) != 0 ? Take(1)[0] : Take(4).Aggregate(0L, (length, b) => length << 8 | b);
                int idLength = (header & 0x08) != 0 ? Take(1)[0] : 0;
                message.Add(new NdefRecord
                {
                    TypeNameFormat = (NdefRecord.TypeNameFormatType)(header & 0x07),
                    Type = Take(typeLength),
                    Id = Take(idLength),
                    Payload = Take(payloadLength)
                });
                if ((header & 0x40) != 0) return message;
            }
            throw new ArgumentException("The NDEF message has no Message End flag.");
        }
    }

    public class NdefRecord
    {
        public enum TypeNameFormatType { Empty, NfcRtd, Mime, Uri, ExternalRtd, Unknown, Unchanged, Reserved }

        public NdefRecord() { }

        public NdefRecord(NdefRecord other)
        {
            TypeNameFormat = other.TypeNameFormat;
            Type = other.Type;
            Id = other.Id;
            Payload = other.Payload;
        }

        public TypeNameFormatType TypeNameFormat { get; set; }
        public byte[] Type { get; set; }
        public byte[] Id { get; set; }
        public byte[] Payload { get; set; }

        /// <summary>The record class that reads this record's type, or null for a type not read here.</summary>
        public Type CheckSpecializedType(bool checkForSubtypes)
        {
            if (TypeNameFormat == TypeNameFormatType.NfcRtd && Encoding.ASCII.GetString(Type) == "U")
                return typeof(NdefUriRecord);
            return null;
        }
    }

    public class NdefUriRecord : NdefRecord
    {
        // The URI identifier codes 0x00 to 0x23; later codes are reserved and add nothing.
        private static readonly string[] Prefixes =
        {
            "", "http://www.", "https://www.", "http://", "https://", "tel:", "mailto:", "ftp://anonymous:anonymous@",
            "ftp://ftp.", "ftps://", "sftp://", "smb://", "nfs://", "ftp://", "dav://", "news:", "telnet://", "imap:",
            "rtsp://", "urn:", "pop:", "sip:", "sips:", "tftp:", "btspp://", "btl2cap://", "btgoep://", "tcpobex://",
            "irdaobex://", "file://", "urn:epc:id:", "urn:epc:tag:", "urn:epc:pat:", "urn:epc:raw:", "urn:epc:", "urn:nfc:"
        };

        public NdefUriRecord(NdefRecord other) : base(other) { }

        public string Uri =>
            (Payload[0] < Prefixes.Length ? Prefixes[Payload[0]] : "") + Encoding.UTF8.GetString(Payload, 1, Payload.Length - 1);
    }
}
