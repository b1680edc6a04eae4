using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// A where filter of the form left, operator, right, rendered as "where { ... }".
    /// </summary>
    [Serializable]
    public sealed class MonadFilter : MonadScriptBlock
    {
        /// <summary>
        /// Script block operator enumerator
        /// </summary>
        public enum OperatorsEnum
        {
            /// <summary>
            /// Operator equal ==
            /// </summary>
            Equal,
            /// <summary>
            /// Operator greater or equal >=
            /// </summary>
            GreaterOrEqual,
            /// <summary>
            /// Operator less or equal <=
            /// </summary>
            LessOrEqual,
            /// <summary>
            /// Operator not equal !=
            /// </summary>
            NotEqual,
            /// <summary>
            /// Operator greater >
            /// </summary>
            Greater,
            /// <summary>
            /// Operator less <
            /// </summary>
            Less,
            /// <summary>
            /// Operator like
            /// </summary>
            Like,
            /// <summary>
            /// Operator not like
            /// </summary>
            NotLike
        }

        /// <summary>
        /// Filter operator enumerator
        /// </summary>
        public enum FilterOperatorsEnum
        {
            /// <summary>
            /// Operator and
            /// </summary>
            And,
            /// <summary>
            /// Operator or
            /// </summary>
            Or
        }

        private string m_LeftPart;
        /// <summary>
        /// Holds an enum name as text, from either OperatorsEnum or FilterOperatorsEnum.
        /// GetOperator decides which at render time.
        /// </summary>
        private string m_Operator;
        private string m_RightPart;

        /// <summary>
        /// The operator is parsed by enum name, ignoring case, such as "greaterorequal", not
        /// "&gt;=". Unknown names throw ArgumentException.
        /// </summary>
        public MonadFilter(string left, string op, string right) :
            this(left, (OperatorsEnum)Enum.Parse(typeof(OperatorsEnum), op, true), right)
        {
        }

        public MonadFilter(string left, OperatorsEnum op, string right)
        {
            m_LeftPart = left;
            m_Operator = op.ToString();
            m_RightPart = right;
        }

        /// <summary>
        /// Both sub-filters are inlined as plain expression text with no parentheses added. "$_.A
        /// -eq  1" and "$_.B  -gt  2" joined with And give "$_.A  -eq  1  -and  $_.B  -gt  2".
        /// </summary>
        public MonadFilter(MonadFilter left, FilterOperatorsEnum op, MonadFilter right)
        {
            if (left != null)
            {
                m_LeftPart = left.GetExpression();
                m_Operator = op.ToString();
                m_RightPart = right.GetExpression();
            }
            else
            {
                // With no left filter, the right filter's parts are copied and op is ignored. The
                // right filter must be non-null in both branches.
                m_LeftPart = right.LeftPart;
                m_Operator = right.Operator;
                m_RightPart = right.RightPart;
            }
        }

        /// <summary>
        /// Static Override for Function overloads the addition operator to be used by subsequent statements
        /// </summary>
        /// <param name="f1">Object of Type Monad Filter</param>
        /// <param name="f2">Object of Type Monad Filter</param>
        /// <returns>The two filters joined by the and operator</returns>
        public static MonadFilter operator +(MonadFilter f1, MonadFilter f2)
        {
            // A null f1 gives a copy of f2's parts, so filters can be accumulated starting from
            // null.
            return new MonadFilter(f1, FilterOperatorsEnum.And, f2);
        }

        /// <summary>
        /// cannot add ScriptBlock and MonadFilter object types.
        /// </summary>
        /// <param name="f1">Dynamic object of Monad Filter Type</param>
        /// <param name="sb">Dynamic Object of Monad Scriptblock type</param>
        /// <returns>Never returns; always throws</returns>
        public static MonadFilter operator +(MonadFilter f1, MonadScriptBlock sb)
        {
            // Mixing a filter with a general script block is rejected at runtime. This overload
            // applies when the right operand's static type is MonadScriptBlock.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Gets the left part.
        /// </summary>
        /// <value>The left part.</value>
        public string LeftPart
        {
            get { return m_LeftPart; }
        }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public string Operator
        {
            get { return m_Operator; }
        }

        /// <summary>
        /// Gets the right part.
        /// </summary>
        /// <value>The right part.</value>
        public string RightPart
        {
            get { return m_RightPart; }
        }

        /// <summary>
        /// Gets this instance expression.
        /// </summary>
        public string GetExpression()
        {
            return string.Format("{0} {1} {2}", LeftPart, GetOperator(), RightPart);
        }

        /// <summary>
        /// Gets the actual script.
        /// Script = verb + script parameters
        /// </summary>
        public override string Script
        {
            get
            {
                // Built once from the parts, then cached.
                if (string.IsNullOrEmpty(base.Script))
                {
                    base.Script = this.ToString();
                }

                return base.Script;
            }
        }

        /// <summary>
        /// Return filter as string representation
        /// </summary>
        /// <returns>Script</returns>
        public override string ToString()
        {
            // For example, "where { $_.A  -eq  1 }".
            return string.Format("where {{ {0} }}", GetExpression());
        }

        /// <summary>
        /// Create and return filter copy
        /// </summary>
        /// <returns>A copy of the Monad Filter object</returns>
        public override object Clone()
        {
            // Strings are shared, and so is the cached parameter collection, if present.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Gets the operator text
        /// </summary>
        private string GetOperator()
        {
            // Comparison names are tried first. Failing that, the name is parsed as And or Or, and
            // anything else throws ArgumentException.
            try
            {
                var op = (OperatorsEnum)Enum.Parse(typeof(OperatorsEnum), Operator, true);
                return GetOperator(op);
            }
            catch (ArgumentException)
            {
                var filterOp = (FilterOperatorsEnum)Enum.Parse(typeof(FilterOperatorsEnum), Operator, true);
                return GetFilterOperator(filterOp);
            }
        }

        /// <summary>
        /// Gets operator.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <returns>Comparison operator text as string.</returns>
        private static string GetOperator(OperatorsEnum op)
        {
            // The padding spaces add to the ones from GetExpression's format, giving double spaces
            // that PowerShell ignores.
            switch (op)
            {
                case OperatorsEnum.Equal:           return " -eq ";
                case OperatorsEnum.GreaterOrEqual:  return " -ge ";
                case OperatorsEnum.LessOrEqual:     return " -le ";
                case OperatorsEnum.NotEqual:        return " -ne ";
                case OperatorsEnum.Greater:         return " -gt ";
                case OperatorsEnum.Less:            return " -lt ";
                case OperatorsEnum.Like:            return " -like ";
                case OperatorsEnum.NotLike:         return " -notlike ";

                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets the filter operator.
        /// </summary>
        /// <param name="op">The op.</param>
        private static string GetFilterOperator(FilterOperatorsEnum op)
        {
            switch (op)
            {
                case FilterOperatorsEnum.And:   return " -and ";               
                case FilterOperatorsEnum.Or:    return " -or ";

                default: throw new ArgumentException();
            }
        }
    }
}
