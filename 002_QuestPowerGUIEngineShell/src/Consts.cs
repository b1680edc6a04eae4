namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// Describes an execution policy of a powershell. 
    /// </summary>
    public enum ExecutionPolicyEnum
    {
        /// <summary>
        /// Powershell value - AllSigned.
        /// Can only run scripts that have been signed. Before you run a signed script, the system requests your permission for scripts signed by a script writer you have not yet chosen to trust.
        /// </summary>
        AllSigned = 2,
        /// <summary>
        /// Powershell value - RemoteSigned.
        /// Must be signed by a trusted publisher. The script will prompt to run or not to run.
        /// </summary>
        RemoteSigned = 1,
        /// <summary>
        /// Powershell value - Restricted.
        /// Blocks signed and unsigned scripts from being run. No files form configuration or profile scripts will run at all.
        /// "Restricted" is the default execution policy. Restricted execution policy allows you to work with Windows PowerShell in interactive mode, but it does not allow you to run scripts.
        /// </summary>
        Default = 3,
        /// <summary>
        /// Powershell value - Restricted.
        /// Blocks signed and unsigned scripts from being run. No files form configuration or profile scripts will run at all.
        /// "Restricted" is the default execution policy. Restricted execution policy allows you to work with Windows PowerShell in interactive mode, but it does not allow you to run scripts.
        /// </summary>
        Restricted = 3,
        /// <summary>
        /// Powershell value - Unrestricted.
        /// All scripts and configuration files will run. Unsigned scripts will run after prompting.
        /// Scripts you download from the Internet and run locally require signing. The Unrestricted execution policy lets you run unsigned scripts that you write on your local computer and signed scripts from any source. 
        /// Although you are warned when you try to run unsigned scripts from the Internet, you can run them by clearing the check box in the Publisher Verification dialog box.
        /// </summary>
        Unrestricted = 0
    };

    /// <summary>
    /// Describes an desirable format of data which was returned from the powershell layer.
    /// </summary>
    public enum MonadOutputFormat
    {
        /// <summary>
        /// Just placeholder - output does not matters.
        /// </summary>
        None = 0,
        /// <summary>
        /// Records make sence in table format.
        /// </summary>
        Table,
        /// <summary>
        /// Records make sence in list format.
        /// </summary>
        List,
        /// <summary>
        /// Records make sence in wide format.
        /// </summary>
        Wide,
        /// <summary>
        /// Output is wanted as unformatted text.
        /// </summary>
        RawText
    }


}

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// Called with a parameter describing a prompt, a choice prompt or a write request from the
    /// host.
    /// </summary>
    public delegate void MonadHostCallback(HostCallbackParameter param);

    /// <summary>
    /// Names which host write operation a callback carries.
    /// </summary>
    public enum HostWriteTypeEnum
    {
        Write,
        WriteWithParams,
        WriteLineWithParams,
        WriteDebugLine,
        WriteErrorLine,
        WriteLine,
        WriteVerboseLine,
        WriteWarningLine,
        WriteProgress
    }
}
