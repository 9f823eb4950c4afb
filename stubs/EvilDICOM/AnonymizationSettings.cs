// Stand-in for EvilDICOM's AnonymizationSettings (EvilDICOM.Anonymization.Settings): what an
// anonymization is to change.
namespace EvilDICOM.Anonymization.Settings
{
    public class AnonymizationSettings
    {
        public bool DoRemovePrivateTags { get; set; }
        public bool DoAnonymizeUIDs { get; set; }
        public bool DoAnonymizeStudyIDs { get; set; }
        public bool DoAnonymizeNames { get; set; }
        public string LastName { get; set; }

        public static AnonymizationSettings Default
        {
            get
            {
                return new AnonymizationSettings
                {
                    DoRemovePrivateTags = true,
                    DoAnonymizeUIDs = true,
                    DoAnonymizeStudyIDs = true,
                    DoAnonymizeNames = true,
                    LastName = "Anonymous"
                };
            }
        }
    }
}
