/*
 * Holds fixed Russian-language validation error texts for an element, its child elements, and an
 * exceeded parameter.
 */
namespace Calculator.Common.Items;

internal static class ValidationErrorTextLines
{
    public const string GeneralElementError = "У элемента некорректные параметры!";
    public const string GeneralChildrenElementError = "У дочерних элементов некорректные параметры!";
    public const string ErrorParameterTooHigh = "Превышен допустимый параметр!";
}
