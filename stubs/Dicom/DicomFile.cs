// Stand-in for fo-dicom 4 (namespace Dicom): opens a DICOM Part 10 file through the shared reader in
// stubs/Part10 and gives its data set's text values and sequences.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DicomPart10;

namespace Dicom
{
    /// <summary>
    /// Only ReadAll is defined in this stub, unlike fo-dicom, which also has options such as
    /// ReadLargeOnDemand and SkipLargeTags.
    /// </summary>
    public enum FileReadOption
    {
        ReadAll
    }

    public class DicomFile
    {
        public DicomDataset Dataset { get; private set; }

        public static DicomFile Open(string fileName)
        {
            return Open(fileName, FileReadOption.ReadAll);
        }

        public static DicomFile Open(string fileName, FileReadOption readOption)
        {
            return Open(fileName, Part10File.Latin1, null, readOption);
        }

        // The whole file is read whatever the option; stop ends the data set before the first tag it accepts.
        public static DicomFile Open(string fileName, Encoding fallbackEncoding, Func<DicomTag, bool> stop, FileReadOption readOption)
        {
            Part10File file = Part10File.Read(fileName, stop == null ? (Func<uint, bool>)null : tag => stop(new DicomTag(tag)));
            return new DicomFile { Dataset = new DicomDataset(file.Dataset, fallbackEncoding) };
        }
    }

    public class DicomDataset
    {
        readonly DataSet set;
        readonly Encoding encoding;

        internal DicomDataset(DataSet set, Encoding encoding)
        {
            this.set = set;
            this.encoding = encoding;
        }

        public string GetString(DicomTag tag)
        {
            return this.Get(tag).GetText(this.encoding);
        }

        public IEnumerable<DicomDataset> GetSequence(DicomTag tag)
        {
            return this.Get(tag).Items.Select(item => new DicomDataset(item, this.encoding));
        }

        DataElement Get(DicomTag tag)
        {
            DataElement element = this.set.Get(tag.Value);
            if (element == null)
                throw new KeyNotFoundException("Tag " + tag.Value.ToString("X8") + " not found in the data set.");
            return element;
        }
    }

    public class DicomTag
    {
        public static readonly DicomTag ReferencedRTPlanSequence = new DicomTag(0x300C0002);
        public static readonly DicomTag ReferencedSOPInstanceUID = new DicomTag(0x00081155);

        internal readonly uint Value;

        internal DicomTag(uint value)
        {
            this.Value = value;
        }

        // "gggg,eeee", with or without parentheses
        public static DicomTag Parse(string s)
        {
            string[] parts = s.Trim('(', ')', ' ').Split(',');
            return new DicomTag(Convert.ToUInt32(parts[0].Trim(), 16) << 16 | Convert.ToUInt32(parts[1].Trim(), 16));
        }
    }
}
