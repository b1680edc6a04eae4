/*
 * Carries an error's message, its source and, depending on the constructor, either a script line
 * and column or a stack trace, as event data. The constructor that takes a pipeline state copies
 * these values from the failure's Reason exception, and the other two constructors take them
 * directly.
 */
using System;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
	public class PipelineStateInfoEventArgs : EventArgs
	{
		private string _message ;
        private string _source;
        private string _stackTrace;
		private int _lineNumber;
		private int _offsetInLine;

		internal PipelineStateInfoEventArgs (string message,string source)
		{
			_message=message;
			_source = source;
		}

		internal PipelineStateInfoEventArgs (string message,string source,int lineNumber, int offsetInLine)
		{
			_message=message;
			_source = source;
			_lineNumber = lineNumber;
			_offsetInLine = offsetInLine;
		}

		/// <summary>
		/// Reads Reason directly, so the pipeline state must hold an exception. LineIndex and
		/// Column stay 0 with this constructor.
		/// </summary>
		internal PipelineStateInfoEventArgs (System.Management.Automation.Runspaces.PipelineStateInfo pipelineStateInfo)
		{
			_message = pipelineStateInfo.Reason.Message;
			_source = pipelineStateInfo.Reason.Source;
			_stackTrace = pipelineStateInfo.Reason.StackTrace;
		}
		public int LineIndex
		{
			get { return _lineNumber; }
		}
		public int Column
		{
			get{ return _offsetInLine; }
		}
		public string Message
		{
			get{ return _message; }
		}
		public string Source
		{
			get { return _source; }
		}
		public string StackTrace
		{
			get { return _stackTrace; }
		}
		/// <summary>
		/// Puts message, source and stack trace on separate lines. A null part adds an empty
		/// string, so the first two constructors end with an empty last line.
		/// </summary>
		public override string ToString()
		{
			return _message + System.Environment.NewLine + _source + System.Environment.NewLine + _stackTrace;
		}
	}
}
