/*
 * Keeps one handler for each EActionManager value in a static dictionary. Register replaces any
 * earlier handler for that value, and ExecuteAndResult runs the handler on a window, so a value
 * must be registered first or the lookup throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calculator.Common.Enums;
using Eremex.AvaloniaUI.Controls.Common;

namespace Calculator.Common;

/// <summary>
/// Связывает модели представления с действиями окна, например показом диалога.
/// </summary>
public static class ActionManager
{
    private static readonly Dictionary<EActionManager, Func<MxWindow, Task<bool>>> Actions = [];

    public static void Register(EActionManager action, Func<MxWindow, Task<bool>> handler) => Actions[action] = handler;

    public static Task<bool> ExecuteAndResult<TWindow>(EActionManager action, TWindow window) where TWindow : MxWindow =>
        Actions[action](window);
}
