/*
 * Interprets parsed script blocks and command lists. ExecutionContext walks statements and
 * pipelines, passing each element's output list on as the next element's input. It binds arguments
 * to cmdlet properties or to script-block parameters, and runs each cmdlet through begin, process
 * (once, or once per input object) and end. Scope chains variable lookups from a call up to the
 * runspace's global dictionary, while assignments land in the current scope only.
 * LanguagePrimitives supplies the type-name lookup, conversions, truth tests and comparison
 * operators that the evaluator relies on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    /// <summary>
    /// Variables of a script block call: its parameters, $input and $_. The outermost scope is
    /// the runspace's global variables.
    /// </summary>
    internal sealed class Scope
    {
        public readonly ExecutionContext Context;
        public readonly Scope Parent;
        public readonly IList<object> Input;
        private readonly Dictionary<string, object> m_Vars;

        public Scope(ExecutionContext context, Scope parent, IList<object> input)
        {
            Context = context;
            Parent = parent;
            Input = input ?? new List<object>();
            m_Vars = parent == null ? context.Globals : new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public object Get(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "true": return true;
                case "false": return false;
                case "null": return null;
                // $input here is an array copied from the input list, unlike PowerShell, where
                // $input is an enumerator that can be read only once.
                case "input": return new List<object>(Input).ToArray();
            }
            object value;
            for (Scope s = this; s != null; s = s.Parent)
            {
                if (s.m_Vars.TryGetValue(name, out value))
                {
                    return value;
                }
            }
            return null;
        }

        public void Set(string name, object value)
        {
            m_Vars[name] = value;
        }
    }

    /// <summary>
    /// Runs parsed scripts and command lists on a runspace.
    /// </summary>
    internal sealed class ExecutionContext
    {
        /// <summary>
        /// Only these three aliases resolve in this stub, unlike PowerShell, which defines many
        /// more, such as ? and %.
        /// </summary>
        private static readonly Dictionary<string, string> s_Aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "where", "Where-Object" }, { "sort", "Sort-Object" }, { "select", "Select-Object" }
        };

        public readonly PSHost Host;
        public readonly Runspace Runspace;
        public readonly RunspaceConfiguration Configuration = new RunspaceConfiguration();
        public readonly Dictionary<string, object> Globals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ExecutionContext(Runspace runspace, PSHost host)
        {
            Runspace = runspace;
            Host = host;
        }

        public List<object> Run(ScriptBlock script, List<object> input)
        {
            return Execute(script.Body, new Scope(this, null, input));
        }

        /// <summary>
        /// The commands in a pipeline; the first gets the pipeline's input.
        /// </summary>
        public List<object> Run(CommandCollection commands, List<object> input)
        {
            Scope scope = new Scope(this, null, input);
            List<object> objects = input.Count > 0 ? input : null;
            foreach (Command c in commands)
            {
                List<Arg> args = new List<Arg>();
                foreach (CommandParameter p in c.Parameters)
                {
                    args.Add(new Arg { Name = p.Name, HasValue = true, Value = new Expr { Literal = p.Value } });
                }
                objects = RunCommand(c.CommandText, args, objects, scope);
            }
            return objects;
        }

        /// <summary>
        /// Runs a script block with $_ set to the given object, as a filter does.
        /// </summary>
        public object InvokeWithDollarUnder(ScriptBlock sb, object dollarUnder, Scope caller)
        {
            Scope scope = new Scope(this, caller, null);
            scope.Set("_", dollarUnder);
            List<object> output = Execute(sb.Body, scope);
            return Single(output);
        }

        private List<object> Execute(List<Statement> body, Scope scope)
        {
            List<object> output = new List<object>();
            foreach (Statement st in body)
            {
                if (st.Assign != null)
                {
                    List<Element> p = st.Pipeline;
                    object value = p.Count == 1 && p[0].Expression != null
                        ? Eval(p[0].Expression, scope)
                        : Single(RunPipeline(p, scope));
                    scope.Set(st.Assign, value);
                }
                else
                {
                    output.AddRange(RunPipeline(st.Pipeline, scope));
                }
            }
            return output;
        }

        private static object Single(List<object> list)
        {
            return list.Count == 0 ? null : list.Count == 1 ? list[0] : list.ToArray();
        }

        private List<object> RunPipeline(List<Element> elements, Scope scope)
        {
            List<object> objects = null;
            foreach (Element e in elements)
            {
                if (e.Expression != null)
                {
                    objects = new List<object>(LanguagePrimitives.Enumerate(Eval(e.Expression, scope)));
                }
                else if (e.CommandName != null)
                {
                    objects = RunCommand(e.CommandName, e.Args, objects, scope);
                }
                else
                {
                    object target = Eval(e.Target, scope);
                    ScriptBlock sb = LanguagePrimitives.Unwrap(target) as ScriptBlock;
                    objects = sb != null
                        ? InvokeScriptBlock(sb, e.Args, objects, scope)
                        : RunCommand(LanguagePrimitives.ToText(target), e.Args, objects, scope);
                }
            }
            return objects ?? new List<object>();
        }

        private List<object> InvokeScriptBlock(ScriptBlock sb, List<Arg> args, List<object> input, Scope caller)
        {
            Scope scope = new Scope(this, caller, input);
            List<object> positional = new List<object>();
            List<object> extra = new List<object>();
            HashSet<ParamDecl> bound = new HashSet<ParamDecl>();
            for (int i = 0; i < args.Count; i++)
            {
                Arg a = args[i];
                if (a.Name == null)
                {
                    positional.Add(Eval(a.Value, caller));
                    continue;
                }
                // The first declared parameter whose name starts with the given text wins, so an
                // ambiguous prefix binds silently here, unlike PowerShell, which rejects it.
                ParamDecl d = sb.Params.Find(x => x.Name.StartsWith(a.Name, StringComparison.OrdinalIgnoreCase));
                if (d == null)
                {
                    // A name the block does not declare goes to $args, as text.
                    extra.Add("-" + a.Name);
                    continue;
                }
                object value;
                if (a.HasValue) value = Eval(a.Value, caller);
                else if (IsSwitch(d.TypeName)) value = true;
                else if (i + 1 < args.Count && args[i + 1].Name == null) value = Eval(args[++i].Value, caller);
                else throw new ParameterBindingException(string.Format("Missing an argument for parameter '{0}'.", d.Name));
                Bind(scope, d, value);
                bound.Add(d);
            }
            foreach (ParamDecl d in sb.Params)
            {
                if (bound.Contains(d)) continue;
                if (positional.Count > 0)
                {
                    Bind(scope, d, positional[0]);
                    positional.RemoveAt(0);
                }
                else
                {
                    Bind(scope, d, d.Default != null ? Eval(d.Default, scope) : null);
                }
            }
            extra.AddRange(positional);
            scope.Set("args", extra.ToArray());
            return Execute(sb.Body, scope);
        }

        private static bool IsSwitch(string typeName)
        {
            return string.Equals(typeName, "switch", StringComparison.OrdinalIgnoreCase);
        }

        private static void Bind(Scope scope, ParamDecl d, object value)
        {
            scope.Set(d.Name, d.TypeName == null ? value : LanguagePrimitives.ConvertTo(value, LanguagePrimitives.ResolveType(d.TypeName)));
        }

        private CmdletInfo FindCmdlet(string name)
        {
            string full;
            if (s_Aliases.TryGetValue(name, out full)) name = full;
            foreach (CmdletInfo info in Configuration.Cmdlets)
            {
                if (string.Equals(info.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return info;
                }
            }
            throw new CommandNotFoundException(name);
        }

        /// <summary>
        /// Binds the arguments to the command's parameters (named, then positional), asks the host
        /// for missing mandatory ones, then runs the command once, or once per input object with
        /// its pipeline parameters bound.
        /// </summary>
        private List<object> RunCommand(string name, List<Arg> args, List<object> input, Scope scope)
        {
            CmdletInfo info = FindCmdlet(name);
            Cmdlet cmd = (Cmdlet)Activator.CreateInstance(info.ImplementingType);
            cmd.Context = this;
            cmd.Scope = scope;
            cmd.Output = new List<object>();
            // Only the first parameter set is used, unlike PowerShell, which chooses a set from
            // the arguments and pipeline input given.
            IList<CommandParameterInfo> parameters = info.ParameterSets[0].Parameters;
            HashSet<CommandParameterInfo> bound = new HashSet<CommandParameterInfo>();
            List<object> positional = new List<object>();
            for (int i = 0; i < args.Count; i++)
            {
                Arg a = args[i];
                if (a.Name == null)
                {
                    positional.Add(Eval(a.Value, scope));
                    continue;
                }
                CommandParameterInfo p = FindParameter(parameters, a.Name);
                object value;
                if (a.HasValue) value = Eval(a.Value, scope);
                else if (p.ParameterType == typeof(SwitchParameter)) value = true;
                else if (i + 1 < args.Count && args[i + 1].Name == null) value = Eval(args[++i].Value, scope);
                else throw new ParameterBindingException(string.Format("Missing an argument for parameter '{0}'.", p.Name));
                SetParameter(cmd, p, value, bound);
            }
            List<CommandParameterInfo> byPosition = new List<CommandParameterInfo>();
            foreach (CommandParameterInfo p in parameters)
            {
                if (p.Position != int.MinValue && !bound.Contains(p)) byPosition.Add(p);
            }
            byPosition.Sort((x, y) => x.Position.CompareTo(y.Position));
            for (int i = 0; i < positional.Count; i++)
            {
                if (i >= byPosition.Count)
                {
                    throw new ParameterBindingException(string.Format("A positional parameter cannot be found that accepts argument '{0}'.", positional[i]));
                }
                SetParameter(cmd, byPosition[i], positional[i], bound);
            }
            PromptForMissing(cmd, parameters, bound, input != null);

            cmd.DoBegin();
            if (input == null)
            {
                cmd.DoProcess();
            }
            else
            {
                foreach (object obj in input)
                {
                    foreach (CommandParameterInfo p in parameters)
                    {
                        if (bound.Contains(p)) continue;
                        if (p.ValueFromPipeline)
                        {
                            p.Property.SetValue(cmd, LanguagePrimitives.ConvertTo(obj, p.ParameterType), null);
                        }
                        else if (p.ValueFromPipelineByPropertyName)
                        {
                            PSPropertyInfo prop = PSObject.AsPSObject(obj).Properties[p.Name];
                            if (prop != null)
                            {
                                p.Property.SetValue(cmd, LanguagePrimitives.ConvertTo(prop.Value, p.ParameterType), null);
                            }
                        }
                    }
                    cmd.DoProcess();
                }
            }
            cmd.DoEnd();
            return cmd.Output;
        }

        private void PromptForMissing(Cmdlet cmd, IList<CommandParameterInfo> parameters, HashSet<CommandParameterInfo> bound, bool hasInput)
        {
            Collection<FieldDescription> fields = new Collection<FieldDescription>();
            List<CommandParameterInfo> missing = new List<CommandParameterInfo>();
            foreach (CommandParameterInfo p in parameters)
            {
                if (p.IsMandatory && !bound.Contains(p) && !(hasInput && (p.ValueFromPipeline || p.ValueFromPipelineByPropertyName)))
                {
                    FieldDescription f = new FieldDescription(p.Name);
                    f.HelpMessage = p.HelpMessage;
                    f.SetParameterType(p.ParameterType);
                    fields.Add(f);
                    missing.Add(p);
                }
            }
            if (missing.Count == 0)
            {
                return;
            }
            if (Host == null)
            {
                throw new ParameterBindingException(string.Format("Cannot process command because of one or more missing mandatory parameters: {0}.", missing[0].Name));
            }
            string command = CmdletInfo.NameOf(cmd.GetType());
            Dictionary<string, PSObject> answers = Host.UI.Prompt(null,
                string.Format("{0}: Supply values for the following parameters:", command), fields);
            foreach (CommandParameterInfo p in missing)
            {
                PSObject answer;
                if (answers == null || !answers.TryGetValue(p.Name, out answer))
                {
                    throw new ParameterBindingException(string.Format("Cannot process command because of one or more missing mandatory parameters: {0}.", p.Name));
                }
                SetParameter(cmd, p, answer, bound);
            }
        }

        private static CommandParameterInfo FindParameter(IList<CommandParameterInfo> parameters, string name)
        {
            CommandParameterInfo found = null;
            foreach (CommandParameterInfo p in parameters)
            {
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p;
                }
                if (p.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                {
                    if (found != null)
                    {
                        throw new ParameterBindingException(string.Format("Parameter cannot be processed because the parameter name '{0}' is ambiguous.", name));
                    }
                    found = p;
                }
            }
            if (found == null)
            {
                throw new ParameterBindingException(string.Format("A parameter cannot be found that matches parameter name '{0}'.", name));
            }
            return found;
        }

        private static void SetParameter(Cmdlet cmd, CommandParameterInfo p, object value, HashSet<CommandParameterInfo> bound)
        {
            p.Property.SetValue(cmd, LanguagePrimitives.ConvertTo(value, p.ParameterType), null);
            bound.Add(p);
        }

        private object Eval(Expr e, Scope scope)
        {
            if (e.Variable != null)
            {
                string[] parts = e.Variable.Split('.');
                object value = scope.Get(parts[0]);
                for (int i = 1; i < parts.Length && value != null; i++)
                {
                    PSPropertyInfo p = PSObject.AsPSObject(value).Properties[parts[i]];
                    value = p == null ? null : p.Value;
                }
                return value;
            }
            if (e.Block != null) return e.Block;
            if (e.Items != null) return e.Items.ConvertAll(x => Eval(x, scope)).ToArray();
            if (e.Pipeline != null) return Single(RunPipeline(e.Pipeline, scope));
            if (e.CastType != null) return LanguagePrimitives.ConvertTo(Eval(e.Left, scope), LanguagePrimitives.ResolveType(e.CastType));
            if (e.Operator == "-and") return LanguagePrimitives.IsTrue(Eval(e.Left, scope)) && LanguagePrimitives.IsTrue(Eval(e.Right, scope));
            if (e.Operator == "-or") return LanguagePrimitives.IsTrue(Eval(e.Left, scope)) || LanguagePrimitives.IsTrue(Eval(e.Right, scope));
            if (e.Operator != null) return LanguagePrimitives.CompareOp(e.Operator, Eval(e.Left, scope), Eval(e.Right, scope));
            return e.Literal;
        }
    }

    /// <summary>
    /// The engine's conversions and comparisons: case-insensitive, the right operand converted to
    /// the left one's type.
    /// </summary>
    internal static class LanguagePrimitives
    {
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "int", typeof(int) }, { "long", typeof(long) }, { "double", typeof(double) }, { "bool", typeof(bool) },
            { "string", typeof(string) }, { "char", typeof(char) }, { "datetime", typeof(DateTime) },
            { "switch", typeof(SwitchParameter) }, { "object", typeof(object) }, { "array", typeof(object[]) },
            { "scriptblock", typeof(ScriptBlock) }, { "securestring", typeof(System.Security.SecureString) },
            { "void", typeof(void) }
        };

        public static object Unwrap(object value)
        {
            PSObject ps = value as PSObject;
            return ps != null ? ps.BaseObject : value;
        }

        public static string ToText(object value)
        {
            value = Unwrap(value);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static Type ResolveType(string name)
        {
            if (name.EndsWith("[]"))
            {
                return ResolveType(name.Substring(0, name.Length - 2)).MakeArrayType();
            }
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            t = Type.GetType(name, false, true) ?? Type.GetType("System." + name, false, true);
            if (t != null) return t;
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name, false, true);
                if (t != null) return t;
            }
            throw new RuntimeException(string.Format("Unable to find type [{0}].", name));
        }

        public static IEnumerable<object> Enumerate(object value)
        {
            value = value is PSObject && Unwrap(value) is ICollection ? Unwrap(value) : value;
            if (value == null)
            {
                yield break;
            }
            IEnumerable e = value as IEnumerable;
            if (e == null || value is string || value is IDictionary)
            {
                yield return value;
                yield break;
            }
            foreach (object o in e)
            {
                yield return o;
            }
        }

        public static bool IsTrue(object value)
        {
            value = Unwrap(value);
            if (value == null) return false;
            if (value is bool) return (bool)value;
            if (value is SwitchParameter) return ((SwitchParameter)value).IsPresent;
            if (value is string) return ((string)value).Length > 0;
            // A collection is true when it has any item, unlike PowerShell, where a one-item array
            // takes that item's truth, so @(0) is false there.
            if (value is ICollection) return ((ICollection)value).Count > 0;
            if (value is IConvertible && value.GetType().IsPrimitive) return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            return true;
        }

        public static object ConvertTo(object value, Type type)
        {
            if (type == typeof(object) || type == typeof(PSObject))
            {
                return type == typeof(PSObject) && value != null ? PSObject.AsPSObject(value) : value;
            }
            value = Unwrap(value);
            if (type == typeof(void)) return null;
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(SwitchParameter)) return new SwitchParameter(IsTrue(value));
            if (type == typeof(bool)) return IsTrue(value);
            if (type.IsArray)
            {
                List<object> items = new List<object>(Enumerate(value));
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(ConvertTo(items[i], type.GetElementType()), i);
                }
                return array;
            }
            // An array becomes its type name through Convert.ToString here, unlike PowerShell,
            // which joins the items with spaces, so [string]@(1,2) gives "1 2" there.
            if (type == typeof(string)) return ToText(value);
            try
            {
                if (type.IsEnum) return Enum.Parse(type, ToText(value), true);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                throw new RuntimeException(string.Format("Cannot convert value \"{0}\" to type \"{1}\".", value, type.FullName), ex);
            }
            throw new RuntimeException(string.Format("Cannot convert value \"{0}\" to type \"{1}\".", value, type.FullName));
        }

        public static bool CompareOp(string op, object left, object right)
        {
            switch (op)
            {
                case "-like": return Like(ToText(left), ToText(right));
                case "-notlike": return !Like(ToText(left), ToText(right));
                case "-eq": return Compare(left, right) == 0;
                case "-ne": return Compare(left, right) != 0;
                case "-gt": return Compare(left, right) > 0;
                case "-ge": return Compare(left, right) >= 0;
                case "-lt": return Compare(left, right) < 0;
                // Any operator not listed above, -le included, is evaluated here as <=, unlike
                // PowerShell, where operators such as -match and -contains have meanings of their
                // own.
                default: return Compare(left, right) <= 0;
            }
        }

        public static bool Like(string text, string pattern)
        {
            // Only * and ? act as wildcards here and brackets match themselves, unlike
            // PowerShell's wildcard patterns, where [a-c] is a character set.
            string regex = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Null sorts first; text compares without case; otherwise the right value is converted
        /// to the left one's type.
        /// </summary>
        public static int Compare(object left, object right)
        {
            left = Unwrap(left);
            right = Unwrap(right);
            if (left == null || right == null)
            {
                return (left == null ? 0 : 1) - (right == null ? 0 : 1);
            }
            if (left is string)
            {
                return string.Compare((string)left, ToText(right), StringComparison.OrdinalIgnoreCase);
            }
            IComparable comparable = left as IComparable;
            if (comparable != null)
            {
                try
                {
                    return comparable.CompareTo(ConvertTo(right, left.GetType()));
                }
                catch (RuntimeException)
                {
                    return string.Compare(ToText(left), ToText(right), StringComparison.OrdinalIgnoreCase);
                }
            }
            return left.Equals(right) ? 0 : string.Compare(ToText(left), ToText(right), StringComparison.OrdinalIgnoreCase);
        }
    }
}
