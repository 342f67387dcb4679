/*
 * Lists the three localization identifiers the engine knows: ptBr, enUs and esEs.
 */
namespace Nucleus
{
    public enum LocalizationEnum
    {
        ptBr,
        enUs,
        esEs
    }
}
