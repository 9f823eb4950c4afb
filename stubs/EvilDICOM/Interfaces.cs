// Stand-ins for EvilDICOM's element interface (EvilDICOM.Core.Interfaces) and value representations
// (EvilDICOM.Core.Enums).
namespace EvilDICOM.Core.Interfaces
{
    public interface IDICOMElement
    {
        object DData { get; set; }
    }
}

namespace EvilDICOM.Core.Enums
{
    public enum VR
    {
        UN, AE, AS, AT, CS, DA, DS, DT, FD, FL, IS, LO, LT, OB, OD, OF, OL, OV, OW,
        PN, SH, SL, SQ, SS, ST, SV, TM, UC, UI, UL, UR, US, UT, UV
    }
}
