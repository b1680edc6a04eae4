/*
 * Extends a dynamic outlining syntax language for PowerShell scripts. Curly-brace pairs that span
 * several lines, and region tags, become collapsible nodes with a collapsed label.
 * PerformLexicalParse stores the parsed document in documentReference, and CreateToken, GetNetType
 * and GetPreviousCmdletToken then read it. CreateToken checks cmdlets, parameters and .NET type
 * and member tokens against MonadCommandFactory's commands and loaded types, turns unknown ones
 * into invalid tokens and sets parent tokens, and GetNetType follows those parents to resolve
 * member types. PSLanguageXMLNames holds key strings, and PSExecutionContext reads runspace
 * variables through reflection.
 */
using System;
using ActiproSoftware.SyntaxEditor;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.Specialized;
using Quest.PowerGUI.Engine.Shell;
using System.Globalization;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
	public class PowerShellDynamicSyntaxLanguage : ActiproSoftware.SyntaxEditor.Addons.Dynamic.DynamicOutliningSyntaxLanguage
	{
		/// <summary>
		/// Assigned by PerformLexicalParse before each base parse. While it is null, CreateToken
		/// skips all validation.
		/// </summary>
		private Document documentReference;

		#region Constructors
		public PowerShellDynamicSyntaxLanguage()			{}
		public PowerShellDynamicSyntaxLanguage(string key, bool secure) : base(key, secure)		{}
		#endregion

		#region Overridden methods
		/// <summary>
		/// Returns the outlining key and outlining action for the specified token stream, which represents a token that was just parsed.
		/// </summary>
		/// <param name="tokenStream">A TokenStream that represents a stream of language tokens.</param>
		/// <param name="outliningKey">The OutliningKey of the language element that the specified token may identify.</param>
		/// <param name="tokenAction">An OutliningNodeAction value that indicates the action that should occur for the token.</param>
		public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction) 
		{
			// The token just parsed. After Find succeeds, Peek returns the matching brace that
			// Find reached, not this token.
			IToken token = tokenStream.Peek();

			switch (token.Key)
			{
				case "OpenCurlyBraceToken":
					if(tokenStream.Find("CloseCurlyBraceToken", true))
					{
						DocumentPosition NodeEnd = tokenStream.Document.OffsetToPosition(tokenStream.Peek().StartOffset);
						DocumentPosition NodeStart = tokenStream.Document.OffsetToPosition(token.StartOffset);	
						// A pair on one line, such as `{ $x }`, gets no node, so only multi-line
						// blocks collapse.
						if(NodeEnd.Line == NodeStart.Line)
							tokenAction = OutliningNodeAction.None;
						else
						{
							outliningKey = "CodeBlock";
							tokenAction = OutliningNodeAction.Start;
						}
					}
					break;
				case "CloseCurlyBraceToken":
					// Mirrors the open-brace case. The node ends only when the matching open brace
					// is on a different line.
					if(tokenStream.Find("OpenCurlyBraceToken", false))
					{
						DocumentPosition NodeStart = tokenStream.Document.OffsetToPosition(tokenStream.Peek().StartOffset);
						DocumentPosition NodeEnd = tokenStream.Document.OffsetToPosition(token.StartOffset);	
						if(NodeStart.Line == NodeEnd.Line)
							tokenAction = OutliningNodeAction.None;
						else
						{
							outliningKey = "CodeBlock";
							tokenAction = OutliningNodeAction.End;
						}
					}
					break;

				// Region tags always open and close a node under the same key as braces, whatever
				// lines they span.
				case "OpenRegionTag":
					outliningKey = "CodeBlock";
					tokenAction = OutliningNodeAction.Start;
					break;
				case "CloseRegionTag":
					outliningKey = "CodeBlock";
					tokenAction = OutliningNodeAction.End;
					break;
			}
		}

		/// <summary>
		/// Gets an IWordBreakFinder object that defines how words are detected within a document.
		/// </summary>
		/// <value>
		/// The base DefaultWordBreakFinder, with '$' and '-' treated as part of words.
		/// </value>
		/// <remarks>
		/// The word break finder can be used to detect whether  a word caret stop is located at a particular offset.
		/// It also determines how words are detected when deleting text.
		/// </remarks>
		public override IWordBreakFinder WordBreakFinder 
		{
			get 
			{
				// The cast requires the base to return a DefaultWordBreakFinder. Adding '$' and
				// '-' keeps `$var` and `Get-ChildItem` whole as single words for caret stops and
				// word deletes.
				IWordBreakFinder result = base.WordBreakFinder;
				((DefaultWordBreakFinder)result).WordContainsAdditionalCharacters.Add('$');
				((DefaultWordBreakFinder)result).WordContainsAdditionalCharacters.Add('-');
				return result;
			}
		}

		public override TextRange PerformAutomaticOutlining(Document document, TextRange parseTextRange) 
		{
			return ( base.PerformAutomaticOutlining(document, parseTextRange )); 
		}

		public override void SetOutliningNodeCollapsedText(OutliningNode node) 
		{
			TokenCollection tokens = node.Document.Tokens;
			// Picks the label by the token that starts the node. Any other key leaves
			// CollapsedText unchanged.
			int nodeTokenIndex = tokens.IndexOf(node.StartOffset);
			switch (tokens[nodeTokenIndex].Key)
			{
				case "OpenCurlyBraceToken":
					node.CollapsedText = "...";
					break;
				case "OpenRegionTag":
					// For a region, the label runs from the next non-whitespace token after the
					// node start to the start of the next line, and is then trimmed. If nothing is
					// left after trimming, the label is "...".
					TextStream stream = node.Document.GetTextStream(node.StartOffset);
					stream.GoToNextNonWhitespaceToken();
					int first = stream.Offset;
					stream.GoToNextDocumentLineStart();
					TextRange range = new TextRange(first,stream.Offset);
					string text = node.Document.GetSubstring(range);
					text = text.Trim();
					if(text.Length > 0)
						node.CollapsedText = text;
					else
						node.CollapsedText = "...";
					break;
			}
		}

		/// <summary>
		/// Gets whether the IntelliPromptCodeSnippetsSupported is supported.
		/// </summary>
		/// <value>
		/// A boolean value that indicates whether the IntelliPromptCodeSnippetsSupported is supported.
		/// </value>
		public override bool IntelliPromptCodeSnippetsSupported 
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether the IntelliPromptMemberListSupported is supported.
		/// </summary>
		/// <value>
		/// A boolean value that indicates whether the IntelliPromptMemberListSupported is supported.
		/// </value>
		public override bool IntelliPromptMemberListSupported 
		{
			get{ return true; }
		}

		/// <summary>
		/// Gets whether the IntelliPromptParameterInfoSupported is supported.
		/// </summary>
		/// <value>
		/// A boolean value that indicates whether the IntelliPromptParameterInfoSupported is supported.
		/// </value>
		public override bool IntelliPromptParameterInfoSupported 
		{
			get { return true; }
		}

		/// <summary>
		/// Creates an IToken for the specified language element type.
		/// </summary>
		/// <param name="startOffset">The document offset that the token should start at.</param>
		/// <param name="length">The length of the token.</param>
		/// <param name="lexicalParseFlags">One or more optional LexicalParseFlags values that indicate characteristics of the lexical parse.</param>
		/// <param name="parentToken">The IToken that is this token's parent.</param>
		/// <param name="lexicalParseData">A reference to an object that implements the ITokenLexicalParseData interface.</param>
		/// <returns>An IToken object.</returns>
		public override IToken CreateToken(int startOffset, int length, LexicalParseFlags lexicalParseFlags, IToken parentToken, ITokenLexicalParseData lexicalParseData) 
		{
			// Validation needs the document stored by PerformLexicalParse. Until then every token
			// goes straight to the base.
			if(documentReference != null)
				switch(lexicalParseData.TokenKey)
			{						
				case "NetClassStaticMethod":
					// Goes back four tokens from the member start. The member is accepted only if
					// that token is a NetClassStatic, or a `]` whose reverse reads give `[` and
					// then a NetClassStatic, as in an array type. Each ReadTokenReverse moves the
					// stream, and the && order keeps those reads in sequence.
					TextStream staticPart = documentReference.GetTextStream(startOffset);
					staticPart.GoToPreviousToken(4);
					Type netType = null;
					if (staticPart.Token.Key == "NetClassStatic" || 
						(staticPart.Token.Key == "CloseSquareBraceToken" && staticPart.ReadTokenReverse().Key == "OpenSquareBraceToken" && staticPart.ReadTokenReverse().Key == "NetClassStatic"))
					{
						// Makes the type token this token's parent, so GetNetType can resolve the
						// member on that type. A member it cannot resolve becomes an invalid
						// token.
						IToken tokenTypeName = base.CreateToken(startOffset,length,lexicalParseFlags,staticPart.Token,lexicalParseData);
						netType = GetNetType(tokenTypeName);
						if(netType != null)
							return tokenTypeName;
						else
							return CreateInvalidToken(startOffset, length,  lexicalParseData.LexicalState);
					}
					else
						return CreateInvalidToken(startOffset, length,  lexicalParseData.LexicalState);
			
				case "NetClassStatic":
					// Looks the type up by its lowercased text. CheckNetTypeExists also tries the
					// name with a "system." prefix.
					if(!CheckNetTypeExists(documentReference.GetSubstring(startOffset,length).ToLower()))
						return CreateInvalidToken(startOffset, length, lexicalParseData.LexicalState);
					break;
				
				case "Dotted":
					if(!CheckNetTypeExists(documentReference.GetSubstring(startOffset,length).ToLower()))
						return CreateInvalidToken(startOffset, length, lexicalParseData.LexicalState);
					break;
				case "NetClassStaticMethodExpandProperty":
				case "NetClassStaticMethodExpandMethod":
					// Member access on a value. The preceding token, or after a `)` the token
					// before its matching `(`, must already have a parent or be a variable.
					TextStream preceedChars = documentReference.GetTextStream(startOffset-1);
					IToken preceedToken = preceedChars.ReadTokenReverse();
					IToken preceedToken2 = null;
					if(preceedToken != null)
					{
						if(preceedToken.Key == "CloseParenthesisToken" && preceedChars.GoToPreviousMatchingToken(preceedToken, 1))
							preceedToken = preceedChars.PeekTokenReverse();
						if(preceedToken.ParentToken != null || 
							preceedToken.Key == "VariableToken" || preceedToken.Key == "PSAutoVars")
						{
							// The new token is parented to that preceding token and is kept only
							// if GetNetType finds a type for it. Otherwise, and also when there is
							// no preceding token, it becomes invalid.
							preceedToken2 = base.CreateToken(startOffset,length,lexicalParseFlags,preceedToken,lexicalParseData);
							Type pretype;
							if ((pretype=GetNetType(preceedToken2))!=null)
								return preceedToken2;
						}
					}
					return CreateInvalidToken(startOffset, length, lexicalParseData.LexicalState);
				case "CmdletToken":
					// Unknown commands become invalid. A known command that follows get-help or
					// get-command gets that cmdlet token as its parent.
					if(Quest.PowerGUI.Engine.Shell.MonadCommandFactory.GetCommand(documentReference.GetSubstring(startOffset,length).ToLower())!=null)
					{
						StringCollection typedCmdletParams;
						IToken psGetHelpCommand = GetPreviousCmdletToken(startOffset-1,out typedCmdletParams);
						if(psGetHelpCommand != null)
							if(documentReference.GetTokenText(psGetHelpCommand).ToLower() == "get-help" || 
								documentReference.GetTokenText(psGetHelpCommand).ToLower() == "get-command")
							{

								parentToken = psGetHelpCommand;
							}	
					}
					else
						return CreateInvalidToken(startOffset, length, lexicalParseData.LexicalState);
					break;
				case "CmdletParamToken":
					StringCollection cmdletParams;
					// A parameter needs a preceding cmdlet in the same command that declares it.
					// For example, `-path` matches a parameter named Path, because
					// CheckMonadCommandParam compares against "-" plus the name and ignores case.
					IToken otherCmdletToken=GetPreviousCmdletToken(startOffset,out cmdletParams);
					if (otherCmdletToken==null)
						return CreateInvalidToken(startOffset, length, lexicalParseData.LexicalState);
					if (!CheckMonadCommandParam(documentReference.GetTokenText(otherCmdletToken),documentReference.GetSubstring(startOffset,length).ToLower()))
						return CreateInvalidToken(startOffset, length,lexicalParseData.LexicalState);
					parentToken = otherCmdletToken;
					break;
				case "CloseParenthesisToken":
					// Replaces any incoming flags with BlockSuffix for close parentheses.
					lexicalParseFlags=LexicalParseFlags.BlockSuffix;
					break;
			}
			// Every case that does not return earlier ends here, with parentToken and flags
			// possibly reassigned above.
			return base.CreateToken(startOffset, length, lexicalParseFlags, parentToken, lexicalParseData);
		}
		
		/// <summary>
		/// Resolves the .NET type a member token yields by following its parent. A type-name parent
		/// is looked up in LoadedTypes. A variable parent uses the executor's recorded variable
		/// types. Any other parent is resolved recursively. The member is then matched by
		/// case-insensitive name among static members (for NetClassStaticMethod) or instance
		/// members. Returns null if there is no parent, no base type or no fitting match.
		/// </summary>
		public Type GetNetType(IToken tokenNetMethod)
		{
			IToken tokenBeforePeriod = tokenNetMethod.ParentToken;
			
			if(tokenBeforePeriod != null)
			{
				Type preType = null;
				
				string tokenMethod = documentReference.GetTokenText(tokenNetMethod);
				TextStream streamCompare = documentReference.GetTextStream(tokenBeforePeriod.EndOffset);

				if (tokenBeforePeriod.Key == "NetClassStatic")
				{	
					preType = GetTypeBySignature(documentReference.GetTokenText(tokenBeforePeriod));
				}
				else
				{
					if(tokenBeforePeriod.Key == "VariableToken" || tokenBeforePeriod.Key == "PSAutoVars")
					{
						string tokenVar = documentReference.GetTokenText(tokenBeforePeriod).ToLower();
						if(PSSyntaxEditorScriptExecutor.Variables.ContainsKey(tokenVar))
						{
							preType = PSSyntaxEditorScriptExecutor.VariablesTypes[tokenVar];
						}
					}
					else
						preType = GetNetType(tokenBeforePeriod);
				}
				
				if(preType != null)
				{
					// If `[]` follows the base token directly, members of System.Array are used
					// instead. The second read runs only when the first gives '['.
					if(streamCompare.ReadCharacter() == '[' && streamCompare.ReadCharacter() == ']')
						preType = GetTypeBySignature("system.array");

					IntelliPromptMemberListItem[] objMembers;
					if(tokenNetMethod.Key == "NetClassStaticMethod")
						objMembers = IntelliPromptMemberList.GetItemReflectionForTypeMembers(preType,
							IntelliPromptTypeMemberFlags.Constructor|IntelliPromptTypeMemberFlags.Field|IntelliPromptTypeMemberFlags.Method|IntelliPromptTypeMemberFlags.Property|IntelliPromptTypeMemberFlags.Public|IntelliPromptTypeMemberFlags.Static);
					else
						objMembers = IntelliPromptMemberList.GetItemReflectionForTypeMembers(preType,
							IntelliPromptTypeMemberFlags.Constructor|IntelliPromptTypeMemberFlags.Field|IntelliPromptTypeMemberFlags.Method|IntelliPromptTypeMemberFlags.Property|IntelliPromptTypeMemberFlags.Public|IntelliPromptTypeMemberFlags.Instance);
					StringComparer comparer = StringComparer.Create(CultureInfo.InvariantCulture, true);

					// The first name match of a fitting kind wins. A match of the wrong kind for
					// the token key, such as a method for an ExpandProperty token, lets the loop
					// continue.
					foreach(IntelliPromptMemberListItem tempItem in objMembers)
					{
						if(comparer.Compare(tempItem.Text,tokenMethod) == 0)
						{
							if(tempItem.Tag is System.Reflection.PropertyInfo &&
								(tokenNetMethod.Key == "NetClassStaticMethodExpandProperty"||tokenNetMethod.Key == "NetClassStaticMethod" ))
							{
								System.Reflection.PropertyInfo tempTag = (System.Reflection.PropertyInfo)tempItem.Tag;
								// An enum-typed property gives its BaseType, System.Enum, rather
								// than the enum itself. The same applies to method return types
								// below.
								if(tempTag.PropertyType.IsEnum)
								{
									return tempTag.PropertyType.BaseType;
								}
								return tempTag.PropertyType;
							}
							if(tempItem.Tag is System.Reflection.MethodInfo &&
								(tokenNetMethod.Key == "NetClassStaticMethodExpandMethod"||tokenNetMethod.Key == "NetClassStaticMethod" ))
							{
								System.Reflection.MethodInfo tempTag = (System.Reflection.MethodInfo)tempItem.Tag;
								if(tempTag.ReturnType.IsEnum)
								{
									return tempTag.ReturnType.BaseType;
								}
								return tempTag.ReturnType;
							}
							if(tempItem.Tag is System.Reflection.FieldInfo &&
								(tokenNetMethod.Key == "NetClassStaticMethodExpandProperty"||tokenNetMethod.Key == "NetClassStaticMethod" ))
							{
								System.Reflection.FieldInfo tempTag = (System.Reflection.FieldInfo)tempItem.Tag;
								// A constant field, including an enum member, gives the BaseType
								// of the type it was reflected from. For an enum member that is
								// System.Enum.
								if(tempTag.IsLiteral)
								{
									return tempTag.ReflectedType.BaseType;
								}	
								return tempTag.FieldType;
							}
						}								
					}
				}
			}
			return null;
		}
		#endregion
		#region Private Override methods
		public override TextRange PerformLexicalParse(Document document, TextRange parseTextRange, ILexicalParseTarget parseTarget) 
		{
			try{
				// Must be set before the base parse, because CreateToken reads it during that
				// parse. If any exception occurs, the requested range is reported as the parsed
				// range.
				documentReference = document;
				return base.PerformLexicalParse(document,parseTextRange,parseTarget);
			}catch{
				return parseTextRange;
			}
		}
		public override bool ShowIntelliPromptMemberList(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor) 
		{
			return base.ShowIntelliPromptMemberList (syntaxEditor);
		}

		public override bool ShowIntelliPromptParameterInfo(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor) 
		{
			return base.ShowIntelliPromptParameterInfo (syntaxEditor);
		}

		public override bool ShowIntelliPromptQuickInfo(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor) 
		{
			return base.ShowIntelliPromptQuickInfo (syntaxEditor);
		}

		public override bool ShowIntelliPromptInsertSnippetPopup(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, string labelText, ActiproSoftware.SyntaxEditor.CodeSnippetTypes type) 
		{
			return (base.ShowIntelliPromptInsertSnippetPopup (syntaxEditor, labelText, type));
		}
		#endregion
		#region Private methods
		private static bool CheckNetTypeExists(string textNetTypeSignature)
		{
			// True when the name, or "system." plus the name, is a LoadedTypes key. For example,
			// "datetime" would match a key "system.datetime". Callers pass lowercased text.
			return ((MonadCommandFactory.LoadedTypes.ContainsKey(textNetTypeSignature) || 
				MonadCommandFactory.LoadedTypes.ContainsKey("system."+textNetTypeSignature)));
			
		}
		/// <summary>
		/// Uses the same two lookups, but returns the Type and prefers the exact name. Returns null
		/// when neither key is loaded.
		/// </summary>
		private Type GetTypeBySignature(string typeSignature)
		{
			typeSignature = typeSignature.ToLower();
			Type result = null;

			if(MonadCommandFactory.LoadedTypes.ContainsKey(typeSignature))
				result = MonadCommandFactory.LoadedTypes[typeSignature];
			else
				if(MonadCommandFactory.LoadedTypes.ContainsKey("system."+typeSignature))
					result = MonadCommandFactory.LoadedTypes["system."+typeSignature];
				
			return result;
		}
		private static bool CheckMonadCommandParam(string sMonadCmd, string sParamName)
		{
			// An unknown command gives false.
			Quest.PowerGUI.Engine.Shared.MonadCommandInfo typedCommand = Quest.PowerGUI.Engine.Shell.MonadCommandFactory.GetCommand(sMonadCmd);
			if (typedCommand != null)
			{
				StringComparer comparer = StringComparer.Create(CultureInfo.InvariantCulture, true);

				foreach(Quest.PowerGUI.Engine.Shared.MonadCommandParameterInfo tempFCInfo in typedCommand.Parameters)
				{	
						if (comparer.Compare(sParamName,"-"+tempFCInfo.Name)==0)
							return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Walks tokens backwards from offset to find the cmdlet that owns this position within the
		/// current command. Parameter tokens passed on the way are collected, lowercased, into
		/// typedCmdletParams. The walk stops at a command divider or a line end, unless a backtick
		/// precedes it, or when it reaches offset 0.
		/// </summary>
		internal IToken GetPreviousCmdletToken(int offset,out StringCollection typedCmdletParams)
		{
			typedCmdletParams = new StringCollection();
			// CreateToken passes startOffset-1, so a cmdlet at the very start of the document
			// gives -1 here: null with an empty collection.
			if (offset < 0)
				return null;
			TextStream currStream = documentReference.GetTextStream(offset);
			IToken cmdletToken = null;
			int numBackwCurlyBrace = 0;
			int numBackwParentheses = 0;
			// Walking backwards, a closing bracket adds 1 and an opening one subtracts 1. A cmdlet
			// inside a nested (...) or {...} is therefore skipped, because a counter is nonzero
			// there.
			do
			{
				if ((currStream.Token.Key == "CmdDividers"||currStream.Token.Key == "LineTerminatorToken")&& documentReference.GetTokenText(currStream.PeekTokenReverse())!="`")		
					break;
				if (currStream.Token.Key=="CmdletParamToken")
					typedCmdletParams.Add(currStream.TokenText.ToLower());
				switch(currStream.Token.Key)
				{
					case "CloseParenthesisToken":
						numBackwParentheses += 1;
						break;
					case "OpenParenthesisToken":
						numBackwParentheses -= 1;
						break;
					case "CloseCurlyBraceToken":
						numBackwCurlyBrace += 1;
						break;
					case "OpenCurlyBraceToken":
						numBackwCurlyBrace -= 1;
						break;
				}
				currStream.GoToPreviousToken();

				if(currStream.Token.Key == "CmdletToken" && 
					numBackwParentheses == 0 && numBackwCurlyBrace == 0)
					break;
			}while(currStream.Offset != 0);

			// Checked again because the loop may also have ended at a divider or at offset 0.
			if(currStream.Token.Key == "CmdletToken" && 
				numBackwParentheses == 0 && numBackwCurlyBrace == 0)
			{
				cmdletToken = currStream.Token;
				// Goes up one level to a parent cmdlet. In `Get-Help Get-Process -Full`,
				// CreateToken made Get-Help the parent of Get-Process, so -Full is checked against
				// Get-Help.
				if(cmdletToken.ParentToken!=null&&cmdletToken.ParentToken.Key=="CmdletToken")
					cmdletToken=cmdletToken.ParentToken;
			}
			return cmdletToken;
		}
		#endregion
	}
	/// <summary>
	/// Key strings for tokens and IntelliPrompt triggers. The token values must match the grammar's
	/// keys and the literals compared in the language class.
	/// </summary>
	internal static class PSLanguageXMLNames
	{
		public class TokenKeys
		{
			public const string OpenParenthesis = "OpenParenthesisToken";
			public const string CloseParenthesis = "CloseParenthesisToken";
			public const string OpenCurlyBrace = "OpenCurlyBraceToken";
			public const string CloseCurlyBrace = "CloseCurlyBraceToken";
			public const string OpenRegionTag = "OpenRegionTag";
			public const string CloseRegionTag = "CloseRegionTag";
			public const string OpenSquareBrace = "OpenSquareBraceToken";
			public const string CloseSquareBrace = "CloseSquareBraceToken";
			
			public const string CmdDividers = "CmdDividers" ;
			public const string LineTerminator = "LineTerminatorToken";

			public const string NetClassStatic = "NetClassStatic" ;
			public const string NetClassStaticMethod = "NetClassStaticMethod" ;
			public const string NetClassStaticMethodExpandMethod = "NetClassStaticMethodExpandMethod" ;
			public const string NetClassStaticMethodExpandProperty = "NetClassStaticMethodExpandProperty" ;
			public const string Dotted = "Dotted";
			
			public const string Commandlet = "CmdletToken";
			public const string CmdletTokenStart = "CmdletTokenStart";
			public const string CmdletParam = "CmdletParamToken" ;
			public const string CmdletParamTokenStart = "CmdletParamTokenStart" ;

			public const string AutoVars = "PSAutoVars";

			public const string Operator = "OperatorToken";
			public const string Variable = "VariableToken";
		}
		public class TriggerKeys
		{
			public const string MemberList = "MemberListTrigger" ;
			public const string CmdLet = "CmdLetTrigger";
			public const string CmdLetParam = "CmdLetParamValueTrigger";
			public const string Static = "StaticVariableTrigger";
			public const string MethodParams = "MethodParamsTrigger";
		}
	}

	internal class PSExecutionContext 
	{
		private System.Reflection.MethodInfo _getVarMethod;
		private object _psExecContext;

		/// <summary>
		/// Reads the runspace's non-public GetExecutionContext property. It then finds the
		/// non-public GetVariable(string) method on ExecutionContext in the same assembly, so a
		/// missing member fails here rather than in GetVariable.
		/// </summary>
		public PSExecutionContext(Runspace rs)
		{
			System.Reflection.Assembly curAssem = System.Reflection.Assembly.GetAssembly(rs.GetType());
			System.Type curType = rs.GetType();
			System.Reflection.PropertyInfo execContext = curType.GetProperty("GetExecutionContext",System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.NonPublic) ;

			_psExecContext = execContext.GetValue(rs,null); 
			System.Type psContext = curAssem.GetType("System.Management.Automation.ExecutionContext");
			_getVarMethod = psContext.GetMethod("GetVariable",System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance,null,new Type[]{System.Type.GetType("System.String")}, new System.Reflection.ParameterModifier[]{}); 
		}
		
		public System.Management.Automation.PSObject GetVariable(string varName)
		{
			// TrimStart removes every leading '$', so "$x" and "x" look up the same variable. A
			// non-null result is wrapped as a PSObject; otherwise the method returns null.
			object result = _getVarMethod.Invoke(_psExecContext,new object[]{varName.TrimStart('$')});
			 
			if(result != null)
				return (System.Management.Automation.PSObject.AsPSObject(result));
			 
			return null;
		}
	}
}
