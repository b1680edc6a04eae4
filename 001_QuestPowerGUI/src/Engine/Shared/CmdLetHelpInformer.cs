/*
 * Holds the parsed help of one cmdlet as a tree of read-only objects, and makes independent copies
 * of that tree. CmdLetHelpInformer is the root of the tree. It receives details, description
 * lines, syntax variants, parameters, input and return types, an alert set, examples and related
 * links through its constructor, and exposes them only through getters. The smaller Info classes
 * below are the nodes, and each stores its constructor arguments as given. Clone rebuilds every
 * node and list from the leaves up, sharing CloneParameters and CloneTypes between the syntax,
 * parameter, input and return branches, so a copy can be edited without touching the source.
 */
using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Pairs the title lines with the alert lines of a help topic. Both lists are stored by
    /// reference, so later changes to the caller's lists show through the getters.
    /// </summary>
    public class AlertSetInfo
    {
        private IList<string> m_Title;
        private IList<string> m_Alert;

        public AlertSetInfo(IList<string> title, IList<string> alert)
        {
            this.m_Title = title;
            this.m_Alert = alert;
        }

        public IList<string> Title
        {
            get
            {
                return this.m_Title;
            }
        }

        public IList<string> Alert
        {
            get
            {
                return this.m_Alert;
            }
        }

    }

    /// <summary>
    /// Root of the help tree. It has no setters, so after construction its content changes only if
    /// a caller mutates one of the returned lists.
    /// </summary>
    public class CmdLetHelpInformer : ICloneable
    {
        private DetailsInfo m_Details;
        private IList<string> m_Description;
        /// <summary>
        /// Each syntax item carries its own parameter list, separate from the cmdlet-wide list in
        /// m_Parameters.
        /// </summary>
        private IList<SyntaxItemInfo> m_Syntax;
        private IList<ParametersInfo> m_Parameters;
        /// <summary>
        /// Input types and return values share one node type, so CloneTypes serves both.
        /// </summary>
        private IList<InputReturnedTypeInfo> m_InputTypes;
        private IList<InputReturnedTypeInfo> m_ReturnValues;
        private AlertSetInfo m_AlertSet;
        private IList<ExampleInfo> m_Examples;
        private IList<NavigationLinkInfo> m_RelatedLinks;

        /// <summary>
        /// Stores every argument as given, without copying or null checks. Nulls are accepted here,
        /// but Clone expects some of them to be present.
        /// </summary>
        public CmdLetHelpInformer(DetailsInfo details, IList<string> description, IList<SyntaxItemInfo> syntax, IList<ParametersInfo> parameters, IList<InputReturnedTypeInfo> inputtypes, IList<InputReturnedTypeInfo> returnvalues, AlertSetInfo alertset, IList<ExampleInfo> examples, IList<NavigationLinkInfo> relatedlinks)
        {
            this.m_Details = details;
            this.m_Description = description;
            this.m_Syntax = syntax;
            this.m_Parameters = parameters;
            this.m_InputTypes = inputtypes;
            this.m_ReturnValues = returnvalues;
            this.m_AlertSet = alertset;
            this.m_Examples = examples;
            this.m_RelatedLinks = relatedlinks;
        }

        public DetailsInfo Details
        {
            get
            {
                return this.m_Details;
            }
        }

        public IList<string> Description
        {
            get
            {
                return this.m_Description;
            }
        }

        public IList<SyntaxItemInfo> Syntax
        {
            get
            {
                return this.m_Syntax;
            }
        }

        public IList<ParametersInfo> Parameters
        {
            get
            {
                return this.m_Parameters;
            }
        }

        public IList<InputReturnedTypeInfo> InputTypes
        {
            get
            {
                return this.m_InputTypes;
            }
        }

        public IList<InputReturnedTypeInfo> ReturnValues
        {
            get
            {
                return this.m_ReturnValues;
            }
        }

        public AlertSetInfo AlertSet
        {
            get
            {
                return this.m_AlertSet;
            }
        }

        public IList<ExampleInfo> Examples
        {
            get
            {
                return this.m_Examples;
            }
        }

        public IList<NavigationLinkInfo> RelatedLinks
        {
            get
            {
                return this.m_RelatedLinks;
            }
        }

        /// <summary>
        /// Builds a deep copy: every list and Info node is recreated, while strings are reused
        /// because they are immutable. Details with its Description, the Description list, and
        /// AlertSet with its Title and Alert must be non-null, because new List&lt;string&gt;(null)
        /// throws ArgumentNullException. Syntax, InputTypes, ReturnValues, Examples and
        /// RelatedLinks may be null and stay null in the copy.
        /// </summary>
        public object Clone()
        {
            DetailsInfo details = new DetailsInfo(this.Details.Name, new List<string>(this.Details.Description), this.Details.Verb, this.Details.Noun);
            List<string> description = new List<string>(this.Description);

            List<SyntaxItemInfo> syntax = null;
            if (this.Syntax != null)
            {
                syntax = new List<SyntaxItemInfo>();
                foreach (SyntaxItemInfo item in this.Syntax)
                {
                    // Syntax parameters go through the same CloneParameters as the top-level list.
                    // A parameter object that a syntax item and Parameters share in the source
                    // therefore becomes two separate objects in the copy.
                    syntax.Add(new SyntaxItemInfo(item.Name, CloneParameters(item.Parameters)));
                }
            }

            List<ParametersInfo> parameters = CloneParameters(this.Parameters);
            List<InputReturnedTypeInfo> inputTypes = CloneTypes(this.InputTypes);
            List<InputReturnedTypeInfo> returnValues = CloneTypes(this.ReturnValues);

            AlertSetInfo alertSet = new AlertSetInfo(new List<string>(this.AlertSet.Title), new List<string>(this.AlertSet.Alert));

            List<ExampleInfo> examples = null;
            if (this.Examples != null)
            {
                examples = new List<ExampleInfo>();
                foreach (ExampleInfo example in this.Examples)
                {
                    // The Introduction and Remarks of every example must be non-null. Title and
                    // Code are strings and pass through unchanged, null included.
                    examples.Add(new ExampleInfo(example.Title, new List<string>(example.Introduction), example.Code, new List<string>(example.Remarks)));
                }
            }

            List<NavigationLinkInfo> links = null;
            if (this.RelatedLinks != null)
            {
                links = new List<NavigationLinkInfo>();
                foreach (NavigationLinkInfo link in this.RelatedLinks)
                {
                    // Uses the two-argument constructor, so a link whose description was never set
                    // is copied with a null description, the same state the one-argument
                    // constructor leaves.
                    links.Add(new NavigationLinkInfo(link.LinkText, link.LinkDescription));
                }
            }

            return new CmdLetHelpInformer(details, description, syntax, parameters, inputTypes, returnValues, alertSet, examples, links);
        }

        /// <summary>
        /// Returns null for a null list; otherwise returns a new list with one rebuilt
        /// ParametersInfo per source entry, in the same order. An empty source gives an empty list.
        /// Each parameter's Description must be non-null, and so must the Description of each
        /// possible value. ParameterValue and PossibleValues may themselves be null and are then
        /// passed on as null.
        /// </summary>
        private static List<ParametersInfo> CloneParameters(IList<ParametersInfo> source)
        {
            if (source == null)
            {
                return null;
            }

            List<ParametersInfo> result = new List<ParametersInfo>();
            foreach (ParametersInfo parameter in source)
            {
                List<ParameterValueInfo> values = null;
                if (parameter.ParameterValue != null)
                {
                    values = new List<ParameterValueInfo>();
                    foreach (ParameterValueInfo value in parameter.ParameterValue)
                    {
                        values.Add(new ParameterValueInfo(value.Value, value.Required));
                    }
                }

                List<PossibleValueInfo> possibleValues = null;
                if (parameter.PossibleValues != null)
                {
                    possibleValues = new List<PossibleValueInfo>();
                    foreach (PossibleValueInfo possible in parameter.PossibleValues)
                    {
                        possibleValues.Add(new PossibleValueInfo(possible.Value, new List<string>(possible.Description)));
                    }
                }

                // The scalar fields are strings and are copied by reference. Only the Description
                // list, the value list and the possible-value list get fresh instances.
                result.Add(new ParametersInfo(parameter.Name, parameter.Required, parameter.Globbing, parameter.PipelineInput, parameter.Position, new List<string>(parameter.Description), values, parameter.DefaultValue, possibleValues));
            }

            return result;
        }

        /// <summary>
        /// Follows the same null and order rules as CloneParameters. Each entry needs a non-null
        /// Type, Type.Description and Description, and the TypeInfo is rebuilt so the copy does not
        /// share it.
        /// </summary>
        private static List<InputReturnedTypeInfo> CloneTypes(IList<InputReturnedTypeInfo> source)
        {
            if (source == null)
            {
                return null;
            }

            List<InputReturnedTypeInfo> result = new List<InputReturnedTypeInfo>();
            foreach (InputReturnedTypeInfo item in source)
            {
                TypeInfo type = new TypeInfo(item.Type.Name, new List<string>(item.Type.Description), item.Type.Uri);
                result.Add(new InputReturnedTypeInfo(type, new List<string>(item.Description)));
            }

            return result;
        }
    }

    /// <summary>
    /// Name, verb, noun and description lines of a cmdlet, all stored as passed.
    /// </summary>
    public class DetailsInfo
    {
        private string m_Name;
        private IList<string> m_Description;
        private string m_Verb;
        private string m_Noun;

        /// <summary>
        /// The parameter order is name, description, verb, noun, and Clone follows it when it
        /// rebuilds the details.
        /// </summary>
        public DetailsInfo(string name, IList<string> description, string verb, string noun)
        {
            this.m_Name = name;
            this.m_Description = description;
            this.m_Noun = noun;
            this.m_Verb = verb;
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        public IList<string> Description
        {
            get
            {
                return this.m_Description;
            }
        }

        public string Verb
        {
            get
            {
                return this.m_Verb;
            }
        }

        public string Noun
        {
            get
            {
                return this.m_Noun;
            }
        }
    }

    /// <summary>
    /// One help example: a title, introduction lines, the code as one string, and remark lines.
    /// </summary>
    public class ExampleInfo
    {
        private string m_Title;
        private IList<string> m_Introduction;
        private string m_Code;
        private IList<string> m_Remarks;

        public ExampleInfo(string title, IList<string> introduction, string code, IList<string> remarks)
        {
            this.m_Title = title;
            this.m_Introduction = introduction;
            this.m_Code = code;
            this.m_Remarks = remarks;
        }

        public string Title
        {
            get
            {
                return this.m_Title;
            }
        }

        public IList<string> Introduction
        {
            get
            {
                return this.m_Introduction;
            }
        }

        public string Code
        {
            get
            {
                return this.m_Code;
            }
        }

        public IList<string> Remarks
        {
            get
            {
                return this.m_Remarks;
            }
        }
    }

    /// <summary>
    /// Links a TypeInfo to its description lines, for either an input type or a returned type.
    /// </summary>
    public class InputReturnedTypeInfo
    {
        private TypeInfo m_Type;
        private IList<string> m_Description;

        public InputReturnedTypeInfo(TypeInfo type, IList<string> description)
        {
            this.m_Type = type;
            this.m_Description = description;
        }

        public TypeInfo Type
        {
            get
            {
                return this.m_Type;
            }
        }

        public IList<string> Description
        {
            get
            {
                return this.m_Description;
            }
        }
    }

    /// <summary>
    /// A related link as text, plus an optional description.
    /// </summary>
    public class NavigationLinkInfo
    {
        private string m_LinkText;
        private string m_LinkDescription;

        /// <summary>
        /// Leaves m_LinkDescription null. The two-argument constructor chains here and then sets
        /// it.
        /// </summary>
        public NavigationLinkInfo(string linktext)
        {
            this.m_LinkText = linktext;
        }

        public NavigationLinkInfo(string linktext, string linkdescription)
            : this(linktext)
        {
            this.m_LinkDescription = linkdescription;
        }

        public string LinkText
        {
            get
            {
                return this.m_LinkText;
            }
        }

        public string LinkDescription
        {
            get
            {
                return this.m_LinkDescription;
            }
        }
    }

    /// <summary>
    /// Keeps every help attribute of a parameter as text, including Required, Globbing,
    /// PipelineInput and Position. Callers must parse these before using them as flags or numbers.
    /// </summary>
    public class ParametersInfo
    {
        private string m_Name;
        private string m_Required;
        private string m_Globbing;
        private string m_PipelineInput;
        private string m_Position;
        private IList<string> m_Description;
        /// <summary>
        /// Value entries, each with its own Required text, together with m_PossibleValues below;
        /// either list may be null.
        /// </summary>
        private IList<ParameterValueInfo> m_ParameterValue;
        private string m_DefaultValue;
        private IList<PossibleValueInfo> m_PossibleValues;

        public ParametersInfo(string name, string required, string globbing, string pipelineinput, string position, IList<string> description, IList<ParameterValueInfo> parametervalue, string defaultvalue, IList<PossibleValueInfo> possiblevalues)
        {
            this.m_Name = name;
            this.m_Required = required;
            this.m_Globbing = globbing;
            this.m_PipelineInput = pipelineinput;
            this.m_Position = position;
            this.m_Description = description;
            this.m_ParameterValue = parametervalue;
            this.m_DefaultValue = defaultvalue;
            this.m_PossibleValues = possiblevalues;
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        public string Required
        {
            get
            {
                return this.m_Required;
            }
        }

        public string Globbing
        {
            get
            {
                return this.m_Globbing;
            }
        }

        public string PipelineInput
        {
            get
            {
                return this.m_PipelineInput;
            }
        }

        public string Position
        {
            get
            {
                return this.m_Position;
            }
        }

        public IList<string> Description
        {
            get
            {
                return this.m_Description;
            }
        }

        public IList<ParameterValueInfo> ParameterValue
        {
            get
            {
                return this.m_ParameterValue;
            }
        }

        public string DefaultValue
        {
            get
            {
                return this.m_DefaultValue;
            }
        }

        public IList<PossibleValueInfo> PossibleValues
        {
            get
            {
                return this.m_PossibleValues;
            }
        }
    }

    /// <summary>
    /// One value entry of a parameter, holding its value and its Required attribute, both as text.
    /// </summary>
    public class ParameterValueInfo
    {
        private string m_Value;
        private string m_Required;

        public ParameterValueInfo(string value, string required)
        {
            this.m_Value = value;
            this.m_Required = required;
        }

        public string Value
        {
            get
            {
                return this.m_Value;
            }
        }

        public string Required
        {
            get
            {
                return this.m_Required;
            }
        }
    }

    /// <summary>
    /// One allowed value of a parameter, with its description lines.
    /// </summary>
    public class PossibleValueInfo
    {
        private string m_Value;
        private IList<string> m_Description;

        public PossibleValueInfo(string value, IList<string> description)
        {
            this.m_Value = value;
            this.m_Description = description;
        }

        public string Value
        {
            get
            {
                return this.m_Value;
            }
        }

        public IList<string> Description
        {
            get
            {
                return this.m_Description;
            }
        }
    }

    /// <summary>
    /// One named syntax variant of the cmdlet and the parameters it takes.
    /// </summary>
    public class SyntaxItemInfo
    {
        private string m_Name;
        private IList<ParametersInfo> m_Parameter;

        public SyntaxItemInfo(string name, IList<ParametersInfo> parameters)
        {
            this.m_Name = name;
            this.m_Parameter = parameters;
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        public IList<ParametersInfo> Parameters
        {
            get
            {
                return this.m_Parameter;
            }
        }
    }

    /// <summary>
    /// Name, description lines and a Uri string of a type named in the help; the Uri is kept as a
    /// string and is not checked.
    /// </summary>
    public class TypeInfo
    {
        private string m_Name;
        private IList<string> m_Description;
        private string m_Uri;

        public TypeInfo(string name, IList<string> description, string uri)
        {
            this.m_Name = name;
            this.m_Description = description;
            this.m_Uri = uri;
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        public IList<string> Description
        {
            get
            {
                return this.m_Description;
            }
        }

        public string Uri
        {
            get
            {
                return this.m_Uri;
            }
        }
    }
}
