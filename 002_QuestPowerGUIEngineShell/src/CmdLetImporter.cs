/*
 * Reads PowerShell command metadata and help text through runspaces and turns them into the
 * engine's info objects. ImportCommands takes snap-in names from the settings container, or as an
 * array, and adds each to a new runspace, ignoring any that fail. It then opens the runspace and
 * passes the list built by GetCmdlets to MonadCommandFactory.InitCommands. GetCmdlets pipes each
 * command from get-command into get-help -full and merges help fields with parameter-set metadata.
 * GetCmdLetHelpInfo runs get-help -full for one name on the caller's runspace, and a chain of
 * private helpers walks each help section into typed objects. The helpers that build lists accept
 * a property value that is either a collection or a single object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// Class for getting information about CmdLets.
    /// </summary>
    public static class CmdLetImporter
    {
        /// <summary>
        /// Name of the function defined in GetCmdLetInfoScript; GetScript appends it after the
        /// definition so the resulting script both defines the function and then calls it.
        /// </summary>
        private const string CmdLetInfo = "GetCmdLetInfo";

        /// <summary>
        /// PowerShell function that returns one hashtable keyed by command name, keeping only the
        /// first command of each name. Each entry holds BuiltIn as an int taken from the snap-in's
        /// IsDefault, plus Name, SnapinName, Synopsis and a Parameters hashtable keyed by parameter
        /// name. Every parameter field is cast to string, Position becomes "named" when the
        /// position equals [int]::minvalue, and descriptions have CRLF pairs removed. These are
        /// exactly the keys and value types that GetCommands reads back.
        /// </summary>
        private const string GetCmdLetInfoScript = "function GetCmdLetInfo(){    $hash = @{};    foreach($cmd in @(get-command))    {        if($hash[$cmd.Name] -eq $null)        {            $ps = @{};            $hhp = @{};            $help = (get-help $cmd -full -ErrorAction SilentlyContinue);            if($help -ne $null)            {                foreach($p in $help.parameters.parameter)                {                    if($p -ne $null)                    {                       if($p.Name -ne $null)                       {                           if($hhp[$p.Name] -eq $null)                           {                               [void]$hhp.Add($p.Name, ($p | Select-Object -Property *));                           }                       }                    }                }            }            foreach($pset in $cmd.parametersets)            {                foreach($item in $pset.Parameters)                {                    if($ps[$item.Name] -eq $null)                    {                        $defval = $null;                        $desc = $null;                        $multi = $null;                        $wild = $null;                        $ph = $hhp[$item.Name];                        if($ph -ne $null)                        {                            $defval = $ph.defaultValue;                            $desc = ($ph.description | out-string).Replace(\"`r`n\",\"\");                            $multi = $ph.variableLength;                            $wild = $ph.globbing;                        }                        $pos = \"named\";                        if($item.position -ne [int]::minvalue)                        {                            $pos = $item.position;                        }                        [void]$ps.Add($item.Name, @{ DefaultValue = [string]$defval;                                                     Description =  [string]$desc;                                                     MultipleValues = [string]$multi;                                                     Name = [string]$item.Name;                                                     PipelineInput = [string]$item.ValueFromPipeline;                                                     Position = [string]$pos;                                                     Required = [string]$item.IsMandatory;                                                     Type = [string]$item.ParameterType;                                                     WildcardChars = [string]$wild;                                                    }                                      );                    }                }            }            [void]$hash.Add($cmd.Name, @{ BuiltIn = [int]$cmd.PSSnapin.IsDefault;                                          Name = [string]$cmd.Name;                                          SnapinName = [string]$cmd.PSSnapin.Name;                                          Synopsis = [string]$help.Synopsis;                                          Parameters = [hashtable]$ps                                         }                            );        }    }    $hash}";

        /// <summary>
        /// Import CmdLets which names are stored in the settings.
        /// </summary>
        /// <param name="settings">Instance of Settings Manager.</param>
        public static void ImportCommands(SettingsManager settings)
        {
            // The scope object is disposed when the block exits, so it spans reading the settings
            // and the whole import.
            using (settings.Logger.LogScope())
            {
                // The ID_SHELLPART entry must be an IContainer; any other type makes this cast
                // throw InvalidCastException before anything is imported.
                IContainer shellPartContainer = (IContainer) settings[SettingsManager.ID_SHELLPART];

                // Snap-in names are collected in container order, and that is the order in which
                // they are added to the runspace.
                List<string> snapinList = new List<string>();
                foreach (IItem item in shellPartContainer.Items)
                {
                    // Each item is deserialized as a ValueItem<string>, and only its Name is used,
                    // as the snap-in name.
                    ValueItem<string> p = settings.Deserialize<ValueItem<string>>(item);
                    snapinList.Add(p.Name);
                }

                // An empty container yields an empty array, so a runspace with only its default
                // configuration is still opened and its commands are imported.
                ImportCommands(snapinList.ToArray(), settings);
            }
        }

        /// <summary>
        /// Import CmdLets by their names.
        /// </summary>
        /// <param name="args">CmdLets names.</param>
        /// <param name="settings">Instance of Settings Manager.</param>
        public static void ImportCommands(string[] args, SettingsManager settings)
        {
            using (settings.Logger.LogScope())
            {
                // A fresh runspace per import; it is disposed when this block ends, after
                // GetCmdlets has copied everything it needs into MonadCommandInfo objects built
                // from strings.
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    // With null args no snap-ins are added, and the import covers whatever the
                    // default runspace configuration provides.
                    if (args != null)
                    {
                        foreach (string snapinName in args)
                        {
                            // Snap-ins must be added to the configuration before Open, because the
                            // runspace takes its command set from the configuration at the moment
                            // it opens.
                            try
                            {
                                PSSnapInException warning;
                                // Any exception, such as an unknown or unloadable snap-in name, is
                                // swallowed so the remaining names are still tried; the warning
                                // output is discarded too.
                                runspace.RunspaceConfiguration.AddPSSnapIn(snapinName, out warning);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Opened only after all snap-ins are registered, so their commands are visible
                    // to the get-command pipeline in GetCmdlets.
                    runspace.Open();
                    // GetCmdlets must run while the runspace is open; the finished list replaces
                    // or fills the command set held by MonadCommandFactory.
                    MonadCommandFactory.InitCommands(GetCmdlets(runspace, settings));
                }

                // Collect, wait for finalizers, then collect again: the first pass queues
                // finalizers of objects left by the disposed runspace, the wait runs them, and the
                // second pass reclaims what those finalizers released.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// Return information about CmdLet.
        /// </summary>
        /// <param name="cmdlet">CmdLet name.</param>
        /// <param name="rs">Runspace which will be used.</param>
        /// <param name="settings">Instance of Settings Manager.</param>
        /// <returns>Instance of CmdLetHelpInformer.</returns>
        public static CmdLetHelpInformer GetCmdLetHelpInfo(string cmdlet, Runspace rs, SettingsManager settings)
        {
            // Without settings or a runspace nothing is run and null is returned. The runspace
            // belongs to the caller and is not disposed here.
            if (settings != null && rs != null)
            {
                using (settings.Logger.LogScope())
                {
                    // Each call uses its own pipeline, disposed when the block ends, so the
                    // caller's runspace can be reused for other lookups.
                    using (Pipeline pl = rs.CreatePipeline())
                    {
                        Command getHelp = new Command("get-help");
                        // With a null or empty name get-help runs without -Name, and the result is
                        // used only if it comes back as exactly one object.
                        if (!string.IsNullOrEmpty(cmdlet))
                        {
                            getHelp.Parameters.Add("Name", cmdlet);
                        }
                        // -Full is needed so the help object carries the parameters, inputtypes,
                        // returnvalues, alertset and examples sections read below.
                        getHelp.Parameters.Add("Full");
                        // SilentlyContinue keeps a missing help topic from writing errors; the
                        // result is then empty and the method falls through to null.
                        getHelp.Parameters.Add("ErrorAction", ActionPreference.SilentlyContinue);
                        pl.Commands.Add(getHelp);

                        Collection<PSObject> results = pl.Invoke();
                        // Anything other than exactly one help object, such as several topics
                        // matching a wildcard name, gives a null result instead of picking one.
                        if (results != null && results.Count == 1)
                        {
                            // grab details info
                            DetailsInfo details = GetDetailsInfo(results[0]);

                            // grab description
                            IList<string> description = GetHelpDescriptionFromPSObject(results[0], "description");

                            // grab syntax
                            IList<SyntaxItemInfo> syntax = GetSyntax(results[0]);

                            // grab parameters
                            IList<ParametersInfo> parameters = GetParameters(results[0]);

                            // grab inputypes
                            IList<InputReturnedTypeInfo> inputTypes = GetInputTypes(results[0]);

                            // grab return values
                            IList<InputReturnedTypeInfo> returnValue = GetReturnValues(results[0]);

                            // grab alertSet
                            AlertSetInfo alertSet = GetAlertSet(results[0]);

                            // grab examples
                            IList<ExampleInfo> examples = GetExamples(results[0]);

                            // grab related links
                            IList<NavigationLinkInfo> relatedLinks = GetRelatedLinks(results[0]);

                            // Each section helper returns null, or an empty list, when its section
                            // is absent, so the informer can receive null parts for sparse help.
                            return new CmdLetHelpInformer(details, description, syntax, parameters, inputTypes, returnValue, alertSet, examples, relatedLinks);
                        }
                    }
                }
            }
            return null;
        }

        // method isn't used now
        private static IList<MonadCommandInfo> GetCommands(Hashtable commands, SettingsManager settings)
        {
            // Converts the hashtable returned by the GetCmdLetInfo script into MonadCommandInfo
            // objects: the outer key is the command name, the inner hashtable holds the command
            // fields and a nested Parameters hashtable.
            List<MonadCommandInfo> cmdlets = new List<MonadCommandInfo>();
            using (settings.Logger.LogScope())
            {
                // key - name of the cmdlet; value - hashtable with properties (commands)
                foreach (DictionaryEntry command in commands)
                {
                    string name = (string) command.Key;
                    // AsPSObject followed by BaseObject unwraps the value whether it arrives as a
                    // raw Hashtable or wrapped in a PSObject, so the cast works either way.
                    Hashtable props = (Hashtable) PSObject.AsPSObject(command.Value).BaseObject;

                    // The script stores BuiltIn through [int], so this unboxing requires a boxed
                    // int; 1 means the command's snap-in is a default one, 0 means it is not.
                    bool builtIn = (int) props["BuiltIn"] == 1;
                    string snapinName = (string) props["SnapinName"];
                    string synopsis = (string) props["Synopsis"];

                    List<MonadCommandParameterInfo> parameters = new List<MonadCommandParameterInfo>();

                    // Parameters is unwrapped the same way as the outer value before it is
                    // iterated.
                    Hashtable paramsProps = (Hashtable) PSObject.AsPSObject(props["Parameters"]).BaseObject;
                    // key - name of the param; value - hashtable with properties (params)
                    foreach (DictionaryEntry paramProp in paramsProps)
                    {
                        string paramname = (string) paramProp.Key;
                        Hashtable prms = (Hashtable) PSObject.AsPSObject(paramProp.Value).BaseObject;

                        // The script casts every parameter field with [string], which is why each
                        // value can be cast straight to string here.
                        string defaultValue = (string) prms["DefaultValue"];
                        string paramDescription = (string) prms["Description"];
                        string multipleValues = (string) prms["MultipleValues"];
                        string pipelineInput = (string) prms["PipelineInput"];
                        string position = (string) prms["Position"];
                        string required = (string) prms["Required"];
                        string type = (string) prms["Type"];
                        string wildcardChars = (string) prms["WildcardChars"];

                        parameters.Add(
                            new MonadCommandParameterInfo(defaultValue, paramDescription, multipleValues, paramname, pipelineInput,
                                                          position, required, type, wildcardChars));
                    }
                    // Parameters are passed as an array in hashtable enumeration order, which is
                    // not the order of the command's parameter sets.
                    cmdlets.Add(new MonadCommandInfo(builtIn, name, snapinName, synopsis, parameters.ToArray()));
                }
            }
            return cmdlets;
        }

        /// <summary>
        /// Create a list of cmdlets.
        /// </summary>
        /// <param name="rs">Runspace which will be used.</param>
        /// <param name="settings">Instance of Settings Manager.</param>
        /// <returns>List of cmdlets.</returns>
        private static IList<MonadCommandInfo> GetCmdlets(Runspace rs, SettingsManager settings)
        {
            // Builds the list handed to MonadCommandFactory.InitCommands. A command whose get-help
            // call does not return exactly one object is left out of the list entirely.
            List<MonadCommandInfo> cmdlets = new List<MonadCommandInfo>();
            using (settings.Logger.LogScope())
            {
                // get-unique drops repeated entries only where they are adjacent in the
                // get-command output.
                using (Pipeline pipeline = rs.CreatePipeline("get-command | get-unique"))
                {
                    // get all registered cmdlets
                    Collection<PSObject> commands = pipeline.Invoke();
                    foreach (PSObject ps in commands)
                    {
                        // Maps each lowercased help parameter name to that parameter's property
                        // collection; the first occurrence of a name wins.
                        Hashtable prms = new Hashtable();

                        string paramDefVal, paramDesc, paramMultiple, paramName, paramPipeInput, paramPos, paramRequired, paramType, paramWildcard;
                        // Field defaults are empty strings, not null, so help fields that are
                        // absent reach MonadCommandParameterInfo as "".
                        paramDefVal = paramDesc = paramMultiple = paramName = paramPipeInput = paramPos = paramRequired = paramType = paramWildcard = string.Empty;

                        // The command object itself is fed in through $input, so get-help receives
                        // the same object get-command returned instead of a name it would have to
                        // resolve again.
                        using (Pipeline pl = rs.CreatePipeline("$input | get-help -full -ErrorAction SilentlyContinue"))
                        {
                            // The command object is written to the pipeline input before Invoke,
                            // so get-help receives it through $input.
                            pl.Input.Write(ps);
                            Collection<PSObject> results = pl.Invoke();
                            // Every parameter and command field below is built only inside this
                            // branch; zero or several help objects skip the command.
                            if (results != null && results.Count == 1)
                            {
                                // getting parameters for cmdlet
                                if (results[0].Properties["parameters"] != null && ((PSObject) results[0].Properties["parameters"].Value).Properties["parameter"] != null)
                                {
                                    // When help lists a single parameter, the value is one
                                    // PSObject rather than a collection, so this cast yields null,
                                    // prms stays empty, and every parameter keeps empty
                                    // help-derived fields.
                                    ICollection collection = ((PSObject) results[0].Properties["parameters"].Value).Properties["parameter"].Value as ICollection;
                                    if (collection != null)
                                    {
                                        foreach (PSObject o in collection)
                                        {
                                            if (o.Properties["Name"] != null)
                                            {
                                                // Keys are lowercased so the lookup at the
                                                // parameter-set step matches regardless of case; for
                                                // example "ComputerName" and "computername" both
                                                // become "computername".
                                                string key = o.Properties["Name"].Value.ToString().ToLower();
                                                // Duplicate names in the help keep their first
                                                // entry, and the rest are ignored.
                                                if (!prms.ContainsKey(key))
                                                {
                                                    prms.Add(key, o.Properties);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Keyed by the original-case parameter name, so a parameter that
                                // appears in several parameter sets is added once, with position,
                                // mandatory flag and type taken from the first set in which it
                                // appears.
                                Dictionary<string, MonadCommandParameterInfo> dict = new Dictionary<string, MonadCommandParameterInfo>();
                                if (ps.Properties["parametersets"] != null)
                                {
                                    // parametersets on a CommandInfo holds CommandParameterSetInfo
                                    // objects, which the foreach casts each item to.
                                    ICollection c = ps.Properties["parametersets"].Value as ICollection;
                                    foreach (CommandParameterSetInfo info in c)
                                    {
                                        foreach (CommandParameterInfo paramInfo in info.Parameters)
                                        {
                                            if (!dict.ContainsKey(paramInfo.Name))
                                            {
                                                // Reset for every new parameter so values from the
                                                // previous parameter cannot leak into one whose help
                                                // lacks a field.
                                                paramDefVal = paramDesc = paramMultiple = paramName = paramPipeInput = paramPos = paramRequired = paramType = paramWildcard = string.Empty;

                                                paramName = paramInfo.Name.ToLower();
                                                // Parameters that have no matching help entry keep
                                                // empty default, description, multiple-values and
                                                // wildcard fields.
                                                if (prms.ContainsKey(paramName))
                                                {
                                                    // Each help field is copied only when the property
                                                    // exists, so a missing defaultValue stays "" rather
                                                    // than failing.
                                                    if (((PSMemberInfoCollection<PSPropertyInfo>) prms[paramName])["defaultValue"] != null)
                                                    {
                                                        paramDefVal = ((PSMemberInfoCollection<PSPropertyInfo>) prms[paramName])["defaultValue"].Value.ToString();
                                                    }
                                                    if (((PSMemberInfoCollection<PSPropertyInfo>) prms[paramName])["description"] != null)
                                                    {
                                                        // Only the Text of the first description paragraph
                                                        // is kept; later paragraphs are dropped, unlike the
                                                        // script, which joins the whole description into one
                                                        // string.
                                                        paramDesc = ((PSObject[]) ((PSMemberInfoCollection<PSPropertyInfo>) prms[paramName])["description"].Value)[0].Properties["Text"].Value.ToString();
                                                    }
                                                    if (((PSMemberInfoCollection<PSPropertyInfo>) prms[paramName])["variableLength"] != null)
                                                    {
                                                        // variableLength supplies the multiple-values field,
                                                        // converted to text with ToString.
                                                        paramMultiple = ((PSMemberInfoCollection<PSPropertyInfo>) prms[paramName])["variableLength"].Value.ToString();
                                                    }
                                                    if (((PSMemberInfoCollection<PSPropertyInfo>)prms[paramName])["globbing"] != null)
                                                    {
                                                        // globbing supplies the wildcard field, converted to
                                                        // text with ToString.
                                                        paramWildcard = ((PSMemberInfoCollection<PSPropertyInfo>)prms[paramName])["globbing"].Value.ToString();
                                                    }
                                                }
                                                // Int32.MinValue is how the parameter metadata marks
                                                // no position; for example Position 0 gives "0", and
                                                // an unpositioned parameter gives "named".
                                                paramPos = "named";
                                                if (paramInfo.Position != Int32.MinValue)
                                                {
                                                    paramPos = paramInfo.Position.ToString();
                                                }
                                                // Flags and the type are stored as text via
                                                // ToString, so pipeline input and required become
                                                // "True" or "False" and the type becomes the type's
                                                // name string.
                                                dict.Add(paramInfo.Name, new MonadCommandParameterInfo(paramDefVal, paramDesc, paramMultiple, paramInfo.Name, paramInfo.ValueFromPipeline.ToString(), paramPos, paramInfo.IsMandatory.ToString(), paramInfo.ParameterType.ToString(), paramWildcard));
                                            }
                                        }
                                    }
                                }

                                // Parameter order follows the dictionary's enumeration of its
                                // values.
                                List<MonadCommandParameterInfo> parameters = new List<MonadCommandParameterInfo>(dict.Values);

                                // A function, alias or module command has no snap-in: like the
                                // script import, it is listed as not built in with an empty
                                // snap-in name.
                                PSSnapInInfo snapin = ps.Properties["PSSnapin"] != null ? ps.Properties["PSSnapin"].Value as PSSnapInInfo : null;
                                // isDefault is false whenever the snap-in is missing, matching the
                                // empty snapinName on the next lines.
                                bool isDefault = snapin != null && snapin.IsDefault;
                                // The name comes from the command object, not from the help
                                // object, so it matches what get-command listed.
                                string name = ps.Properties["Name"].Value.ToString();
                                string snapinName = snapin != null ? snapin.Name : string.Empty;
                                // The help object must carry a non-null Synopsis, since ToString
                                // is called on its value directly.
                                string synopsis = results[0].Properties["Synopsis"].Value.ToString();

                                // Only commands that passed the single-help-object check reach
                                // this point.
                                cmdlets.Add(new MonadCommandInfo(isDefault, name, snapinName, synopsis, parameters.ToArray()));
                            }
                        }
                    }
                }
            }
            // Empty when get-command returns nothing, or when no command gets exactly one help
            // object.
            return cmdlets;
        }

        /// <summary>
        /// Create instance of DetailsInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of DetailsInfo.</returns>
        private static DetailsInfo GetDetailsInfo(PSObject ps)
        {
            // Reads the details section; its name, verb and noun come back null when absent, and
            // description follows the list rules of GetHelpDescriptionFromPSObject.
            if (ps != null && ps.Properties["details"] != null)
            {
                // If details is not a PSObject the as-cast yields null, and the method returns
                // null.
                PSObject details = ((PSMemberInfo) ps.Properties["details"]).Value as PSObject;
                if (details != null)
                {
                    string name = GetHelpStrFromPSObject(details, "name");
                    IList<string> description = GetHelpDescriptionFromPSObject(details, "description");
                    string verb = GetHelpStrFromPSObject(details, "verb");
                    string noun = GetHelpStrFromPSObject(details, "noun");

                    return new DetailsInfo(name, description, verb, noun);
                }
            }
            return null;
        }

        /// <summary>
        /// Create a collection of SyntaxItemInfo instances by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Collection of SyntaxItemInfo instances if scripts found; otherwise - null.</returns>
        private static IList<SyntaxItemInfo> GetSyntax(PSObject ps)
        {
            // Each syntaxitem is one calling form of the command, normally one per parameter set.
            if (ps != null && ps.Properties["syntax"] != null)
            {
                PSObject syntax = ps.Properties["syntax"].Value as PSObject;
                if (syntax != null && syntax.Properties["syntaxitem"] != null)
                {
                    List<SyntaxItemInfo> list = new List<SyntaxItemInfo>();
                    // A command with a single syntax form gets one PSObject instead of a
                    // collection; the else branch wraps that object in a one-item list.
                    ICollection sItems = syntax.Properties["syntaxitem"].Value as ICollection;
                    if (sItems != null)
                    {
                        foreach (PSObject syntaxitem in sItems)
                        {
                            list.Add(GetSyntaxItem(syntaxitem));
                        }
                    }
                    else
                    {
                        // The direct cast requires that single value to be a PSObject.
                        list.Add(GetSyntaxItem((PSObject)syntax.Properties["syntaxitem"].Value));
                    }

                    return list;
                }
            }
            // Null when the syntax section or its syntaxitem property is missing, rather than an
            // empty list.
            return null;
        }

        /// <summary>
        /// Create a collection of ParametersInfo instances by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Collection of ParametersInfo instances if scripts found; otherwise - null.</returns>
        private static IList<ParametersInfo> GetParameters(PSObject ps)
        {
            // Same shape as GetSyntax: a collection yields one ParametersInfo per entry, and a
            // lone PSObject yields a one-item list.
            if (ps != null && ps.Properties["parameters"] != null)
            {
                PSObject parameters = ps.Properties["parameters"].Value as PSObject;
                if (parameters != null && parameters.Properties["parameter"] != null)
                {
                    List<ParametersInfo> list = new List<ParametersInfo>();
                    ICollection paramsItems = parameters.Properties["parameter"].Value as ICollection;
                    if (paramsItems != null)
                    {
                        foreach (PSObject paramsitem in paramsItems)
                        {
                            list.Add(GetParametersInfo(paramsitem));
                        }
                    }
                    else
                    {
                        // The single-parameter case: the value is one PSObject, not a collection.
                        list.Add(GetParametersInfo((PSObject)parameters.Properties["parameter"].Value));
                    }

                    return list;
                }
            }
            // Null when the parameters section or its parameter property is missing.
            return null;
        }

        /// <summary>
        /// Create a collection of InputReturnedTypeInfo by PSObject for InputTypes.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Collection of InputReturnedTypeInfo instances if scripts found; otherwise - null.</returns>
        private static IList<InputReturnedTypeInfo> GetInputTypes(PSObject ps)
        {
            // Unlike GetSyntax, this returns an empty list rather than null when the inputtypes
            // section exists but holds no inputtype entries.
            if (ps != null && ps.Properties["inputtypes"] != null)
            {
                List<InputReturnedTypeInfo> inputTypes = new List<InputReturnedTypeInfo>();
                PSObject inputtypes = ps.Properties["inputtypes"].Value as PSObject;
                if (inputtypes != null && inputtypes.Properties["inputtype"] != null)
                {
                    // A collection gives one entry per input type; otherwise the lone object is
                    // wrapped in the else branch.
                    ICollection inputypes = inputtypes.Properties["inputtype"].Value as ICollection;
                    if (inputypes != null)
                    {
                        foreach (PSObject inputtype in inputypes)
                        {
                            inputTypes.Add(GetInputReturnedTypeInfo(inputtype));
                        }
                    }
                    else
                    {
                        inputTypes.Add(GetInputReturnedTypeInfo((PSObject)inputtypes.Properties["inputtype"].Value));
                    }
                }

                // Null is returned only when the inputtypes property itself is missing.
                return inputTypes;
            }
            return null;
        }

        /// <summary>
        /// Create a collection of InputReturnedTypeInfo by PSObject for ReturnedValues.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Collection of InputReturnedTypeInfo instances if scripts found; otherwise - null.</returns>
        private static IList<InputReturnedTypeInfo> GetReturnValues(PSObject ps)
        {
            // Same shape as GetInputTypes: an empty list when the section exists without
            // returnvalue entries, null when the section is missing.
            if (ps != null && ps.Properties["returnvalues"] != null)
            {
                List<InputReturnedTypeInfo> returnValues = new List<InputReturnedTypeInfo>();
                PSObject returnvalues = ps.Properties["returnvalues"].Value as PSObject;
                if (returnvalues != null && returnvalues.Properties["returnvalue"] != null)
                {
                    ICollection returnvalueschild = returnvalues.Properties["returnvalue"].Value as ICollection;
                    if (returnvalueschild != null)
                    {
                        foreach (PSObject returnvalue in returnvalueschild)
                        {
                            returnValues.Add(GetInputReturnedTypeInfo(returnvalue));
                        }
                    }
                    else
                    {
                        // The lone return value must be a PSObject for this cast to succeed.
                        returnValues.Add(GetInputReturnedTypeInfo((PSObject)returnvalues.Properties["returnvalue"].Value));
                    }
                }

                return returnValues;
            }
            return null;
        }

        /// <summary>
        /// Create instance of AlertSetInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of AlertSetInfo.</returns>
        private static AlertSetInfo GetAlertSet(PSObject ps)
        {
            // The alert set is read as a single object; no collection case is handled here.
            if (ps != null && ps.Properties["alertset"] != null)
            {
                PSObject alertset = ps.Properties["alertset"].Value as PSObject;
                if (alertset != null)
                {
                    // Null is returned when alertset is missing or is not a PSObject.
                    return GetAlertSetInfo(alertset);
                }
            }
            return null;
        }

        /// <summary>
        /// Create a collection of ExampleInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Collection of ExampleInfo instances if scripts found; otherwise - null.</returns>
        private static IList<ExampleInfo> GetExamples(PSObject ps)
        {
            // Returns an empty list when examples exists but has no example entries, and null only
            // when examples is missing.
            if (ps != null && ps.Properties["examples"] != null)
            {
                List<ExampleInfo> examples = new List<ExampleInfo>();
                // Direct cast rather than as, so an examples value that is not a PSObject throws
                // InvalidCastException.
                PSObject examplesPS = (PSObject)ps.Properties["examples"].Value;
                if (examplesPS.Properties["example"] != null)
                {
                    ICollection exs = examplesPS.Properties["example"].Value as ICollection;
                    if (exs != null)
                    {
                        foreach (PSObject example in exs)
                        {
                            examples.Add(GetExampleInfo(example));
                        }
                    }
                    else
                    {
                        // A help topic with a single example yields one PSObject, which is wrapped
                        // in a one-item list.
                        examples.Add(GetExampleInfo((PSObject)examplesPS.Properties["example"].Value));
                    }
                }
                return examples;
            }
            return null;
        }

        /// <summary>
        /// Create a collection of NavigationLinkInfos by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Collection of NavigationLinkInfo instances if scripts found; otherwise - null.</returns>
        private static IList<NavigationLinkInfo> GetRelatedLinks(PSObject ps)
        {
            // Same pattern for navigation links: an empty list when relatedlinks has no
            // navigationlink, null when relatedlinks is missing.
            if (ps != null && ps.Properties["relatedlinks"] != null)
            {
                List<NavigationLinkInfo> relatedLinks = new List<NavigationLinkInfo>();
                PSObject navLinks = ps.Properties["relatedlinks"].Value as PSObject;
                if (navLinks != null && navLinks.Properties["navigationlink"] != null)
                {
                    ICollection ns = navLinks.Properties["navigationlink"].Value as ICollection;
                    if (ns != null)
                    {
                        foreach (PSObject navigationlink in ns)
                        {
                            relatedLinks.Add(GetNavigationLinkInfo(navigationlink));
                        }
                    }
                    else
                    {
                        // A single related link arrives as one PSObject and is wrapped in a
                        // one-item list.
                        relatedLinks.Add(GetNavigationLinkInfo((PSObject)navLinks.Properties["navigationlink"].Value));
                    }
                }
                return relatedLinks;
            }
            return null;
        }

        /// <summary>
        /// Return specified value of a simple member of the property.
        /// </summary>
        /// <param name="ps">PSObject to be examined.</param>
        /// <param name="property">Property that should be examined.</param>
        /// <returns>Found string; otherwise - null.</returns>
        private static string GetHelpStrFromPSObject(PSObject ps, string property)
        {
            // Null for a missing ps, name or property. A present property is expected to have a
            // non-null value, since ToString is called on it directly.
            if (ps != null && property != null && ps.Properties[property] != null)
            {
                return ps.Properties[property].Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Create a collection of descriptions by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <param name="property">Member of the PSObject.</param>
        /// <returns>Collection of descrptions if found; otherwise - null.</returns>
        private static IList<string> GetHelpDescriptionFromPSObject(PSObject ps, string property)
        {
            // A collection value yields the text of each element, skipping elements without a text
            // property, so it can return an empty list. A non-collection value yields its ToString
            // as the only entry.
            if (ps != null && property != null && ps.Properties[property] != null)
            {
                List<string> description = new List<string>();
                // A plain string is not an ICollection, so a string-valued property goes to the
                // else branch and comes back as a one-item list.
                ICollection d = ps.Properties[property].Value as ICollection;
                if (d != null)
                {
                    foreach (PSObject text in d)
                    {
                        if (text.Properties["text"] != null)
                        {
                            description.Add(text.Properties["text"].Value.ToString());
                        }
                    }
                }
                else
                {
                    // For example, a description stored as one string "Gets items" gives the list
                    // ["Gets items"].
                    description.Add(ps.Properties[property].Value.ToString());
                }

                return description;
            }
            return null;
        }

        /// <summary>
        /// Create an instance of SyntaxItemInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of SyntaxItemInfo if instance found; otherwise - null.</returns>
        private static SyntaxItemInfo GetSyntaxItem(PSObject ps)
        {
            // One calling form: its name plus the parameters listed in that form; the list is
            // empty, not null, when the form has no parameter property.
            if (ps != null)
            {
                string name = GetHelpStrFromPSObject(ps, "name");
                List<ParametersInfo> parameters = new List<ParametersInfo>();
                if (ps.Properties["parameter"] != null)
                {
                    ICollection paramsItems = ps.Properties["parameter"].Value as ICollection;
                    if (paramsItems != null)
                    {
                        foreach (PSObject paramsitem in paramsItems)
                        {
                            // Parameters in a syntax item are parsed with the same
                            // GetParametersInfo used for the parameters section.
                            parameters.Add(GetParametersInfo(paramsitem));
                        }
                    }
                    else
                    {
                        parameters.Add(GetParametersInfo((PSObject)ps.Properties["parameter"].Value));
                    }
                }

                return new SyntaxItemInfo(name, parameters);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of ParametersInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of ParametersInfo; otherwise - null.</returns>
        private static ParametersInfo GetParametersInfo(PSObject ps)
        {
            // Text fields are read through GetHelpStrFromPSObject, so each absent one is null.
            // parameterValues and possibleValues stay null unless their sections exist.
            if (ps != null)
            {
                string name = GetHelpStrFromPSObject(ps, "name");
                string required = GetHelpStrFromPSObject(ps, "required");
                string globbing = GetHelpStrFromPSObject(ps, "globbing");
                string pipelineinput = GetHelpStrFromPSObject(ps, "pipelineinput");
                string position = GetHelpStrFromPSObject(ps, "position");
                IList<string> description = GetHelpDescriptionFromPSObject(ps, "description");
                List<ParameterValueInfo> parameterValues = null;
                // parametervaluegroup yields one ParameterValueInfo per parametervalue, and the
                // list is empty when the group has no entries.
                if (ps.Properties["parametervaluegroup"] != null)
                {
                    // The group value must be a PSObject, since this is a direct cast.
                    PSObject s = (PSObject)ps.Properties["parametervaluegroup"].Value;
                    parameterValues = new List<ParameterValueInfo>();
                    if (s.Properties["parametervalue"] != null)
                    {
                        ICollection sItems = s.Properties["parametervalue"].Value as ICollection;
                        if (sItems != null)
                        {
                            foreach (PSObject paramvalue in sItems)
                            {
                                parameterValues.Add(GetParameterValueInfo(paramvalue));
                            }
                        }
                        else
                        {
                            parameterValues.Add(GetParameterValueInfo((PSObject)s.Properties["parametervalue"].Value));
                        }
                    }
                }
                // Checked after the group, so when both are present the single parametervalue
                // replaces the group's list; for example a group of three values plus one
                // parametervalue leaves a list of one.
                if (ps.Properties["parametervalue"] != null)
                {
                    parameterValues = new List<ParameterValueInfo>();
                    parameterValues.Add(GetParameterValueInfo((PSObject)ps.Properties["parametervalue"].Value));
                }
                string defaultvalue = GetHelpStrFromPSObject(ps, "defaultvalue");
                List<PossibleValueInfo> possibleValues = null;
                // possibleValues is null when absent, and an empty list when the section exists
                // with no possiblevalue entries.
                if (ps.Properties["possiblevalues"] != null)
                {
                    possibleValues = new List<PossibleValueInfo>();
                    // The possiblevalues value must be a PSObject, since this is a direct cast.
                    PSObject possiblevalues = (PSObject)ps.Properties["possiblevalues"].Value;
                    if (possiblevalues.Properties["possiblevalue"] != null)
                    {
                        ICollection posVal = possiblevalues.Properties["possiblevalue"].Value as ICollection;
                        if (posVal != null)
                        {
                            foreach (PSObject possiblevalue in posVal)
                            {
                                possibleValues.Add(GetPossibleValueInfo(possiblevalue));
                            }
                        }
                        else
                        {
                            possibleValues.Add(GetPossibleValueInfo((PSObject)possiblevalues.Properties["possiblevalue"].Value));
                        }
                    }
                }

                return new ParametersInfo(name, required, globbing, pipelineinput, position, description, parameterValues, defaultvalue, possibleValues);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of ParameterValueInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of ParameterValueInfo if instance found; otherwise - null.</returns>
        private static ParameterValueInfo GetParameterValueInfo(PSObject ps)
        {
            if (ps != null)
            {
                // The name is the text of the value object itself, not a property, while required
                // is read as a property of the same object.
                string name = ps.ToString();
                string required = GetHelpStrFromPSObject(ps, "required");

                return new ParameterValueInfo(name, required);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of PossibleValueInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of PossibleValueInfo if instance found; otherwise - null.</returns>
        private static PossibleValueInfo GetPossibleValueInfo(PSObject ps)
        {
            if (ps != null)
            {
                // Each possible value contributes its value text and description list; either is
                // null when missing.
                string value = GetHelpStrFromPSObject(ps, "value");
                IList<string> description = GetHelpDescriptionFromPSObject(ps, "description");

                return new PossibleValueInfo(value, description);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of InputReturnedTypeInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of InputReturnedTypeInfo if instance found; otherwise - null.</returns>
        private static InputReturnedTypeInfo GetInputReturnedTypeInfo(PSObject ps)
        {
            if (ps != null)
            {
                Shared.TypeInfo type = null;
                // type stays null when the entry has no type property; otherwise its value must be
                // a PSObject.
                if (ps.Properties["type"] != null)
                {
                    type = GetTypeInfo((PSObject)ps.Properties["type"].Value);
                }
                IList<string> description = GetHelpDescriptionFromPSObject(ps, "description");

                return new InputReturnedTypeInfo(type, description);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of TypeInfo.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of TypeInfo if instance found; otherwise - null.</returns>
        private static Shared.TypeInfo GetTypeInfo(PSObject ps)
        {
            if (ps != null)
            {
                string name = null;
                if (ps.Properties["name"] != null)
                {
                    // A name given as a collection is joined with no separator; for example the
                    // pieces "A" and "B" give "AB".
                    ICollection n = ps.Properties["name"].Value as ICollection;
                    if (n != null)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        foreach (PSObject nameElem in n)
                        {
                            sb.Append(nameElem.ToString());
                        }
                        name = sb.ToString();
                    }
                    else
                    {
                        // A single name value is used through its ToString.
                        name = ps.Properties["name"].Value.ToString();
                    }
                }
                IList<string> description = GetHelpDescriptionFromPSObject(ps, "description");
                // uri is null when absent, like description.
                string uri = GetHelpStrFromPSObject(ps, "uri");

                return new Shared.TypeInfo(name, description, uri);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of AlertSetInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of AlertSetInfo if instance found; otherwise - null.</returns>
        private static AlertSetInfo GetAlertSetInfo(PSObject ps)
        {
            if (ps != null)
            {
                // title stays null when absent; a collection gives one string per element, and a
                // single value gives a one-item list.
                List<string> title = null;
                if (ps.Properties["title"] != null)
                {
                    title = new List<string>();
                    ICollection t = ps.Properties["title"].Value as ICollection;
                    if (t != null)
                    {
                        foreach (PSObject titleElem in t)
                        {
                            title.Add(titleElem.ToString());
                        }
                    }
                    else
                    {
                        title.Add(ps.Properties["title"].Value.ToString());
                    }
                }
                // The alert paragraphs are read from the alert property with the description
                // helper, so they follow its collection or single-value rules.
                IList<string> description = GetHelpDescriptionFromPSObject(ps, "alert");

                return new AlertSetInfo(title, description);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of ExampleInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of ExampleInfo if instance found; otherwise - null.</returns>
        private static ExampleInfo GetExampleInfo(PSObject ps)
        {
            if (ps != null)
            {
                // title and code are single strings, while introduction and remarks are paragraph
                // lists; any missing part is null.
                string title = GetHelpStrFromPSObject(ps, "title");
                IList<string> introduction = GetHelpDescriptionFromPSObject(ps, "introduction");
                string code = GetHelpStrFromPSObject(ps, "code");
                IList<string> remarks = GetHelpDescriptionFromPSObject(ps, "remarks");

                return new ExampleInfo(title, introduction, code, remarks);
            }
            return null;
        }

        /// <summary>
        /// Create an instance of NavigationLinkInfo by PSObject.
        /// </summary>
        /// <param name="ps">PSObject for further obtaining data.</param>
        /// <returns>Instance of NavigationLinkInfo if instance found; otherwise - null.</returns>
        private static NavigationLinkInfo GetNavigationLinkInfo(PSObject ps)
        {
            if (ps != null)
            {
                // Only the link text is read from the navigation link.
                string linkText = GetHelpStrFromPSObject(ps, "linktext");

                return new NavigationLinkInfo(linkText);
            }
            return null;
        }

        /// <summary>
        /// Return source code of a PowerShell script for further processing.
        /// </summary>
        /// <returns>Source code of a PowerShell script.</returns>
        private static string GetScript()
        {
            // Produces NewLine, the function definition, NewLine, then the function name, so
            // running the text defines GetCmdLetInfo and then calls it, and the result is the
            // hashtable GetCommands expects.
            return string.Format("{0}{1}{0}{2}", Environment.NewLine, GetCmdLetInfoScript, CmdLetInfo);
        }
    }
}
