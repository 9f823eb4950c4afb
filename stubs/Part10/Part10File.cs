// Stand-in shared by the fo-dicom and EvilDICOM stand-ins: reads and writes DICOM Part 10 files.
// A file is a 128-byte preamble, "DICM", the file meta group (0002,xxxx) in explicit VR little endian
// and a data set in implicit or explicit VR little endian. Each element keeps the bytes it was read
// with, so what nobody changes is written back as it was.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DicomPart10
{
    internal class DataElement
    {
        public uint Tag;
        public string VR;
        public byte[] Value;
        public List<DataSet> Items;
        public bool UndefinedLength;

        public string GetText(Encoding encoding)
        {
            return encoding.GetString(Value).TrimEnd(' ', '\0');
        }

        public void SetText(string text, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(text ?? "");
            if (bytes.Length % 2 == 1)
            {
                Array.Resize(ref bytes, bytes.Length + 1);
                bytes[bytes.Length - 1] = (byte)(VR == "UI" ? '\0' : ' ');
            }
            Value = bytes;
        }
    }

    internal class DataSet
    {
        public List<DataElement> Elements = new List<DataElement>();
        public bool UndefinedLength;

        public DataElement Get(uint tag)
        {
            return Elements.FirstOrDefault(e => e.Tag == tag);
        }

        public void Insert(DataElement element, bool replace)
        {
            int index = Elements.FindIndex(e => e.Tag >= element.Tag);
            if (index < 0)
                Elements.Add(element);
            else if (replace && Elements[index].Tag == element.Tag)
                Elements[index] = element;
            else
                Elements.Insert(index, element);
        }
    }

    internal class Part10File
    {
        /// <summary>
        /// All text is decoded and encoded as Latin-1, whatever Specific Character Set (0008,0005)
        /// says, while fo-dicom picks the encoding from that element.
        /// </summary>
        public static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        const uint Undefined = 0xFFFFFFFF;
        const uint Item = 0xFFFEE000;
        const uint ItemDelimitation = 0xFFFEE00D;
        const uint SequenceDelimitation = 0xFFFEE0DD;
        const string ImplicitLittleEndian = "1.2.840.10008.1.2";
        static readonly string[] LongVRs = { "OB", "OD", "OF", "OL", "OV", "OW", "SQ", "UC", "UN", "UR", "UT", "SV", "UV" };
        static readonly string[] OtherByteOrders = { "1.2.840.10008.1.2.2", "1.2.840.10008.1.2.1.99" };

        // In implicit VR the file does not say the VR: these are the elements that the program reads.
        static readonly Dictionary<uint, string> ImplicitVRs = new Dictionary<uint, string>
        {
            { 0x00080018, "UI" }, { 0x00080020, "DA" }, { 0x00080021, "DA" }, { 0x00080060, "CS" },
            { 0x0008103E, "LO" }, { 0x00081090, "LO" }, { 0x00081155, "UI" }, { 0x00100010, "PN" },
            { 0x00100020, "LO" }, { 0x0020000D, "UI" }, { 0x00200010, "SH" }, { 0x00200011, "IS" },
            { 0x00200052, "UI" }, { 0x3004000A, "CS" }, { 0x30080250, "DA" }, { 0x300A0002, "SH" },
            { 0x300A0013, "UI" }, { 0x300A0016, "LO" }, { 0x300A00B2, "SH" }, { 0x300C0002, "SQ" }
        };

        public byte[] Preamble;
        public DataSet Meta;
        public DataSet Dataset;
        public bool ExplicitVR;

        public static Part10File Read(string path, Func<uint, bool> stop)
        {
            byte[] bytes = File.ReadAllBytes(path);
            if (bytes.Length < 132 || Encoding.ASCII.GetString(bytes, 128, 4) != "DICM")
                throw new InvalidDataException(path + " is not a DICOM file.");
            Part10File file = new Part10File();
            file.Preamble = bytes.Take(128).ToArray();
            Reader reader = new Reader(bytes, 132);
            file.Meta = reader.ReadDataSet(true, bytes.Length, tag => tag >> 16 != 0x0002);
            DataElement syntax = file.Meta.Get(0x00020010);
            if (syntax == null)
                throw new InvalidDataException(path + " names no transfer syntax.");
            string syntaxUid = syntax.GetText(Encoding.ASCII);
            // Explicit VR big endian and deflated explicit VR little endian are refused here,
            // while fo-dicom reads both.
            if (OtherByteOrders.Contains(syntaxUid))
                throw new NotSupportedException("Transfer syntax " + syntaxUid + " is not read.");
            file.ExplicitVR = syntaxUid != ImplicitLittleEndian;
            file.Dataset = reader.ReadDataSet(file.ExplicitVR, bytes.Length, stop);
            return file;
        }

        public void Write(string path)
        {
            byte[] meta = Encode(Meta.Elements.Where(e => e.Tag != 0x00020000), true);
            DataElement groupLength = new DataElement { Tag = 0x00020000, VR = "UL", Value = BitConverter.GetBytes((uint)meta.Length) };
            using (FileStream stream = File.Create(path))
            {
                stream.Write(Preamble, 0, Preamble.Length);
                foreach (byte[] part in new[] { Encoding.ASCII.GetBytes("DICM"), Encode(new[] { groupLength }, true), meta, Encode(Dataset.Elements, ExplicitVR) })
                {
                    stream.Write(part, 0, part.Length);
                }
            }
        }

        static byte[] Encode(IEnumerable<DataElement> elements, bool explicitVR)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (DataElement element in elements)
            {
                byte[] value = element.Items == null ? element.Value : EncodeItems(element, explicitVR);
                uint length = element.UndefinedLength ? Undefined : (uint)value.Length;
                WriteTag(writer, element.Tag);
                if (!explicitVR)
                    writer.Write(length);
                else
                {
                    writer.Write(Encoding.ASCII.GetBytes(element.VR));
                    if (LongVRs.Contains(element.VR))
                    {
                        writer.Write((ushort)0);
                        writer.Write(length);
                    }
                    else
                        writer.Write((ushort)length);
                }
                writer.Write(value);
            }
            return stream.ToArray();
        }

        static byte[] EncodeItems(DataElement sequence, bool explicitVR)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (DataSet item in sequence.Items)
            {
                byte[] content = Encode(item.Elements, explicitVR);
                WriteTag(writer, Item);
                writer.Write(item.UndefinedLength ? Undefined : (uint)content.Length);
                writer.Write(content);
                if (item.UndefinedLength)
                {
                    WriteTag(writer, ItemDelimitation);
                    writer.Write(0u);
                }
            }
            if (sequence.UndefinedLength)
            {
                WriteTag(writer, SequenceDelimitation);
                writer.Write(0u);
            }
            return stream.ToArray();
        }

        static void WriteTag(BinaryWriter writer, uint tag)
        {
            writer.Write((ushort)(tag >> 16));
            writer.Write((ushort)tag);
        }

        class Reader
        {
            readonly byte[] bytes;
            int position;

            public Reader(byte[] bytes, int position)
            {
                this.bytes = bytes;
                this.position = position;
            }

            public DataSet ReadDataSet(bool explicitVR, long end, Func<uint, bool> stop)
            {
                DataSet set = new DataSet();
                while (position < end && PeekTag() != ItemDelimitation && (stop == null || !stop(PeekTag())))
                {
                    set.Elements.Add(ReadElement(explicitVR));
                }
                return set;
            }

            DataElement ReadElement(bool explicitVR)
            {
                DataElement element = new DataElement { Tag = ReadTag() };
                uint length;
                if (explicitVR)
                {
                    element.VR = Encoding.ASCII.GetString(bytes, position, 2);
                    position += 2;
                    if (LongVRs.Contains(element.VR))
                    {
                        position += 2;
                        length = ReadUInt32();
                    }
                    else
                    {
                        length = BitConverter.ToUInt16(bytes, position);
                        position += 2;
                    }
                }
                else
                {
                    length = ReadUInt32();
                    string vr;
                    // A tag missing from the short implicit VR table is guessed as SQ if its
                    // length is undefined or its value starts with an item tag, and as UN
                    // otherwise, while fo-dicom and EvilDICOM look the VR up in a full data
                    // dictionary.
                    if (!ImplicitVRs.TryGetValue(element.Tag, out vr))
                        vr = length == Undefined || (length >= 8 && PeekTag() == Item) ? "SQ" : "UN";
                    element.VR = vr;
                }
                element.UndefinedLength = length == Undefined;
                long end = element.UndefinedLength ? bytes.Length : position + length;
                if (element.VR == "SQ")
                {
                    element.Items = new List<DataSet>();
                    while (position < end && PeekTag() == Item)
                    {
                        element.Items.Add(ReadItem(explicitVR));
                    }
                    if (element.UndefinedLength)
                        position += 8;
                }
                else if (element.UndefinedLength)
                {
                    // encapsulated pixel data: its fragments are kept as they are, with the sequence delimiter
                    int start = position;
                    while (ReadTag() != SequenceDelimitation)
                    {
                        int fragmentLength = (int)ReadUInt32();
                        position += fragmentLength;
                    }
                    position += 4;
                    // This block can only be rewritten whole, while fo-dicom splits encapsulated
                    // pixel data into an offset table and separate fragments.
                    element.Value = Slice(start, position - start);
                }
                else
                {
                    element.Value = Slice(position, (int)length);
                    position += (int)length;
                }
                return element;
            }

            DataSet ReadItem(bool explicitVR)
            {
                position += 4;
                uint length = ReadUInt32();
                DataSet item = ReadDataSet(explicitVR, length == Undefined ? bytes.Length : position + length, null);
                item.UndefinedLength = length == Undefined;
                if (item.UndefinedLength)
                    position += 8;
                return item;
            }

            byte[] Slice(int start, int count)
            {
                byte[] slice = new byte[count];
                Array.Copy(bytes, start, slice, 0, count);
                return slice;
            }

            uint PeekTag()
            {
                return (uint)BitConverter.ToUInt16(bytes, position) << 16 | BitConverter.ToUInt16(bytes, position + 2);
            }

            uint ReadTag()
            {
                uint tag = PeekTag();
                position += 4;
                return tag;
            }

            uint ReadUInt32()
            {
                uint value = BitConverter.ToUInt32(bytes, position);
                position += 4;
                return value;
            }
        }
    }
}
