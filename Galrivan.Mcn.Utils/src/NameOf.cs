using System;
using System.Linq.Expressions;

namespace Galrivan.Mcn.Utils
{
    /// <summary>
    /// Gives the name of a member of T from a lambda, so property change notifications do not
    /// carry hand-written strings.
    /// </summary>
    public static class NameOf<T>
    {
        /// <summary>
        /// Name of the member the expression reads, for example model => model.Value gives "Value".
        /// A value-type member comes wrapped in a Convert node, which is unwrapped first.
        /// </summary>
        public static string Property<TProp>(Expression<Func<T, TProp>> expression)
        {
            var body = expression.Body;
            var unary = body as UnaryExpression;
            if (unary != null && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression does not read a member", "expression");
            }

            return member.Member.Name;
        }
    }
}
