/*
 * Starts the Avalonia desktop app from the App class, with platform detection, the Inter font and
 * logging to trace output.
 */
using System;
using Avalonia;

namespace Calculator;

internal sealed class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
