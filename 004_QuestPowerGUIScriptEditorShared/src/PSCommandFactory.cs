/*
 * Keeps static, process-wide lookup tables that a PowerShell script editor draws on for completion
 * lists: commands keyed by name, built-in aliases, automatic variables, common parameters,
 * operators, short type names, and WMI namespaces and classes. Initialize must run before any
 * accessor, because every table except the loaded-types map is null until it does. During
 * Initialize, each alias whose target command is present is copied into the command table under
 * the alias name, so alias lookups return the target's details. WMI class lists are built lazily
 * for each namespace and cached as ready-made completion items. Two small data classes follow: one
 * forwards a lexical pattern group's token properties but holds its own replaceable highlighting
 * style, and the other pairs a function declaration token with its argument text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Quest.PowerGUI.Engine.Shared;
using System.Management;
using ActiproSoftware.SyntaxEditor;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
	/// <summary>
    /// Represents a factory for PowerShell commands.
    /// This is a staic factory - the only way to instantiate it is to initialize it with cmdlets info by calling the Initialize method.
    /// All properties are static. Before accessing them, you must call the Initialize method.
	/// </summary>
	internal class PSCommandFactory
	{
		#region Standard Engine stuff (initialize, get), not editable Properties and fields

        /// <summary>
        /// Holds every command passed to Initialize plus one copy per resolved built-in alias; it
        /// uses InvariantCultureIgnoreCase, so "get-childitem" and "Get-ChildItem" reach the same
        /// entry.
        /// </summary>
        static Dictionary<string, MonadCommandInfo> _monadCommandInfoCollection;
        /// <summary>
        /// Stored as the caller's own dictionary reference; LoadedTypes replaces it with an empty
        /// dictionary if Initialize was given null.
        /// </summary>
        static Dictionary<string, Type> _loadedTypes;
        /// <summary>
        /// Keys are variable names including the leading "$", and values are description strings
        /// read from the resources.
        /// </summary>
        static NameValueCollection _psAutoVariablesList;
        static NameValueCollection _psCommonParamsDescriptions;
        static NameValueCollection _psOperatorsList;
        /// <summary>
        /// Keys are alias names and values are the cmdlet names they resolve to; Initialize reads
        /// this to add alias entries to the command table.
        /// </summary>
        static NameValueCollection _psBuiltInAliasesList;
        static List<string> _shortTypesAliasesList;
        /// <summary>
        /// Namespace name to collector, taken from the caller at Initialize; both WMI item methods
        /// read it, so they need Initialize to have run first.
        /// </summary>
        static IDictionary<string, WMICollector> mWMINameSpaces;
        //dictionary object cointains cached items, built up at the time they are requested
        static Dictionary<string, IntelliPromptMemberListItem[]> mWMINameISenseItems;
        /// <summary>
        /// Becomes true only on the last step of Initialize, so it stays false if any earlier step
        /// throws.
        /// </summary>
        static bool _initialized;
        public static IList<WMIClass> _wmiClassesCache;

        #region standard init/access

        /// <summary>
        /// Builds every table from scratch each time it is called, so a second call discards
        /// earlier commands and cached WMI items. Commands are added first, the static lists next,
        /// then alias copies, which need both the command table and the alias list, and the WMI
        /// state last.
        /// </summary>
        internal static void Initialize(Collection<MonadCommandInfo> allCommandsCollection, Dictionary<string, Type> loadedTypes, IDictionary<string, WMICollector> WMINameSpaces)
        {
            _monadCommandInfoCollection = new Dictionary<string, MonadCommandInfo>(StringComparer.InvariantCultureIgnoreCase);
            foreach (MonadCommandInfo mci in allCommandsCollection)
            {
                // Dictionary.Add throws ArgumentException when two commands share a name, ignoring
                // case, which stops Initialize before the flag is set.
                _monadCommandInfoCollection.Add(mci.Name, mci);
            }
            _loadedTypes = loadedTypes;

            // These lists must be filled before the alias pass below, which walks
            // _psBuiltInAliasesList.
            _psAutoVariablesList = FillAutomaticVariablesList();
            _psCommonParamsDescriptions = FillCommonParamsDescriptionsList();
            _psOperatorsList = FillOperatorsList();
            _shortTypesAliasesList = FillTypeShortAliases();
            _psBuiltInAliasesList = FillBuiltInAliasesList();
            
            // With no commands, GetCommand could resolve no alias, so the alias pass is skipped.
            if (allCommandsCollection.Count > 0)
            {
                foreach (string s in _psBuiltInAliasesList.Keys)
                {
                    // Each alias is added once with a single value, so the indexer returns one
                    // plain cmdlet name rather than a comma-joined list.
                    string cmdlet = _psBuiltInAliasesList[s];
                    // An alias whose cmdlet is absent from the passed collection gets no entry, so
                    // GetCommand returns null for it.
                    MonadCommandInfo source = GetCommand(cmdlet);
                    if (source != null)
                    {
                        // The copy keeps the source's built-in flag, snap-in, synopsis and
                        // parameters but carries the alias as its name; for example, "ls" yields
                        // an entry named "ls" that describes Get-ChildItem.
                        MonadCommandInfo aliasCopy = new MonadCommandInfo(source.BuiltIn, s, source.SnapInName, source.Synopsis, source.Parameters);
                        // Add throws if the passed collection already held a command with the
                        // alias's name, compared without case.
                        _monadCommandInfoCollection.Add(s, aliasCopy);
                    }
                }
            }
            mWMINameSpaces = WMINameSpaces;
            // A fresh cache on every Initialize keeps class items from an earlier namespace map
            // from being served.
            mWMINameISenseItems = new Dictionary<string, IntelliPromptMemberListItem[]>();
            InitWmi();
            _initialized = true;
        }

        /// <summary>
        /// The setter changes only the flag and leaves the tables as they are, so setting it true
        /// does not make the accessors usable.
        /// </summary>
        public static bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }

        /// <summary>
        /// Lower-case type shortcut names that scripts can write in brackets, such as "int" in
        /// [int].
        /// </summary>
        private static List<string> FillTypeShortAliases()
        {
            List<string> res = new List<string>();
            res.Add("datetime");
            res.Add("int");
            res.Add("long");
            res.Add("string");
            res.Add("char");
            res.Add("bool");
            res.Add("byte");
            res.Add("double");
            res.Add("decimal");
            res.Add("float");
            res.Add("single");
            res.Add("regex");
            res.Add("array");
            res.Add("xml");
            res.Add("scriptblock");
            res.Add("switch");
            res.Add("hashtable");
            res.Add("type");
            res.Add("ref");
            res.Add("psobject");
            res.Add("wmi");
            res.Add("wmisearcher");
            res.Add("wmiclass");
            res.Add("adsi");
            return res;
        }


        /// <summary>
        /// Returns a new list on each call, so callers may change it without altering the stored
        /// list.
        /// </summary>
        public static List<string> ShortTypes
        {
            get
            {
                List<string> res = new List<string>();
                foreach (string shortType in _shortTypesAliasesList)
                {
                    res.Add(shortType);
                }
                return res;
            }
        }

        /// <summary>
        /// Lists only the built-in alias names, such as "dir" or "%", in the order they were added,
        /// not their target cmdlets.
        /// </summary>
        public static List<string> Aliases
        {
            get
            {
                List<string> res = new List<string>();
                foreach (string alias in _psBuiltInAliasesList.Keys)
                {
                    res.Add(alias);
                }
                return res;
            }
        }

        /// <summary>
        /// Returns null for a null or empty name and for an unknown name instead of throwing; the
        /// match ignores case, and an alias name returns its copied entry.
        /// </summary>
        public static MonadCommandInfo GetCommand(string name)
        {
            MonadCommandInfo res = null;
            if (!string.IsNullOrEmpty(name) && _monadCommandInfoCollection.ContainsKey(name))
            {
                return _monadCommandInfoCollection[name];
            }
            return res;
        }

        /// <summary>
        /// Builds a new collection on each call, including the alias copies, in the dictionary's
        /// enumeration order.
        /// </summary>
        public static Collection<MonadCommandInfo> AllCommands
        {
            get 
            {
                Collection<MonadCommandInfo> res = new Collection<MonadCommandInfo>();
                foreach (MonadCommandInfo mc in _monadCommandInfoCollection.Values)
                {
                    // Entries whose name begins with "$" are left out of this list.
                    if (!mc.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                    {
                        res.Add(mc);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Creates the empty dictionary lazily, so callers never get null here even before
        /// Initialize.
        /// </summary>
        public static Dictionary<string, Type> LoadedTypes
        {
            get
            {
                if (_loadedTypes == null)
                {
                    _loadedTypes = new Dictionary<string, Type>();
                }
                return _loadedTypes;
            }
        }


        /// <summary>
        /// This and the next two accessors return the stored collections themselves, so changes
        /// made by a caller are seen by every later caller.
        /// </summary>
        public static NameValueCollection CommonParamsDescriptions
        {
            get { return _psCommonParamsDescriptions; }
        }

        public static NameValueCollection AutoVariables
        {
            get { return _psAutoVariablesList; }
        }

        public static NameValueCollection Operators
        {
            get { return _psOperatorsList; }
        }

        #endregion

        public static void InitWmi() { }

        /// <summary>
        /// A null or empty namespace falls back to ROOT\CIMV2. A cached array is returned at once;
        /// otherwise the namespace's collector is asked for its classes, and the filtered names are
        /// turned into items and cached. A namespace missing from the map yields an empty array
        /// that is not cached, so the map is checked again on the next call.
        /// </summary>
        public static IntelliPromptMemberListItem[] GetWMIClassesItems(string forNamespace)
        {
            if (String.IsNullOrEmpty(forNamespace))
                forNamespace = "ROOT\\CIMV2";
            if (mWMINameISenseItems.ContainsKey(forNamespace))
            {
                return mWMINameISenseItems[forNamespace];
            }
            else
            {
                if (mWMINameSpaces.ContainsKey(forNamespace))
                {
                    WMICollector wmi = mWMINameSpaces[forNamespace];
                    // This collector query runs only on a cache miss, once per namespace key as
                    // written.
                    IList<WMIClass> classes = wmi.GetWMIClasses();
                    // Index into res, kept in step with the list of filtered names.
                    int i = 0;
                    List<string> cl = new List<string>();
                    foreach (WMIClass wm in classes)
                    {
                        // Names beginning with two underscores are dropped; for example,
                        // "__SystemClass" is skipped while "Win32_Process" is kept.
                        if (!wm.Name.StartsWith("__"))
                        {
                            cl.Add(wm.Name);
                        }
                    }
                    // Sized after filtering, so every slot gets filled and none is left null.
                    IntelliPromptMemberListItem[] res = new IntelliPromptMemberListItem[cl.Count];
                    foreach (string s in cl)
                    {
                        res[i] = new IntelliPromptMemberListItem(s, 54);
                        i++;
                    }
                    // Later calls return this same array instance, so any change a caller makes to
                    // it shows up for every caller.
                    mWMINameISenseItems.Add(forNamespace, res);
                    return res;
                }
                return new IntelliPromptMemberListItem[0];
            }
        }

        /// <summary>
        /// Builds a new array on each call, with one item per namespace key in the map's
        /// enumeration order; nothing is cached, and it needs Initialize to have set the map.
        /// </summary>
        public static IntelliPromptMemberListItem[] GetWMINameSpaceItems()
        {
            IntelliPromptMemberListItem[] res = new IntelliPromptMemberListItem[mWMINameSpaces.Count];
            int i = 0;
            foreach (string s in mWMINameSpaces.Keys)
            {
                res[i] = new IntelliPromptMemberListItem(s, 22);
                i++;
            }
            return res;
        }

        private static IList<WMIClass> GetWmiClasses(string wmiMamespace)
        {
            IList<WMIClass> res = new List<WMIClass>(); ;
            try
            {
                string path = "\\\\.\\" + wmiMamespace;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ManagementScope(path), new WqlObjectQuery("select * from meta_class"), null);
                foreach (ManagementClass wmiClass in searcher.Get())
                {
                    res.Add(new WMIClass(wmiClass));
                }
            }
            catch { }
            return res;
        }

        #region standard lists

        /// <summary>
        /// Maps each alias to one cmdlet, and several aliases share a target; for example, "gci",
        /// "ls" and "dir" all map to Get-ChildItem. NameValueCollection compares keys without case,
        /// so adding an existing alias again would join both values with a comma, and GetCommand
        /// would find no cmdlet by that joined name.
        /// </summary>
        private static NameValueCollection FillBuiltInAliasesList()
        {
            NameValueCollection _psBuiltInAliases = new NameValueCollection();
            _psBuiltInAliases.Add("ac", "Add-Content");
            _psBuiltInAliases.Add("asnp", "Add-PSSnapin");
            _psBuiltInAliases.Add("clc", "Clear-Content");
            _psBuiltInAliases.Add("cli", "Clear-Item");
            _psBuiltInAliases.Add("clp", "Clear-ItemProperty");
            _psBuiltInAliases.Add("clv", "Clear-Variable");
            _psBuiltInAliases.Add("cpi", "Copy-Item");
            _psBuiltInAliases.Add("cpp", "Copy-ItemProperty");
            _psBuiltInAliases.Add("cvpa", "Convert-Path");
            _psBuiltInAliases.Add("diff", "Compare-Object");
            _psBuiltInAliases.Add("epal", "Export-Alias");
            _psBuiltInAliases.Add("epcsv", "Export-Csv");
            _psBuiltInAliases.Add("fc", "Format-Custom");
            _psBuiltInAliases.Add("fl", "Format-List");
            _psBuiltInAliases.Add("foreach", "ForEach-Object");
            _psBuiltInAliases.Add("%", "ForEach-Object");
            _psBuiltInAliases.Add("ft", "Format-Table");
            _psBuiltInAliases.Add("fw", "Format-Wide");
            _psBuiltInAliases.Add("gal", "Get-Alias");
            _psBuiltInAliases.Add("gc", "Get-Content");
            _psBuiltInAliases.Add("gci", "Get-ChildItem");
            _psBuiltInAliases.Add("gcm", "Get-Command");
            _psBuiltInAliases.Add("gdr", "Get-PSDrive");
            _psBuiltInAliases.Add("ghy", "Get-History");
            _psBuiltInAliases.Add("gi", "Get-Item");
            _psBuiltInAliases.Add("gl", "Get-Location");
            _psBuiltInAliases.Add("gm", "Get-Member");
            _psBuiltInAliases.Add("gp", "Get-ItemProperty");
            _psBuiltInAliases.Add("gps", "Get-Process");
            _psBuiltInAliases.Add("group", "Group-Object");
            _psBuiltInAliases.Add("gsv", "Get-Service");
            _psBuiltInAliases.Add("gsnp", "Get-PSSnapin");
            _psBuiltInAliases.Add("gu", "Get-Unique");
            _psBuiltInAliases.Add("gv", "Get-Variable");
            _psBuiltInAliases.Add("gwmi", "Get-WmiObject");
            _psBuiltInAliases.Add("iex", "Invoke-Expression");
            _psBuiltInAliases.Add("ihy", "Invoke-History");
            _psBuiltInAliases.Add("ii", "Invoke-Item");
            _psBuiltInAliases.Add("ipal", "Import-Alias");
            _psBuiltInAliases.Add("ipcsv", "Import-Csv");
            _psBuiltInAliases.Add("mi", "Move-Item");
            _psBuiltInAliases.Add("mp", "Move-ItemProperty");
            _psBuiltInAliases.Add("nal", "New-Alias");
            _psBuiltInAliases.Add("ndr", "New-PSDrive");
            _psBuiltInAliases.Add("ni", "New-Item");
            _psBuiltInAliases.Add("nv", "New-Variable");
            _psBuiltInAliases.Add("oh", "Out-Host");
            _psBuiltInAliases.Add("rdr", "Remove-PSDrive");
            _psBuiltInAliases.Add("ri", "Remove-Item");
            _psBuiltInAliases.Add("rni", "Rename-Item");
            _psBuiltInAliases.Add("rnp", "Rename-ItemProperty");
            _psBuiltInAliases.Add("rp", "Remove-ItemProperty");
            _psBuiltInAliases.Add("rsnp", "Remove-PSSnapin");
            _psBuiltInAliases.Add("rv", "Remove-Variable");
            _psBuiltInAliases.Add("rvpa", "Resolve-Path");
            _psBuiltInAliases.Add("sal", "Set-Alias");
            _psBuiltInAliases.Add("sasv", "Start-Service");
            _psBuiltInAliases.Add("sc", "Set-Content");
            _psBuiltInAliases.Add("select", "Select-Object");
            _psBuiltInAliases.Add("si", "Set-Item");
            _psBuiltInAliases.Add("sl", "Set-Location");
            _psBuiltInAliases.Add("sleep", "Start-Sleep");
            _psBuiltInAliases.Add("sort", "Sort-Object");
            _psBuiltInAliases.Add("sp", "Set-ItemProperty");
            _psBuiltInAliases.Add("spps", "Stop-Process");
            _psBuiltInAliases.Add("spsv", "Stop-Service");
            _psBuiltInAliases.Add("sv", "Set-Variable");
            _psBuiltInAliases.Add("tee", "Tee-Object");
            _psBuiltInAliases.Add("where", "Where-Object");
            _psBuiltInAliases.Add("?", "Where-Object");
            _psBuiltInAliases.Add("write", "Write-Output");
            _psBuiltInAliases.Add("cat", "Get-Content");
            _psBuiltInAliases.Add("cd", "Set-Location");
            _psBuiltInAliases.Add("clear", "Clear-Host");
            _psBuiltInAliases.Add("cp", "Copy-Item");
            _psBuiltInAliases.Add("h", "Get-History");
            _psBuiltInAliases.Add("history", "Get-History");
            _psBuiltInAliases.Add("kill", "Stop-Process");
            _psBuiltInAliases.Add("lp", "Out-Printer");
            _psBuiltInAliases.Add("ls", "Get-ChildItem");
            _psBuiltInAliases.Add("mount", "New-PSDrive");
            _psBuiltInAliases.Add("mv", "Move-Item");
            _psBuiltInAliases.Add("popd", "Pop-Location");
            _psBuiltInAliases.Add("ps", "Get-Process");
            _psBuiltInAliases.Add("pushd", "Push-Location");
            _psBuiltInAliases.Add("pwd", "Get-Location");
            _psBuiltInAliases.Add("r", "Invoke-History");
            _psBuiltInAliases.Add("rm", "Remove-Item");
            _psBuiltInAliases.Add("rmdir", "Remove-Item");
            _psBuiltInAliases.Add("echo", "Write-Output");
            _psBuiltInAliases.Add("cls", "Clear-Host");
            _psBuiltInAliases.Add("chdir", "Set-Location");
            _psBuiltInAliases.Add("copy", "Copy-Item");
            _psBuiltInAliases.Add("del", "Remove-Item");
            _psBuiltInAliases.Add("dir", "Get-ChildItem");
            _psBuiltInAliases.Add("erase", "Remove-Item");
            _psBuiltInAliases.Add("move", "Move-Item");
            _psBuiltInAliases.Add("rd", "Remove-Item");
            _psBuiltInAliases.Add("ren", "Rename-Item");
            _psBuiltInAliases.Add("set", "Set-Variable");
            _psBuiltInAliases.Add("type", "Get-Content");
            return _psBuiltInAliases;
        }

        /// <summary>
        /// Keys are the common parameter names without a leading dash, and each value is its
        /// description from the resources.
        /// </summary>
        private static NameValueCollection FillCommonParamsDescriptionsList()
        {
            NameValueCollection _psCommonParamsDescriptions = new NameValueCollection();
            _psCommonParamsDescriptions.Add("Verbose", Properties.Resources.PS_COMMON_PARAMS_Verbose);
            _psCommonParamsDescriptions.Add("Debug", Properties.Resources.PS_COMMON_PARAMS_Debug);
            _psCommonParamsDescriptions.Add("ErrorAction", Properties.Resources.PS_COMMON_PARAMS_ErrorAction);
            _psCommonParamsDescriptions.Add("ErrorVariable", Properties.Resources.PS_COMMON_PARAMS_ErrorVariable);
            _psCommonParamsDescriptions.Add("OutVariable", Properties.Resources.PS_COMMON_PARAMS_OutVariable);
            _psCommonParamsDescriptions.Add("OutBuffer", Properties.Resources.PS_COMMON_PARAMS_OutBuffer);
            _psCommonParamsDescriptions.Add("WhatIf", Properties.Resources.PS_COMMON_PARAMS_WhatIf);
            _psCommonParamsDescriptions.Add("Confirm", Properties.Resources.PS_COMMON_PARAMS_Confirm);
            return _psCommonParamsDescriptions;
        }

        /// <summary>
        /// Keys keep the leading "$" as a script would write it, and each value is its description
        /// text from the resources.
        /// </summary>
        private static NameValueCollection FillAutomaticVariablesList()
        {
            NameValueCollection automaticVariables = new NameValueCollection();
            automaticVariables.Add("$Args", Properties.Resources.PS_AUTO_VAR_Args);
            automaticVariables.Add("$DebugPreference", Properties.Resources.PS_AUTO_VAR_DebugPreference);
            automaticVariables.Add("$Error", Properties.Resources.PS_AUTO_VAR_Error);
            automaticVariables.Add("$ErrorActionPreference", Properties.Resources.PS_AUTO_VAR_ErrorActionPreference);
            automaticVariables.Add("$foreach", Properties.Resources.PS_AUTO_VAR_foreach);
            automaticVariables.Add("$Home", Properties.Resources.PS_AUTO_VAR_Home);
            automaticVariables.Add("$Input", Properties.Resources.PS_AUTO_VAR_Input);
            automaticVariables.Add("$LASTEXITCODE", Properties.Resources.PS_AUTO_VAR_LASTEXITCODE);
            automaticVariables.Add("$MaximumAliasCount", Properties.Resources.PS_AUTO_VAR_MaximumAliasCount);
            automaticVariables.Add("$MaximumDriveCount", Properties.Resources.PS_AUTO_VAR_MaximumDriveCount);
            automaticVariables.Add("$MaximumFunctionCount", Properties.Resources.PS_AUTO_VAR_MaximumFunctionCount);
            automaticVariables.Add("$MaximumHistoryCount", Properties.Resources.PS_AUTO_VAR_MaximumHistoryCount);
            automaticVariables.Add("$MaximumVariableCount", Properties.Resources.PS_AUTO_VAR_MaximumVariableCount);
            automaticVariables.Add("$PsHome", Properties.Resources.PS_AUTO_VAR_PsHome);
            automaticVariables.Add("$Host", Properties.Resources.PS_AUTO_VAR_Host);
            automaticVariables.Add("$OFS", Properties.Resources.PS_AUTO_VAR_OFS);
            automaticVariables.Add("$ReportErrorShowExceptionClass", Properties.Resources.PS_AUTO_VAR_ReportErrorShowExceptionClass);
            automaticVariables.Add("$ReportErrorShowInnerException", Properties.Resources.PS_AUTO_VAR_ReportErrorShowInnerException);
            automaticVariables.Add("$ReportErrorShowSource", Properties.Resources.PS_AUTO_VAR_ReportErrorShowSource);
            automaticVariables.Add("$ReportErrorShowStackTrace", Properties.Resources.PS_AUTO_VAR_ReportErrorShowStackTrace);
            automaticVariables.Add("$ShouldProcessPreference", Properties.Resources.PS_AUTO_VAR_ShouldProcessPreference);
            automaticVariables.Add("$ShouldProcessReturnPreference", Properties.Resources.PS_AUTO_VAR_ShouldProcessReturnPreference);
            automaticVariables.Add("$StackTrace", Properties.Resources.PS_AUTO_VAR_StackTrace);
            automaticVariables.Add("$VerbosePreference", Properties.Resources.PS_AUTO_VAR_VerbosePreference);
            automaticVariables.Add("$WarningPreference", Properties.Resources.PS_AUTO_VAR_WarningPreference);
            return automaticVariables;
        }


        /// <summary>
        /// Keys keep the leading dash; comparison operators appear in plain, "i"-prefixed and
        /// "c"-prefixed forms, such as -eq, -ieq and -ceq, each with its own resource description.
        /// </summary>
        private static NameValueCollection FillOperatorsList()
        {
            NameValueCollection ops = new NameValueCollection();
            ops.Add("-eq", Properties.Resources.PS_OPERATOR_eq);
            ops.Add("-ne", Properties.Resources.PS_OPERATOR_ne);
            ops.Add("-lt", Properties.Resources.PS_OPERATOR_lt);
            ops.Add("-le", Properties.Resources.PS_OPERATOR_le);
            ops.Add("-gt", Properties.Resources.PS_OPERATOR_gt);
            ops.Add("-ge", Properties.Resources.PS_OPERATOR_ge);
            ops.Add("-like", Properties.Resources.PS_OPERATOR_like);
            ops.Add("-notlike", Properties.Resources.PS_OPERATOR_notlike);
            ops.Add("-match", Properties.Resources.PS_OPERATOR_match);
            ops.Add("-notmatch", Properties.Resources.PS_OPERATOR_notmatch);
            ops.Add("-replace", Properties.Resources.PS_OPERATOR_replace);
            ops.Add("-contains", Properties.Resources.PS_OPERATOR_contains);
            ops.Add("-notcontains", Properties.Resources.PS_OPERATOR_notcontains);
            ops.Add("-ieq", Properties.Resources.PS_OPERATOR_ieq);
            ops.Add("-ine", Properties.Resources.PS_OPERATOR_ine);
            ops.Add("-ige", Properties.Resources.PS_OPERATOR_ige);
            ops.Add("-igt", Properties.Resources.PS_OPERATOR_igt);
            ops.Add("-ile", Properties.Resources.PS_OPERATOR_ile);
            ops.Add("-ilt", Properties.Resources.PS_OPERATOR_ilt);
            ops.Add("-ilike", Properties.Resources.PS_OPERATOR_ilike);
            ops.Add("-inotlike", Properties.Resources.PS_OPERATOR_inotlike);
            ops.Add("-imatch", Properties.Resources.PS_OPERATOR_imatch);
            ops.Add("-inotmatch", Properties.Resources.PS_OPERATOR_inotmatch);
            ops.Add("-ireplace", Properties.Resources.PS_OPERATOR_ireplace);
            ops.Add("-icontains", Properties.Resources.PS_OPERATOR_icontains);
            ops.Add("-inotcontains", Properties.Resources.PS_OPERATOR_inotcontains);
            ops.Add("-ceq", Properties.Resources.PS_OPERATOR_ceq);
            ops.Add("-cne", Properties.Resources.PS_OPERATOR_cne);
            ops.Add("-cge", Properties.Resources.PS_OPERATOR_cge);
            ops.Add("-cgt", Properties.Resources.PS_OPERATOR_cgt);
            ops.Add("-clt", Properties.Resources.PS_OPERATOR_clt);
            ops.Add("-cle", Properties.Resources.PS_OPERATOR_cle);
            ops.Add("-clike", Properties.Resources.PS_OPERATOR_clike);
            ops.Add("-cnotlike", Properties.Resources.PS_OPERATOR_cnotlike);
            ops.Add("-cmatch", Properties.Resources.PS_OPERATOR_cmatch);
            ops.Add("-cnotmatch", Properties.Resources.PS_OPERATOR_cnotmatch);
            ops.Add("-creplace", Properties.Resources.PS_OPERATOR_creplace);
            ops.Add("-ccontains", Properties.Resources.PS_OPERATOR_ccontains);
            ops.Add("-cnotcontains", Properties.Resources.PS_OPERATOR_cnotcontains);
            ops.Add("-is", Properties.Resources.PS_OPERATOR_is);
            ops.Add("-isnot", Properties.Resources.PS_OPERATOR_isnot);
            ops.Add("-as", Properties.Resources.PS_OPERATOR_as);
            ops.Add("-and", Properties.Resources.PS_OPERATOR_and);
            ops.Add("-or", Properties.Resources.PS_OPERATOR_or);
            ops.Add("-band", Properties.Resources.PS_OPERATOR_band);
            ops.Add("-bor", Properties.Resources.PS_OPERATOR_bor);
            ops.Add("-f", Properties.Resources.PS_OPERATOR_f);
            ops.Add("-not", Properties.Resources.PS_OPERATOR_not);
            ops.Add("-bnot", Properties.Resources.PS_OPERATOR_bnot);
            return ops;
        }

        #endregion

		#endregion		
	}

    /// <summary>
    /// Dynamic SyntaxLanguage uses it.
    /// Generated for each pattern in Patterns collection with IdentifiersTokenPatterns="0".
    /// Was introduced because in ToolTipManager.Show(Token token) only the HighlightingStyle property is used 
    /// to get tooltip text of HighlightingStyle Key Property.
    /// </summary>
    internal class LexicalParseData : ITokenLexicalParseData
    {
        /// <summary>
        /// The group this token data reads its lexical properties from; every property except
        /// HighlightingStyle is read from it at call time.
        /// </summary>
        ActiproSoftware.SyntaxEditor.Addons.Dynamic.LexicalPatternGroup _fromGroup;
        HighlightingStyle _highlightingStyle;

        /// <summary>
        /// The style is read once here, so replacing the group's style later does not change this
        /// instance, and setting this instance's style does not change the group.
        /// </summary>
        public LexicalParseData(ActiproSoftware.SyntaxEditor.Addons.Dynamic.LexicalPatternGroup fromGroup)
        {
            _fromGroup = fromGroup;
            _highlightingStyle = fromGroup.HighlightingStyle;
        }

        /// <summary>
        /// Settable, so one token's data can carry a different style than the group shared by all
        /// tokens of that pattern.
        /// </summary>
        public HighlightingStyle HighlightingStyle
        {
            get { return _highlightingStyle; }
            set { _highlightingStyle = value; }
        }

        /// <summary>
        /// This and the other read-only properties forward to the group on each access, so they
        /// track its current values.
        /// </summary>
        public bool IsContentDivider
        {
            get { return _fromGroup.IsContentDivider; }
        }

        public bool IsWhitespace
        {
            get { return _fromGroup.IsWhitespace; }
        }

        public SyntaxLanguage Language
        {
            // The language is reached through the group's lexical state rather than held directly.
            get { return _fromGroup.LexicalState.Language; }
        }

        public ILexicalScope LexicalScope
        {
            get { return _fromGroup.LexicalScope; }
        }

        public ILexicalState LexicalState
        {
            get { return _fromGroup.LexicalState; }
        }

        public int TokenID
        {
            get { return _fromGroup.TokenID; }
        }
        
        public string TokenKey
        {
            get { return _fromGroup.TokenKey; }
        }
    }

    
    /// <summary>
    /// Both values are fixed at construction and have no setters, so an instance always describes
    /// the same declaration token and argument text.
    /// </summary>
    internal class FunctionDeclarationData
    {
        IToken _token;
        string _argumentsLine;

        public FunctionDeclarationData(IToken funcDeclarationToken, string argumentsLine)
        {
            _token = funcDeclarationToken;
            _argumentsLine = argumentsLine;
        }

        public IToken Token
        {
            get { return _token; }
        }

        public string ArgumentsLine
        {
            get { return _argumentsLine; }
        }
    }
}
