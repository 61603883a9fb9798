/*
 * Lists line connection types whose Display Names give a size label and a diameter D in
 * millimetres, declared from 0.67 up to 1.4.
 */
using System.ComponentModel.DataAnnotations;

namespace Calculator.Common.Enums;

/// <summary>
/// Типы соединения линий.
/// </summary>
public enum ELineType
{
    [Display(Name = "1x2x0,35; D=0,67 мм")]
    L0_67,
    [Display(Name = "1x2x0,5; D=0,80 мм")]
    L0_80,
    [Display(Name = "1x2x0,75; D=0,98 мм")]
    L0_98,
    [Display(Name = "1x2x1; D=1,1 мм")]
    L1_1,
    [Display(Name = "1x2x1,5; D=1,4 мм")]
    L1_4,
}
