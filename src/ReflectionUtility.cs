/*
 * Reads values out of objects through reflection, including non-public instance members, and
 * returns null rather than throwing when the source object or the named member is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

// Static class for handling Reflection-based assembly access.
// Allows usage of GetValue() to access protected variables.
public static class ReflectionUtility {
	/// <summary>
	/// Returns the value of the first instance field whose declared type is exactly t; a field of a
	/// derived type does not match.
	/// </summary>
	public static object GetFirstValueOfType(object source, Type t) {
		if (source == null) {
			return null;
		}

		Type type = source.GetType();
		FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		if(fields == null || fields.Length == 0){
			return null;
		}
		
		for(int i = 0;i < fields.Length;i++){
			FieldInfo field = fields[i];
			if(field == null){
				continue;
			}

			if(t == field.FieldType){
				return field.GetValue(source);
			}
		}

		return null;
	}

	/// <summary>
	/// Works only for IConvertible inputs, e.g. "42" with T int gives 42.
	/// </summary>
	public static T ConvertToType<T>(object input) {
		return (T) Convert.ChangeType(input, typeof(T));
	}

	public static object GetValue(object source, string name) {
		if (source == null) {
			return null;
		}

		Type type = source.GetType();
		FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (field == null) {
			// Fields are matched case-sensitively, but this property fallback ignores case.
			PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
		if (property == null) {
				return null;
			}
			return property.GetValue(source, null);
		}
		return field.GetValue(source);
	}

	public static object GetValue(object source, string name, int index) {
		IEnumerable enumerable = GetValue(source, name) as IEnumerable;
		IEnumerator enm = enumerable.GetEnumerator();

		// MoveNext runs index+1 times, so index 0 stops on the first element and index 2 on the
		// third.
		while (index-- >= 0) {
			enm.MoveNext();
		}
		return enm.Current;
	}
}
