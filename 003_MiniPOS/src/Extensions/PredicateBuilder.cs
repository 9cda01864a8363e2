using System;
using System.Linq.Expressions;

namespace MiniPOS.Extensions
{
    /// <summary>
    /// Builds a filter step by step. The parts share one parameter, so the result stays a plain
    /// expression that sqlite-net can translate to SQL.
    /// </summary>
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            return x => true;
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
        {
            var secondBody = new ZamjenaParametra(second.Parameters[0], first.Parameters[0]).Visit(second.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(first.Body, secondBody), first.Parameters);
        }

        private class ZamjenaParametra : ExpressionVisitor
        {
            private readonly ParameterExpression _stari;
            private readonly ParameterExpression _novi;

            public ZamjenaParametra(ParameterExpression stari, ParameterExpression novi)
            {
                _stari = stari;
                _novi = novi;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _stari ? _novi : base.VisitParameter(node);
            }
        }
    }
}
