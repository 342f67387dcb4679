/*
 * Marks a type that carries LocalizedProperties, which can be read and replaced.
 */
namespace Nucleus
{
    public interface ILocalized
    {
        LocalizedProperties LocalizedProperties
        {
            get;
            set;
        }
    }
}
