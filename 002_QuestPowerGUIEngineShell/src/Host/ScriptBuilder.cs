/*
 * Turns an ordered collection of node script items into one PowerShell script block. Each item's
 * filters are folded into a single filter and joined to its value. Leading commands are merged
 * directly; once a script block appears, each item becomes a numbered $sbN variable in a header
 * that BuildScript then calls in order as a pipeline.
 */
using System.Collections.Generic;
using System;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    [Flags]
    public enum HostCallbackParameterTypeEnum
    {
        Undefined = -1,
        Promt = 0x0000,
        PromtForChoice = 0x0001,
        Write = 0x0002,
        ReadAsSecureString = 0x0004,
    }
}

namespace Quest.PowerGUI.Engine.Shell
{
	public static class ScriptBuilder
	{
		public static MonadFilter BuildFilter(IList<MonadFilter> filters)
		{
            // Folding starts from null, so a null or empty list yields null, and filters are added
            // in list order.
            MonadFilter result = null;
            if (filters != null && filters.Count > 0)
            {
                foreach (MonadFilter filter in filters)
                {
                    result += filter;
                }
            }
			return result;
		}

		public static MonadScriptBlock BuildHeader(ICollection<NodeScriptItem> items, ref int index)
		{
			MonadScriptBlock result = null;
			string header = null;
			MonadFilter filter;

			foreach (NodeScriptItem item in items)
			{
				filter = BuildFilter(item.Filters);
				// With no header text yet, commands are merged into result. The first script block
				// switches to header mode and first flushes any merged commands into their own
				// variable, so their place in the order is kept.
				if (string.IsNullOrEmpty(header))
				{
					if (item.Value is MonadCommand)
					{
						result += (MonadScriptBlock)(MonadCommand)item.Value + filter;
					}
					else if (item.Value is MonadScriptBlock)
					{
						if (result != null)
						{
							header += "$sb" + (index++) + " = " + result.AsVariable() + Environment.NewLine;
						}
						header += "$sb" + (index++) + " = " + ((MonadScriptBlock)item.Value + filter).AsVariable() + Environment.NewLine;
					}
				}
				else
				{
					if (item.Value is MonadCommand)
					{
						// In header mode, MonadCommandFactory.Input is placed ahead of each
						// command before the command becomes its own numbered variable.
						header += "$sb" + (index++) + " = " + ((MonadScriptBlock)MonadCommandFactory.Input + (MonadScriptBlock)((MonadCommand)item.Value) + filter).AsVariable() + Environment.NewLine;
					}
					else if (item.Value is MonadScriptBlock)
					{
						header += "$sb" + (index++) + " = " +((MonadScriptBlock)((MonadScriptBlock)item.Value + filter)).AsVariable() + Environment.NewLine;
					}
				}
			}
			// Without any script block, the merged commands are returned. Otherwise only the
			// assignment text is returned, and index holds the count of $sbN variables written.
			return header == null ? result : new MonadScriptBlock(header);
		}

		public static MonadScriptBlock BuildScript(ICollection<NodeScriptItem> items)
		{
			return BuildScript(items, false);
		}

		public static MonadScriptBlock BuildScript(ICollection<NodeScriptItem> items, bool addInput)
		{
			int index = 0;
			string script = null;
			MonadScriptBlock result = BuildHeader(items, ref index);

			for (int i = 0; i < index; i++)
			{
				script += "&$sb" + i + " | ";
			}

            if (index > 0)
            {
                // Example with two variables: the loop gives "&$sb0 | &$sb1 | ". Remove drops the
                // last two characters, leaving "&$sb0 | &$sb1 ", which follows the header text
                // and, when addInput is set, " $input | ".
                script = (string)result + (addInput ? " $input | " : "") + script.Remove(script.Length - 2);
            }

			if (script != null)
			{
				result = new MonadScriptBlock(script);
			}
			else if (addInput)
			{
				result = MonadCommandFactory.Input + result;
			}
			return result;
		}

        public static bool IsDynamic(IList<NodeScriptItem> items)
        {
            bool result = false;

            if (items != null)
            {
                // Null items are skipped, and a null or empty list gives false.
                for (int i = items.Count - 1; i > -1; i--)
                {
                    if (items[i] != null && items[i].IsDynamic)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
	}
}
