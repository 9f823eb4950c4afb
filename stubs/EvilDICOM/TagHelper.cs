// Stand-in for EvilDICOM's TagHelper (EvilDICOM.Core.Helpers): the tags that the program names.
using EvilDICOM.Core.Element;

namespace EvilDICOM.Core.Helpers
{
    /// <summary>
    /// Only the tags listed here exist in this stub, while EvilDICOM's TagHelper has a field for
    /// each tag of the DICOM data dictionary.
    /// </summary>
    public static class TagHelper
    {
        public static readonly Tag PatientName = new Tag("00100010");
        public static readonly Tag PatientID = new Tag("00100020");
        public static readonly Tag StudyID = new Tag("00200010");
        public static readonly Tag StudyInstanceUID = new Tag("0020000D");
        public static readonly Tag SOPInstanceUID = new Tag("00080018");
        public static readonly Tag SeriesDescription = new Tag("0008103E");
        public static readonly Tag SeriesNumber = new Tag("00200011");
        public static readonly Tag StudyDate = new Tag("00080020");
        public static readonly Tag SeriesDate = new Tag("00080021");
        public static readonly Tag TreatmentDate = new Tag("30080250");
        public static readonly Tag Modality = new Tag("00080060");
        public static readonly Tag TreatmentMachineName = new Tag("300A00B2");
        public static readonly Tag DoseSummationType = new Tag("3004000A");
        public static readonly Tag ReferencedRTPlanSequence = new Tag("300C0002");
        public static readonly Tag ReferencedStructureSetSequence = new Tag("300C0060");
        public static readonly Tag ReferencedSOPClassUID = new Tag("00081150");
        public static readonly Tag ReferencedSOPInstanceUID = new Tag("00081155");
        public static readonly Tag RTPlanLabel = new Tag("300A0002");
        public static readonly Tag RTPlanDescription = new Tag("300A0004");
    }
}
