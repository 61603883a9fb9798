namespace Calculator.Common.Enums;

/// <summary>
/// Действия, которые окно регистрирует в <see cref="ActionManager"/>.
/// </summary>
public enum EActionManager
{
    /// <summary>
    /// Key under which the window dialog handler is registered in ActionManager.
    /// </summary>
    WindowDialog,
}
