/*
 * Converts a value to another type; an ITranslator<object, string> can serve as an
 * ITranslator<string, object>.
 */
namespace PRIVITIA.Welfare.Common.Interfaces
{
    public interface ITranslator<in TFrom, out TTo>
    {
        TTo Translate(TFrom from);
    }
}
