// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.Runtime): the plug-in entry interface, the
// command attribute that the host (acad.exe) scans for, and the host's exception type.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The class the host creates when it loads the plug-in; Initialize on load, Terminate on quit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Names the IExtensionApplication class of an assembly; without it the host scans the types.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }

        public Type Type { get; private set; }
    }

    /// <summary>Marks a method the host registers as a command under GlobalName.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }

        public string GlobalName { get; private set; }
    }

    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 3,
        KeyNotFound = 80,
        UnknownHandle = 91,
        WasErased = 84,
        DuplicateRecordName = 153,
        FileNotFound = 93,
        NotOpenForWrite = 21,
        OnLockedLayer = 405,
        NoDocument = 426,
        NotApplicable = 6
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : base("e" + status) { ErrorStatus = status; }

        public Exception(ErrorStatus status, string message) : base("e" + status + ": " + message) { ErrorStatus = status; }

        public ErrorStatus ErrorStatus { get; private set; }
    }
}
