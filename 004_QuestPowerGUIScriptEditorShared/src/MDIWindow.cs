using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// Enum for HostCallbackParameter types
    /// </summary>
    public enum HostCallbackParameterTypeEnum
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Promt
        /// </summary>
        Promt = 0,
        /// <summary>
        /// PromtForChoice
        /// </summary>
        PromtForChoice = 1,
        /// <summary>
        /// Write
        /// </summary>
        Write = 2,

        /// <summary>
        /// Debug is the only member with no summary comment.
        /// </summary>
        Debug = 3,

        /// <summary>
        /// ReadAsSecureString
        /// </summary>
        ReadAsSecureString = 4,

        /// <summary>
        /// ClearOutput
        /// </summary>
        ClearOutput = 5
    }

    /// <summary>
    /// Enum for host write type
    /// </summary>
    public enum HostWriteTypeEnum
    {
        /// <summary>
        /// host.Write
        /// </summary>
        Write = 0,
        /// <summary>
        /// host.Write with ForegroundColor or BackoundColor param
        /// </summary>
        WriteWithParams = 1,
        /// <summary>
        /// host.Write with ForegroundColor or BackoundColor param
        /// </summary>
        WriteLineWithParams = 2,
        /// <summary>
        /// host.WriteDebugLine
        /// </summary>
        WriteDebugLine = 3,
        /// <summary>
        /// host.WriteErrorLine
        /// </summary>
        WriteErrorLine = 4,
        /// <summary>
        /// host.WriteLine
        /// </summary>
        WriteLine = 5,
        /// <summary>
        /// host.WriteVerboseLine
        /// </summary>
        WriteVerboseLine = 6,
        /// <summary>
        /// host.WriteWarningLine
        /// </summary>
        WriteWarningLine = 7,
        /// <summary>
        /// host.Write(Debug) : here the action performed will be Host.WriteLine(string.Format("[Progress...]"))
        /// </summary>
        WriteProgress = 8
    }

    /// <summary>
    /// Delegate for host callback
    /// </summary>
    /// <param name="param">
    /// <see cref="HostCallbackParameter"/>
    /// </param>
    public delegate void MonadHostCallback(HostCallbackParameter param);

    /// <summary>
    /// Delegate for filename changed
    /// </summary>
    /// <param name="sender">Control sender</param>
    /// <param name="filePath">New file path</param>
    public delegate void FileNameChangedHandler(Control sender, string filePath);
}
