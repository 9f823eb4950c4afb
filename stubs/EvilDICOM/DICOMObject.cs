// Stand-in for EvilDICOM's DICOMObject (EvilDICOM.Core): a data set read from and written to a
// DICOM Part 10 file through the shared reader and writer in stubs/Part10.
using System;
using System.Linq;
using DicomPart10;
using EvilDICOM.Core.Element;
using EvilDICOM.Core.Enums;
using EvilDICOM.Core.Interfaces;

namespace EvilDICOM.Core
{
    public class DICOMObject
    {
        internal readonly DataSet Set;
        readonly Part10File file;

        public DICOMObject()
            : this(new DataSet(), null)
        {
        }

        internal DICOMObject(DataSet set, Part10File file)
        {
            this.Set = set;
            this.file = file;
        }

        public static DICOMObject Read(string path)
        {
            Part10File file = Part10File.Read(path, null);
            return new DICOMObject(file.Dataset, file);
        }

        /// <summary>
        /// An object made with the parameterless constructor has no file to write through here,
        /// unlike EvilDICOM, which can write any object.
        /// </summary>
        public void Write(string path)
        {
            this.file.Write(path);
        }

        public void Add(IDICOMElement element)
        {
            this.Set.Insert(((IWrapsData)element).Data, false);
        }

        public void ReplaceOrAdd(IDICOMElement element)
        {
            this.Set.Insert(((IWrapsData)element).Data, true);
        }

        public void Remove(string tag)
        {
            uint id = new Tag(tag).Id;
            this.Set.Elements.RemoveAll(e => e.Tag == id);
        }

        public IDICOMElement FindFirst(string tag)
        {
            return FindFirst(new Tag(tag));
        }

        public IDICOMElement FindFirst(Tag tag)
        {
            DataElement found = Find(this.Set, tag.Id);
            return found == null ? null : Wrap(found);
        }

        static DataElement Find(DataSet set, uint id)
        {
            foreach (DataElement element in set.Elements)
            {
                if (element.Tag == id)
                    return element;
                foreach (DataSet item in element.Items ?? Enumerable.Empty<DataSet>())
                {
                    DataElement found = Find(item, id);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        static IDICOMElement Wrap(DataElement data)
        {
            VR vr;
            Enum.TryParse(data.VR, out vr);
            // Every string VR maps to one StringElement and every other non-sequence, non-date VR
            // to BinaryElement, unlike EvilDICOM, which gives a typed class per VR.
            switch (vr)
            {
                case VR.SQ:
                    return new Sequence(data);
                case VR.DA:
                    return new Date(data);
                case VR.AE: case VR.AS: case VR.CS: case VR.DS: case VR.DT: case VR.IS: case VR.LO: case VR.LT:
                case VR.PN: case VR.SH: case VR.ST: case VR.TM: case VR.UC: case VR.UI: case VR.UR: case VR.UT:
                    return new StringElement(data);
                default:
                    return new BinaryElement(data);
            }
        }
    }
}
