/*
 * Wraps a type, and optionally an instance of it, so members can be read, written and invoked by
 * name through reflection. The type comes from an assembly and type name, an Assembly, or an
 * existing object, and the instance is either that object or one built later by ConstructInstance.
 * Named accessors resolve members on baseType, while dotted paths follow each value's runtime
 * type.
 */
using System;
using System.Linq;
using System.Reflection;

public class ReflectionWrapper {

	public Type baseType;
	public object instance;

	/// <summary>
	/// Takes the first loaded assembly with this simple name and tries the qualified name
	/// assemblyName.typeName before the bare typeName; instance stays null.
	/// </summary>
	public ReflectionWrapper(string assemblyName, string typeName) {
		Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
		baseType = assembly.GetType(assemblyName + "." + typeName);
		if (baseType == null) {
			baseType = assembly.GetType(typeName);
		}
	}

	public ReflectionWrapper(Assembly assembly, string typeName) {
		baseType = assembly.GetType(typeName);
	}
	
	public ReflectionWrapper(object instance) {
		baseType = instance.GetType();
		this.instance = instance;
	}

	public object this[string path] {
		get {
			return GetValue(path);
		}
		set {
			SetValue(path, value);
		}
	}

	/// <summary>
	/// Walks the path one segment at a time, field before property; "a.b" reads member a of
	/// instance, then member b of that value, and an unknown segment throws.
	/// </summary>
	public object GetValue(string path) {
		string[] array = path.Split(new char[]{'.'});
		object obj = instance;
		for(int i = 0; i < array.Length;i++){
			FieldInfo field = obj.GetType().GetField(array[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(field != null){
				obj = field.GetValue(obj);
			} else {
				PropertyInfo property = obj.GetType().GetProperty(array[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(property == null){
					throw new Exception("Property not found: " + array[i]);
				}
				obj = property.GetValue(obj, null);
			}
		}
		return obj;
	}

	public void SetValue(string path, object value) {
	}

	/// <summary>
	/// A direct cast, so a boxed value type must be requested as its exact type.
	/// </summary>
	public T GetValue<T>(string path) {
		return (T)this.GetValue(path);
	}

	protected void ConstructInstance(Type[] types, params object[] parameters) {
		ConstructorInfo ctor = baseType.GetConstructor(types);
		instance = ctor.Invoke(parameters);
	}

	/// <summary>
	/// The constructor must take exactly the arguments' runtime types, so an int argument does not
	/// match a long parameter.
	/// </summary>
	protected void ConstructInstance(params object[] parameters) {
		ConstructorInfo ctor = baseType.GetConstructor(parameters.Select(p => p.GetType()).ToArray());
		instance = ctor.Invoke(parameters);
	}

	public T GetProperty<T>(string name) {
		return (T)GetProperty(name);
	}

	public T GetField<T>(string name) {
		return (T)GetField(name);
	}

	public T Call<T>(string name, params object[] parameters) {
		return (T)Call(name, parameters);
	}

	public object GetProperty(string name) {
		return baseType.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(instance, null);
	}

	public void SetProperty(string name, object value) {
		baseType.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(instance, value, null);
	}

	public object GetField(string name) {
		return baseType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(instance);
	}

	public void SetField(string name, object value) {
		baseType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(instance, value);
	}

	public object Call(string name, params object[] parameters) {
		// A method fits when it has at least as many parameters as arguments, each extra parameter
		// is optional and each argument's runtime type is assignable to its parameter; for M(int
		// x, string s = "d"), Call("M", 5) fits and runs with 5 and "d". The first fitting method
		// in GetMethods order wins.
		MethodInfo minfo = (from m in baseType.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			where m.Name == name
			where m.GetParameters().Length >= parameters.Length
			where !m.GetParameters().Where((p, i) => {
				if (i >= parameters.Length && !p.IsOptional)
					return true;
				if(i < parameters.Length && !p.ParameterType.IsAssignableFrom(parameters[i].GetType()))
					return true;
				return false;
			}).Any()
			select m).FirstOrDefault();
		
		// Missing optional arguments are filled in with their default values before Invoke.
		return minfo.Invoke(instance, FillOptional(minfo, parameters));
	}

	public object CallStatic(string name, params object[] parameters) {
		MethodInfo minfo = (from m in baseType.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
			where m.Name == name
			where m.GetParameters().Length >= parameters.Length
			where !m.GetParameters().Where((p, i) => {
				if (i >= parameters.Length && !p.IsOptional)
					return true;
				if(i < parameters.Length && !p.ParameterType.IsAssignableFrom(parameters[i].GetType()))
					return true;
				return false;
			}).Any()
			select m).FirstOrDefault();
		
		return minfo.Invoke(null, FillOptional(minfo, parameters));
	}

	/// <summary>
	/// Returns the array unchanged when it covers every parameter; otherwise copies it into a
	/// longer array and fills the tail with each parameter's DefaultValue.
	/// </summary>
	private static object[] FillOptional(MethodInfo m, object[] parameters) {
		ParameterInfo[] ps = m.GetParameters();
		if (ps.Length <= parameters.Length)
			return parameters;
		object[] args = new object[ps.Length];
		Array.Copy(parameters, args, parameters.Length);
		for (int i = parameters.Length; i < ps.Length; i++)
			args[i] = ps[i].DefaultValue;
		return args;
	}

	/// <summary>
	/// Searches only public members, ignoring case, and rebuilds the delegate from del's target and
	/// method as the member's own delegate type, so a compatible delegate of another type can be
	/// assigned.
	/// </summary>
	public void SetDelegate(string name, Delegate del) {
		FieldInfo field = baseType.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
		if (field != null) {
			field.SetValue(instance, Delegate.CreateDelegate(field.FieldType, del.Target, del.Method));
		}
		else {
			PropertyInfo property = baseType.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
			property.SetValue(instance, Delegate.CreateDelegate(property.PropertyType, del.Target, del.Method), null);
		}
	}
}
