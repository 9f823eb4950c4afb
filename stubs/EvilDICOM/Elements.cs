// Stand-ins for EvilDICOM's elements (EvilDICOM.Core.Element): each wraps an element of the shared
// reader and writer in stubs/Part10, so that setting DData changes what Write stores.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DicomPart10;
using EvilDICOM.Core.Interfaces;

namespace EvilDICOM.Core.Element
{
    /// <summary>
    /// This stub's Tag holds only the numeric value, while EvilDICOM's Tag also offers Group,
    /// Element and CompleteID.
    /// </summary>
    public class Tag
    {
        internal readonly uint Id;

        public Tag(string completeId)
        {
            this.Id = Convert.ToUInt32(completeId, 16);
        }

        internal Tag(uint id)
        {
            this.Id = id;
        }
    }

    internal interface IWrapsData
    {
        DataElement Data { get; }
    }

    public abstract class AbstractElement<T> : IDICOMElement, IWrapsData
    {
        internal readonly DataElement Data;

        internal AbstractElement(DataElement data)
        {
            this.Data = data;
        }

        DataElement IWrapsData.Data
        {
            get { return this.Data; }
        }

        public Tag Tag
        {
            get { return new Tag(this.Data.Tag); }
            set { this.Data.Tag = value.Id; }
        }

        public abstract T DData { get; set; }

        object IDICOMElement.DData
        {
            get { return this.DData; }
            set { this.DData = (T)value; }
        }
    }

    public class StringElement : AbstractElement<string>
    {
        internal StringElement(DataElement data)
            : base(data)
        {
        }

        public override string DData
        {
            get { return this.Data.GetText(Part10File.Latin1); }
            set { this.Data.SetText(value, Part10File.Latin1); }
        }
    }

    public class ShortText : StringElement
    {
        public ShortText()
            : base(new DataElement { VR = "ST", Value = new byte[0] })
        {
        }
    }

    public class UniqueIdentifier : StringElement
    {
        public UniqueIdentifier(Tag tag, string data)
            : base(new DataElement { Tag = tag.Id, VR = "UI" })
        {
            this.DData = data;
        }
    }

    public class Date : AbstractElement<DateTime?>
    {
        internal Date(DataElement data)
            : base(data)
        {
        }

        public override DateTime? DData
        {
            get
            {
                string text = this.Data.GetText(Part10File.Latin1);
                return text == "" ? (DateTime?)null : DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
            }
            set { this.Data.SetText(value?.ToString("yyyyMMdd", CultureInfo.InvariantCulture), Part10File.Latin1); }
        }
    }

    public class BinaryElement : AbstractElement<byte[]>
    {
        internal BinaryElement(DataElement data)
            : base(data)
        {
        }

        public override byte[] DData
        {
            get { return this.Data.Value; }
            set { this.Data.Value = value; }
        }
    }

    public class Sequence : AbstractElement<DICOMObject>
    {
        public Sequence()
            : base(new DataElement { VR = "SQ", Items = new List<DataSet>() })
        {
        }

        internal Sequence(DataElement data)
            : base(data)
        {
        }

        // the first item
        public override DICOMObject DData
        {
            get { return this.Data.Items.Select(item => new DICOMObject(item, null)).FirstOrDefault(); }
            set { this.SetData(value); }
        }

        public void SetData(params DICOMObject[] items)
        {
            this.Data.Items = items.Select(item => item.Set).ToList();
        }
    }
}
