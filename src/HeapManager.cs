/*
 * Finds where a given object sits in the graph reachable from the registered roots and returns a
 * path to it. FindInHeap tries each root in turn with ScanObject. ScanObject follows
 * reference-typed fields by reflection, uses ScanList for arrays and single-argument generic
 * enumerables, and ScanDict for dictionaries. The visited set and field cache are static, shared
 * by all calls and cleared between roots. SimulateHack is a flag that SecureValue reads to force
 * its tamper report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public static class HeapManager {
	/// <summary>
	/// The key becomes the first path segment, e.g. root "save" whose field items holds the target
	/// at index 2 of a list gives "save.items[2]".
	/// </summary>
	public static Dictionary<string, object> HeapRoots = new Dictionary<string, object>();

	private static HashSet<object> _graphCheck = new HashSet<object>(ReferenceEqualityComparer.Instance);
	/// <summary>
	/// Merged field lists per type, kept only for the scan of one root.
	/// </summary>
	private static Dictionary<Type, FieldInfo[]> _fieldsCache = new Dictionary<Type, FieldInfo[]>();

	/// <summary>
	/// When true, every SecureValue read reports tampering as if its hash had failed.
	/// </summary>
	public static bool SimulateHack = false;
	/// <summary>
	/// Returns "null" for null input, the first matching path, "unknown" when no root reaches the
	/// object, or null if reflection or enumeration throws. The first match in root order wins.
	/// </summary>
	public static string FindInHeap(object obj) {
		try {
			if (obj == null) {
				return "null";
			}
			_fieldsCache.Clear();
			_graphCheck.Clear();
			foreach( var root in HeapRoots) {
				var res = ScanObject(root.Key, root.Value, obj);
				_fieldsCache.Clear();
				_graphCheck.Clear();
				if (res != null) {
					return res;
				}
			}

			_fieldsCache.Clear();
			_graphCheck.Clear();
			return "unknown";
		}
		catch (Exception) {
			return null;
		}
	}
		
	
	private static string ScanObject(string path, object rootObject, object objToFind) {
		if (rootObject == null) {
			return null;
		}
		
		// Both operands are typed object, so this is reference identity; an equal but distinct
		// object is not a match.
		if (rootObject == objToFind) {
			return path;
		}
		
		var rootType = rootObject.GetType();
		// A boxed value reached as a root, list entry or dictionary value cannot hold the target,
		// so it ends here after the identity check.
		if (rootType.IsValueType) {
			return null;
		}
		
		// Visited set keyed on the object reference, so two distinct objects that share a hash
		// are both scanned.
		if( !_graphCheck.Add(rootObject)) {
			return null;
		}
		
		FieldInfo[] fields;
		if (!_fieldsCache.TryGetValue(rootType, out fields)){
			// Includes private fields declared on base classes, which GetFields alone would miss.
			fields = HeapManager.GetFieldInfosIncludingBaseClasses(rootType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			_fieldsCache[rootType] = fields;
		}
		

		foreach (var fieldInfo in fields) {
			var fieldname = fieldInfo.Name;
			var fieldvalue = fieldInfo.GetValue(rootObject);
			var fieldtype = fieldInfo.FieldType;
			if (fieldvalue == null) {
				continue;
			}
			// A List<T> enters here, while Dictionary<K,V> has two type arguments and reaches the
			// IDictionary branch. A string field fails this test and is then excluded by its
			// declared type below.
			if (IsParsableAsList(fieldvalue)) {
				var res = ScanList(path+"."+fieldname, fieldvalue as IEnumerable, objToFind);
				if (res != null) {
					return res;
				}
			}
			else if (fieldvalue is IDictionary) {
				var res = ScanDict(path+"."+fieldname, fieldvalue as IDictionary, objToFind);
				if (res != null) {
					return res;
				}
			}
			else if (!fieldtype.IsEnum && !fieldtype.IsValueType && fieldtype!=typeof(string) && !typeof(Delegate).IsAssignableFrom(fieldtype)){ // FEED-45572
				var res = ScanObject(path+"."+fieldname, fieldvalue, objToFind);
				if (res != null) {
					return res;
				}
			}
		}
		return null;
	}
	
	private static string ScanDict(string path, IDictionary dictionary, object objToFind) {
		foreach (var entryKey in dictionary.Keys) {
			var entryObj = dictionary[entryKey];
			// Only values are scanned, not keys. The path uses the key's ToString, e.g.
			// ".scores[42]".
			var res = ScanObject(path+"["+entryKey.ToString()+"]", entryObj, objToFind);
			if (res != null) {
				return res;
			}
		}
		return null;
	}

	private static string ScanList(string path, IEnumerable list, object objToFind) {
		var i = 0;
		foreach (var entry in list) {
			// The index counts null entries too, so it matches the position in enumeration order.
			var res = ScanObject(path+"["+i.ToString()+"]", entry, objToFind);
			if (res != null) {
				return res;
			}
			i++;
		}
		return null;
	}
		
	/// <summary>
	/// True for arrays and for generic enumerables with one type argument, such as List&lt;T&gt; or
	/// HashSet&lt;T&gt;.
	/// </summary>
	private static bool IsParsableAsList(object obj) {
		if (obj is IEnumerable) {
			var type = obj.GetType();
			if (type.IsArray) {
				return true;
			}
			if (type.IsGenericType && type.GetGenericArguments().Length == 1) {
				return true;
			}
		}
		return false;
	}
	
	private static bool IsParsableAsList(Type objType) {
		if (objType.IsArray) {
			return true;
		}
		if (objType.GetInterface("IEnumerable") != null && objType.IsGenericType && objType.GetGenericArguments().Length == 1) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Type.GetFields does not return private fields of base classes, so each level of the chain is
	/// queried and the results are merged by declaring type and name.
	/// </summary>
	public static FieldInfo[] GetFieldInfosIncludingBaseClasses(Type type, BindingFlags bindingFlags)
	{
		FieldInfo[] fieldInfos = type.GetFields(bindingFlags);
		
		// If this class doesn't have a base, don't waste any time
		if (type.BaseType == typeof(object)) {
			return fieldInfos;
		}

		Type t = type;
		FieldInfoComparer comparer = new FieldInfoComparer();
		HashSet<FieldInfo> mergedFieldInfos = new HashSet<FieldInfo>(fieldInfos, comparer);
		
		// Otherwise, go up the inheritance chain and merge in new fields
		while (t != typeof(object)) {
			fieldInfos = t.GetFields(bindingFlags);
			mergedFieldInfos.UnionWith (fieldInfos);
			t = t.BaseType;
		}
		
		List<FieldInfo> list = new List<FieldInfo>();
		list.AddRange(mergedFieldInfos);
		return list.ToArray();
	}

	// Custom comparer for the FieldInfo class
	class FieldInfoComparer : IEqualityComparer<FieldInfo> {

		public bool Equals(FieldInfo x, FieldInfo y)
		{
			// Two FieldInfo objects for the same field, taken from different reflected types, need
			// not be reference-equal, so the declaring type and name decide equality.
			return x.DeclaringType == y.DeclaringType && x.Name == y.Name;
		}
		
		public int GetHashCode(FieldInfo obj)
		{
			return obj.Name.GetHashCode() ^ obj.DeclaringType.GetHashCode();
		}
	}
		
	
}
