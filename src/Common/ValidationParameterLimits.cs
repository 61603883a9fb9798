/*
 * Holds upper bounds for validated parameters as compile-time constants, so callers compile the
 * values in.
 */
namespace Calculator.Common.Items;

public static class ValidationParameterLimits
{
    public const double LimitI = 250;
    public const double LimitR = 200;
    public const double LimitV = 6;
    public const int LimitDevices = 255;
    public const double LimitLineCableLength = 3000;
}
