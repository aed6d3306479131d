/*
 * Returns the member that a lambda such as () => Checked names, first unwrapping a UnaryExpression
 * such as a boxing Convert.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace MyMoviesCollectionMobile.Core.Helpers
{
	public static class ReflectionHelper
	{
		public static MemberInfo GetMemberInfo(this Expression expression)
		{
			var lambda = (LambdaExpression)expression;

			MemberExpression memberExpression;
			if (lambda.Body is UnaryExpression)
			{
				var unaryExpression = (UnaryExpression)lambda.Body;
				memberExpression = (MemberExpression)unaryExpression.Operand;
			}
			else
			{
				memberExpression = (MemberExpression)lambda.Body;
			}

			return memberExpression.Member;
		}
	}
}
