/*
 * Extension methods that expose Type's Assembly, IsInterface, IsAbstract, IsClass, IsEnum and
 * IsGenericType as method calls, each returning the property's value directly.
 */
using System;
using System.Reflection;

namespace Sticky.Utils {
	public static class WindowsStoreExtenstions {
		public static Assembly GetAssembly(this Type type) {
			return type.Assembly;
		}

		public static System.Boolean IsInterface(this Type type) {
			return type.IsInterface;
		}
		public static System.Boolean IsAbstract(this Type type) {
			return type.IsAbstract;
		}
		public static System.Boolean IsClass(this Type type) {
			return type.IsClass;
		}
		public static System.Boolean IsEnum(this Type type) {
			return type.IsEnum;
		}
		public static System.Boolean IsGenericType(this Type type) {
			return type.IsGenericType;
		}
	}
}
