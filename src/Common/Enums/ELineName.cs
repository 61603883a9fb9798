/*
 * Lists three line names, LineRing, Line1 and Line2, each labelled through its Display Name.
 */
using System.ComponentModel.DataAnnotations;

namespace Calculator.Common.Enums;

/// <summary>
/// Типы линий.
/// </summary>
public enum ELineName
{
    [Display(Name = "ША")]
    LineRing,
    [Display(Name = "ША1")]
    Line1,
    [Display(Name = "ША2")]
    Line2,
}
