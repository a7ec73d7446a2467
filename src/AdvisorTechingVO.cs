/*
 * Settable property bag for an advisor teaching entry, holding picture name, texts, character name
 * and a change callback.
 */
namespace PELSALIA.AoK
{
    public class AdvisorTechingVO : IAdvisorTeachingVO
    {
        public string AdvisorPicName { get; set; }

        public string ContentText { get; set; }

        public string CharacterName { get; set; }

        public System.Action AdvisorChanged { get; set; }

        public string HeaderText { get; set; }
    }
}
