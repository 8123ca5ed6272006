/*
 * Declares a one-method cloning contract that the clustering interface requires of its observation
 * type.
 */
namespace DateExtractor.Interfaces
{
    internal interface ICloneable
    {
        object Clone();
    }
}
