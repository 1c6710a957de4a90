/*
 * Pulls the FieldInfo out of a field-access lambda such as x => x.value by casting its body.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace tactical.utility {
	public class Reflection {
		public static FieldInfo GetFieldInfo<T, TValue>(Expression<Func<T, TValue>> fieldAccess) {
			return (FieldInfo)((MemberExpression)fieldAccess.Body).Member;
		} 
	} 
} 
