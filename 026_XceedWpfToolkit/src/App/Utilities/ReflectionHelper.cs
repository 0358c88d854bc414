using App.Events;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

namespace App.Utilities
{
	/// <summary>
	/// A Helpers class for various reflection usages.
	/// </summary>
	internal static class ReflectionHelper
	{
		/// <summary>
		/// Throws if the source object or the property name is null. Noop if we're not in a debug build.
		/// </summary>
		/// <param name="sourceObject">The source object.</param>
		/// <param name="propertyName">The property name.</param>
		[Conditional("DEBUG")]
		internal static void ValidateSourceAndName(object sourceObject, object propertyName)
		{
			// Because of the Conditional attribute, release builds drop the call itself, so its
			// arguments are not evaluated there either.
			if (sourceObject == null)
				throw new ArgumentNullException(nameof(sourceObject));

			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));
		}

		/// <summary>
		/// Throws if the source object or the property name is null. Noop if we're not in a debug build.
		/// </summary>
		/// <param name="sourceObject">The source object.</param>
		/// <param name="propertyName">The property name.</param>
		[Conditional("DEBUG")]
		internal static void ValidateTargetAndName(object sourceObject, object propertyName)
		{
			if (sourceObject == null)
				throw new ArgumentNullException(nameof(sourceObject));

			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));
		}

		/// <summary>
		/// Gets the a Description attribute for an enum value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="description">The description.</param>
		/// <returns>True or False depending if an attribute was found. If found the description out parameter is set.</returns>
		internal static bool TryGetDescription(Enum value, out string description)
		{
			try
			{
				// ToString on a combined flags value or an undefined number names no field, so
				// GetField returns null and the call throws; the empty catch turns that into a
				// false result.
				DescriptionAttribute[] descriptionAttributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), true) as DescriptionAttribute[];

				if (descriptionAttributes is { Length: > 0 })
				{
					description = descriptionAttributes[0].Description;
					return true;
				}
			}
			catch { }

			// Reached both when no attribute exists and when the lookup threw, so callers cannot
			// tell the two apart.
			description = string.Empty;
			return false;
		}

		/// <summary>
		/// Gets the name of the member that the given member expression refers to.
		/// </summary>
		/// <param name="value">The member expression.</param>
		/// <returns>The name of the property or field.</returns>
		[DebuggerStepThrough]
		internal static string GetMemberName(object value)
			=> !TryGetMemberName(value, out string retVal) ? throw (new InvalidOperationException("Unable to retrieve the property or field name.")) : retVal;

		/// <summary>
		/// Throws InvalidOperationException when the body is not a plain member access.
		/// </summary>
		[DebuggerStepThrough]
		internal static string GetMemberNameFromExpression<TParameter>(Expression<Func<TParameter>> value) => !TryGetExpressionMemberName(value, out string rv) ? throw (new InvalidOperationException("Unable to retrieve the property or field name.")) : rv;

		[DebuggerStepThrough]
		internal static bool TryGetMemberName(object value, out string result)
		{
			result = null;

			if (value == null)
				return false;

			// Only null is handled; any non-null value that is not a MemberExpression throws
			// InvalidCastException instead of returning false.
			result = ((MemberExpression)value).Member.Name;
			return true;
		}

		[DebuggerStepThrough]
		internal static bool TryGetExpressionMemberName<T>(Expression<Func<T>> value, out string result)
		{
			result = null;
			// The "as" cast yields null for bodies such as method calls or boxing conversions,
			// e.g. () => someInt passed as Func<object>, so those return false rather than
			// throwing.
			return value != null && TryGetMemberName(value.Body as MemberExpression, out result);
		}

		/// <summary>
		/// Only public instance properties, including inherited ones, count; a non-string
		/// propertyName throws InvalidCastException.
		/// </summary>
		public static bool HasInstanceProperty(Type source, object propertyName)
			=> source.GetProperty((string)propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy) != null;
	}
}
