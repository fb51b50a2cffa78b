/*
 * Compiles delegates for the arithmetic, comparison, negation and bitwise or logical operators on
 * T from expression trees. Generic code can then apply operators that the compiler cannot bind for
 * an open T. Each delegate is built by one of two CreateExpression helpers and exposed through a
 * read-only property. If T lacks an operator, that failure is held inside a delegate that throws
 * when called, so the other operators still work.
 */
namespace Galvetix
{
	using System;
	using System.Linq.Expressions;
	
    internal static class Operator<T>
    {

        /// <summary>
        /// Field initializers run in the type initializer, so every delegate is compiled once per
        /// closed T, on the first access to any member.
        /// </summary>
        private static readonly Func<T, T, T> add = CreateExpression<T, T, T>(Expression.Add);
        private static readonly Func<T, T, T> subtract = CreateExpression<T, T, T>(Expression.Subtract);
        private static readonly Func<T, T, T> multiply = CreateExpression<T, T, T>(Expression.Multiply);
        private static readonly Func<T, T, T> divide = CreateExpression<T, T, T>(Expression.Divide);

        private static readonly Func<T, T, bool> equal = CreateExpression<T, T, bool>(Expression.Equal);
        private static readonly Func<T, T, bool> notEqual = CreateExpression<T, T, bool>(Expression.NotEqual);
        private static readonly Func<T, T, bool> greaterThan = CreateExpression<T, T, bool>(Expression.GreaterThan);
        private static readonly Func<T, T, bool> lessThan = CreateExpression<T, T, bool>(Expression.LessThan);
        private static readonly Func<T, T, bool> greaterThanOrEqual = CreateExpression<T, T, bool>(Expression.GreaterThanOrEqual);
        private static readonly Func<T, T, bool> lessThanOrEqual = CreateExpression<T, T, bool>(Expression.LessThanOrEqual);

		private static readonly Func<T, T> negate = CreateExpression<T, T>(Expression.Negate);
		/// <summary>
		/// For bool, Not, Or and And are logical and evaluate both operands. For integer types they
		/// are bitwise, so Operator&lt;int&gt;.Not(5) gives -6.
		/// </summary>
		private static readonly Func<T, T> not = CreateExpression<T, T>(Expression.Not);
		private static readonly Func<T, T, T> or = CreateExpression<T, T, T>(Expression.Or);
		private static readonly Func<T, T, T> and = CreateExpression<T, T, T>(Expression.And);
        private static readonly Func<T, T, T> xor = CreateExpression<T, T, T>(Expression.ExclusiveOr);

        public static Func<T, T, T> Add { get { return add; } }
        public static Func<T, T, T> Subtract { get { return subtract; } }
        public static Func<T, T, T> Multiply { get { return multiply; } }
        public static Func<T, T, T> Divide { get { return divide; } }

        public static Func<T, T, bool> Equal { get { return equal; } }
        public static Func<T, T, bool> NotEqual { get { return notEqual; } }
        public static Func<T, T, bool> GreaterThan { get { return greaterThan; } }
        public static Func<T, T, bool> LessThan { get { return lessThan; } }
        public static Func<T, T, bool> GreaterThanOrEqual { get { return greaterThanOrEqual; } }
        public static Func<T, T, bool> LessThanOrEqual { get { return lessThanOrEqual; } }

		public static Func<T, T> Negate { get { return negate; } }
		public static Func<T, T> Not { get { return not; } }
		public static Func<T, T, T> Or { get { return or; } }
		public static Func<T, T, T> And { get { return and; } }
        public static Func<T, T, T> Xor { get { return xor; } }

        /// <summary>
        /// The parameter uses the class's T. Each caller passes T as T1, so the parameter matches
        /// the lambda's signature.
        /// </summary>
        private static Func<T1, TResult> CreateExpression<T1, TResult>(Func<Expression, UnaryExpression> body)
        {
            var parameter1 = Expression.Parameter(typeof(T), "arg");

            try
            {
                return Expression.Lambda<Func<T1, TResult>>(body(parameter1), parameter1).Compile();
            }
            catch (Exception ex)
            {
                // Building the body throws when T has no such operator, for example Add on bool.
                // The exception is kept and thrown each time the returned delegate is called,
                // instead of failing the type initializer.
                return new Func<T1, TResult>(a => { throw ex; });
            }
        }
        private static Func<T1, T2, TResult> CreateExpression<T1, T2, TResult>(Func<Expression, Expression, BinaryExpression> body)
        {
            var parameter1 = Expression.Parameter(typeof(T1), "arg1");
            var parameter2 = Expression.Parameter(typeof(T2), "arg2");

            try
            {
                return Expression.Lambda<Func<T1, T2, TResult>>(body(parameter1, parameter2), parameter1, parameter2).Compile();
            }
            catch (Exception ex)
            {
                // This defers failure in the same way as the unary helper: a missing comparison or
                // arithmetic operator only surfaces when its delegate is invoked.
                return new Func<T1, T2, TResult>((a, b) => { throw ex; });
            }
        }
    }
}
