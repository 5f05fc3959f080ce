// Stands in for Mono.Android's Java.Lang.Class and Java.Lang.Reflect.Method (java reflection): a method is looked
// up by its Java name among the peer's .NET methods (createBond -> CreateBond) and invoked there.
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Class", DoNotGenerateAcw = true)]
	public sealed class Class : Object
	{
		readonly Type type;

		internal Class (Type type)
		{
			this.type = type;
		}

		public string Name => type.FullName;

		public Java.Lang.Reflect.Method GetMethod (string name, params Class[] parameterTypes)
		{
			var method = type.GetMethods (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault (m => string.Equals (m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters ().Length == (parameterTypes?.Length ?? 0));
			if (method == null)
				throw new NoSuchMethodException (name);
			return new Java.Lang.Reflect.Method (method);
		}
	}

	public partial class Object
	{
		public Class Class => new Class (GetType ());
	}

	[Register ("java/lang/NoSuchMethodException", DoNotGenerateAcw = true)]
	public class NoSuchMethodException : Exception
	{
		public NoSuchMethodException (string message) : base (message)
		{
		}
	}
}

namespace Java.Lang.Reflect
{
	[Register ("java/lang/reflect/Method", DoNotGenerateAcw = true)]
	public sealed class Method : Java.Lang.Object
	{
		readonly MethodInfo method;

		internal Method (MethodInfo method)
		{
			this.method = method;
		}

		public Java.Lang.Object Invoke (Java.Lang.Object obj, params Java.Lang.Object[] args)
		{
			var result = method.Invoke (obj, args);
			return result as Java.Lang.Object ?? (result == null ? null : new Java.Lang.Object ());
		}
	}
}
