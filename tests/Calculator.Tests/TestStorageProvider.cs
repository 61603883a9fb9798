/*
 * Serves Avalonia's IStorageProvider and IStorageFile through DispatchProxy by switching on the
 * name of the called member. Both pickers answer with the file at NextPath, or with no file when
 * NextPath is null, as a cancel does. TestApp binds the Factory, so every window's provider comes
 * from here. NextPath is static and stays set after a pick, so a test sets it before each command
 * that opens a picker. Any other member throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;

namespace Calculator.Tests;

/// <summary>
/// The file pickers, answered as a user answers them: the next file the user picks, or none (cancel).
/// Avalonia's storage interfaces are not for user code to implement, so they are served through DispatchProxy.
/// </summary>
public class TestStorageProvider : DispatchProxy
{
    public static string NextPath { get; set; }

    public sealed class Factory : IStorageProviderFactory
    {
        public IStorageProvider CreateProvider(TopLevel topLevel) => Create<IStorageProvider, TestStorageProvider>();
    }

    /// <summary>
    /// Property reads arrive here as their getter methods, which is why they are matched as get_
    /// names.
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
    {
        "get_CanOpen" or "get_CanSave" => true,
        "get_CanPickFolder" => false,
        "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(NextPath is null ? [] : [LocalFile.Open(NextPath)]),
        "SaveFilePickerAsync" => Task.FromResult(NextPath is null ? null : LocalFile.Open(NextPath)),
        _ => throw new NotSupportedException(method.Name)
    };

    public class LocalFile : DispatchProxy
    {
        private string path;

        public static IStorageFile Open(string path)
        {
            // Create returns the interface type, so the object is cast back to LocalFile through
            // object in order to store the path on the proxy itself.
            var file = Create<IStorageFile, LocalFile>();
            ((LocalFile)(object)file).path = path;
            return file;
        }

        protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
        {
            "get_Name" => Path.GetFileName(path),
            "get_Path" => new Uri(path),
            "get_CanBookmark" => false,
            "OpenReadAsync" => Task.FromResult<Stream>(File.OpenRead(path)),
            "OpenWriteAsync" => Task.FromResult<Stream>(File.Create(path)),
            "Dispose" => null,
            _ => throw new NotSupportedException(method.Name)
        };
    }
}
