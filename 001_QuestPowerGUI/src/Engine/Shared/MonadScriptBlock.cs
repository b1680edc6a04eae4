/*
 * Wraps PowerShell script text and derives a collection of MonadCommandParameter objects from it.
 * The text comes from the public constructor or, in subclasses, is computed and stored through the
 * protected Script setter. Parameters is parsed from the param( ... ) block on first access and
 * cached in a protected field that subclasses share. The + operator chains two blocks into a
 * pipeline, and GetParameters renders parameters back into command-line form.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Quest.PowerGUI.Engine.Shared
{
    [Serializable]
    public class MonadScriptBlock : ICloneable
    {
        private string m_Script;

        protected Collection<MonadCommandParameter> m_Parameters;

        protected MonadScriptBlock()
            : base()
        {
        }

        public MonadScriptBlock(string script)
            : this()
        {
            if (string.IsNullOrEmpty(script))
            {
                throw new ArgumentNullException();
            }
            this.Script = script;
        }

        #region Repeated Code

        /// <summary>
        /// Static Override of Function overloads the addition operator to be used by subsequent statements
        /// </summary>
        /// <param name="sb1">Script block object which contains first Chunk of data</param>
        /// <param name="sb2">Script Block object which contains second Chunk of data</param>
        /// <returns>script block object after concatenation</returns>
        public static MonadScriptBlock operator +(MonadScriptBlock sb1, MonadScriptBlock sb2)
        {
            // A null operand yields a clone of the other operand, so the result is never the same
            // instance as an input. Clone is virtual, so a derived type stays derived.
            if (sb1 == null && sb2 != null)
            {
                return (MonadScriptBlock)sb2.Clone();
            }

            if (sb2 == null && sb1 != null)
            {
                return (MonadScriptBlock)sb1.Clone();
            }

            if (sb1 == null && sb2 == null)
            {
                return null;
            }

            // Both operands become text through ToString, which returns Script; for example,
            // "Get-Process" and "Sort-Object Name" give "Get-Process | Sort-Object Name".
            return new MonadScriptBlock(string.Format("{0} | {1}", sb1, sb2));
        }

        /// <summary>
        /// Implicit implementation for the data in MonadScriptBlock to be converted to String.
        /// </summary>
        /// <param name="sb">MonadScript object</param>
        /// <returns>string value obtained by Conversion of MonadScript block</returns>
        public static implicit operator string(MonadScriptBlock sb)
        {
            if (sb == null)
            {
                throw new ArgumentNullException();
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>Parses specified script and create collection of parameters</summary>
        public virtual Collection<MonadCommandParameter> Parameters
        {
            get
            {
                if (m_Parameters == null)
                {
                    m_Parameters = ExtractParameters();
                }

                return m_Parameters;
            }
        }

        /// <summary>
        /// Gets the actual script.
        /// Script = verb + [parameters]
        /// </summary>        
        public virtual string Script
        {
            get
            {
                return m_Script;
            }
            protected set
            {
                m_Script = value;
            }
        }

        /// <summary>
        /// Decorate parameters
        /// </summary>
        public virtual string GetParameters()
        {
            // Concatenates each parameter's ToString, which yields " -Name Value", so Name=a and
            // Count=3 give " -Name a -Count 3". Reading Parameters here triggers parsing if it has
            // not run yet.
            var result = new System.Text.StringBuilder();

            foreach (var parameter in Parameters)
            {
                result.Append(parameter.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Gets the actual script.
        /// </summary>
        public override string ToString()
        {
            return Script;
        }

        /// <summary>
        /// Converts script to script block which can be passed to OnSelection or OnStart events
        /// </summary>
        /// <returns>script block variable</returns>
        public string AsVariable()
        {
            // Wraps the script in braces with a line break before the closing brace: "Get-Date"
            // becomes "{ Get-Date", a newline, then " }".
            return string.Format("{{ {0}{1} }}", ToString(), Environment.NewLine);
        }

        /// <summary>
        /// Always create and return new class instance
        /// </summary>
        public virtual object Clone()
        {
            // Copies only the text. The clone re-parses its own Parameters on first use, so edits
            // to this instance's collection are not carried over.
            return new MonadScriptBlock(Script);
        }

        /// <summary>Parses specified script and create collection of parameters</summary>
        private Collection<MonadCommandParameter> ExtractParameters()
        {
            var parameters = new Collection<MonadCommandParameter>();
            // Matches everything after the first "param(" to the end of the script, newlines
            // included. The match ignores case and allows spaces before the bracket.
            var regex = new Regex(@"(?<=(?:param\s*[(]))(.|\n)*", RegexOptions.IgnoreCase);
            var reParams = regex.Matches(Script);

            if (reParams.Count > 0)
            {
                if (reParams.Count != 1) 
                {
                    throw new InvalidOperationException();
                }

                // Scans for the bracket that closes param(: the counter rises on "(" and falls on
                // ")" outside quotes. The first time it drops below zero, the text before that
                // position is the parameter list. If the bracket never closes, tmp stays empty and
                // no parameters are returned.
                var rightBracket = 0;
                var inSingle = false;
                var inDouble = false;
                var tmp = string.Empty;

                for (var i = 0; i < reParams[0].Value.Length; i++)
                {
                    // A double or single quote flips its flag only while the other kind is not
                    // open, so a quote of one kind inside a string of the other kind counts as
                    // text.
                    if (reParams[0].Value[i] == '\"' && !inDouble)
                    {
                        inSingle = !inSingle;
                    }
                    if (reParams[0].Value[i] == '\'' && !inSingle)
                    {
                        inDouble = !inDouble;
                    }

                    if (reParams[0].Value[i] == '(' && !inSingle && !inDouble)
                    {
                        rightBracket++;
                    }

                    if (reParams[0].Value[i] == ')'  && !inSingle && !inDouble)
                    {
                        rightBracket--;
                    }

                    if (rightBracket < 0)
                    {
                        tmp = reParams[0].Value.Remove(i);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(tmp))
                {
                    // Splits the list at commas outside quoted values: an unquoted run, an
                    // optional quoted string, then the rest up to the next comma. For example,
                    // "[string]$Name = 'a,b', $Count" yields "[string]$Name = 'a,b'" and "
                    // $Count".
                    var regexParam = new Regex("([^\"\',])+((\"[^\"]*[\"])|(\'[^\']*[\']))?([^,])*");
                    for (var match = regexParam.Match(tmp); match.Success; match = match.NextMatch())
                    {
                        var parameterValue = match.Value.Trim();

                        var tmpString = parameterValue.Split(new char[] { '=' });

                        if (tmpString[0].Contains("$"))
                        {
                            var nameType = tmpString[0].Split(new char[] {'$'});
                            var type = string.Empty;
                            // The text after the last "$" is the name, so "[string]$Name " gives
                            // "Name". Anything before it is checked for a bracketed type.
                            var name = nameType[nameType.Length - 1].Trim();
                            var value = string.Empty;

                            if (!string.IsNullOrEmpty(name))
                            {
                                if (nameType.Length > 1 && !string.IsNullOrEmpty(nameType[0]))
                                {
                                    nameType[0] = nameType[0].Trim();

                                    // Only a "[...]" prefix longer than two characters counts as a
                                    // type, so "[string]" becomes "string". Anything else leaves
                                    // the type empty.
                                    if (nameType[0].Length > 2 && nameType[0][0] == '[' && nameType[0][nameType[0].Length - 1] == ']')
                                    {
                                        type = nameType[0].Remove(0, 1);
                                        type = type.Remove(type.Length - 1);
                                    }
                                }

                                if (tmpString.Length > 1)
                                {
                                    // Rejoins the pieces with "=" so a default that contains "="
                                    // survives: "$x = 'a=b'" gives the value " 'a=b'", with its
                                    // leading space kept.
                                    for (var j = 1; j < tmpString.Length; j++)
                                    {
                                        value += tmpString[j];
                                        if (j < tmpString.Length - 1)
                                        {
                                            value += '=';
                                        }
                                    }                                        
                                }

                                parameters.Add(new MonadCommandParameter(name, value, type));
                            }
                        }
                        else
                        { // parameter should start with $
                            // A segment whose declaration part has no "$" discards every parameter
                            // collected so far and returns an empty collection.
                            return new Collection<MonadCommandParameter>();
                        }
                    }
                }
            }
            
            return parameters;
        }
    }
}
