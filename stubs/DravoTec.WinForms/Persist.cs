// Stand-in for the chart core (DravoTec.WinForms): persistence - IPersistable, IPersistBase and a store that writes and reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace DravoTec.WinForms.Internal
{
	public interface IPersistable
	{
		void Serialize(bool saving, IPersistBase store);
	}

	public interface IPersistBase
	{
		int FileVersion { get; }
		ObjFlags Flags { get; }
		int FileContents { get; }
		void Serialize(string name, ref bool value, bool defaultValue);
		void Serialize(string name, ref int value, int defaultValue);
		void Serialize(string name, ref double value, double defaultValue);
		void Serialize(string name, ref string value);
		object Serialize(string name, Enum value, Enum defaultValue);
		object Serialize(string name, object value);
		object Serialize(string name, object value, object defaultValue);
		object Serialize(string name, object value, object defaultValue, ObjFlags flags);
	}

	// A tree of named values: scalars as invariant strings, objects as nodes (type name, values, list items),
	// arrays as nodes with items, chart-owned objects as references. Defaults are not written; a missing name reads back the default.
	public class PersistStore : IPersistBase
	{
		public const int CurrentVersion = 2;
		public const int AllContents = -1;
		const int Magic = 0x58465444;

		sealed class Node
		{
			public string Type;
			public string Ref;
			public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
			public List<object> Items;
		}

		readonly bool saving;
		readonly Stack<Node> path = new Stack<Node>();
		readonly Dictionary<object, bool> written = new Dictionary<object, bool>(ReferenceComparer.Instance);
		int fileVersion = CurrentVersion;
		ObjFlags flags;
		int contents = AllContents;

		public Func<object, string> GetReference;
		public Func<string, object> ResolveReference;

		public PersistStore(bool saving)
		{
			this.saving = saving;
			path.Push(new Node());
		}

		public bool Saving { get { return saving; } }
		public int FileVersion { get { return fileVersion; } set { fileVersion = value; } }
		public ObjFlags Flags { get { return flags; } set { flags = value; } }
		public int FileContents { get { return contents; } set { contents = value; } }

		Node Current { get { return path.Peek(); } }

		bool TryRead(string name, out object stored)
		{
			return Current.Values.TryGetValue(name, out stored);
		}

		void SerializeScalar<T>(string name, ref T value, T defaultValue, Func<string, T> parse, Func<T, string> format)
		{
			if (saving)
			{
				if (!EqualityComparer<T>.Default.Equals(value, defaultValue))
					Current.Values[name] = format(value);
				return;
			}
			object stored;
			value = TryRead(name, out stored) && stored is string ? parse((string)stored) : defaultValue;
		}

		public void Serialize(string name, ref bool value, bool defaultValue)
		{
			SerializeScalar(name, ref value, defaultValue, bool.Parse, v => v.ToString());
		}

		public void Serialize(string name, ref int value, int defaultValue)
		{
			SerializeScalar(name, ref value, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture), v => v.ToString(CultureInfo.InvariantCulture));
		}

		public void Serialize(string name, ref double value, double defaultValue)
		{
			SerializeScalar(name, ref value, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture), v => v.ToString("R", CultureInfo.InvariantCulture));
		}

		// No default: a null string is not written, a missing one leaves the value as it is.
		public void Serialize(string name, ref string value)
		{
			if (saving)
			{
				if (value != null)
					Current.Values[name] = value;
				return;
			}
			object stored;
			if (TryRead(name, out stored) && (stored == null || stored is string))
				value = (string)stored;
		}

		public object Serialize(string name, Enum value, Enum defaultValue)
		{
			Type type = value != null ? value.GetType() : defaultValue.GetType();
			if (saving)
			{
				if (!Equals(value, defaultValue))
					Current.Values[name] = value.ToString();
				return value;
			}
			object stored;
			return TryRead(name, out stored) && stored is string ? Enum.Parse(type, (string)stored) : defaultValue;
		}

		// No default: a missing name leaves the value as it is.
		public object Serialize(string name, object value)
		{
			return Serialize(name, value, null, ObjFlags.NoDefaultValue);
		}

		public object Serialize(string name, object value, object defaultValue)
		{
			if (value is Enum || defaultValue is Enum)
				return Serialize(name, (Enum)(value ?? defaultValue), (Enum)(defaultValue ?? value));
			return Serialize(name, value, defaultValue, ObjFlags.None);
		}

		public object Serialize(string name, object value, object defaultValue, ObjFlags objFlags)
		{
			if (saving)
			{
				if (value != null && !Equals(value, defaultValue))
					Current.Values[name] = Write(value, objFlags);
				return value;
			}
			object stored;
			if (!TryRead(name, out stored))
				return (objFlags & (ObjFlags.NoDefaultValue | ObjFlags.Optional)) != 0 ? value : defaultValue;
			try
			{
				return Read(stored, value, objFlags);
			}
			catch (Exception e) when ((objFlags & ObjFlags.ShowError) == 0 && !(e is OutOfMemoryException))
			{
				if ((objFlags & ObjFlags.ShowWarning) != 0)
					Trace.WriteLine("Persistence: '" + name + "' not restored: " + e.Message);
				return value ?? defaultValue;
			}
		}

		static bool IsScalar(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Color) || t == typeof(TimeSpan);
		}

		static string FormatScalar(object v)
		{
			return TypeDescriptor.GetConverter(v.GetType()).ConvertToInvariantString(v);
		}

		static object ParseScalar(Type t, string s)
		{
			return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(s);
		}

		static string TypeName(Type t)
		{
			return t.FullName + ", " + t.Assembly.GetName().Name;
		}

		object Write(object value, ObjFlags objFlags)
		{
			if (value == null)
				return null;
			Type type = value.GetType();
			if (IsScalar(type))
				return new Node { Type = TypeName(type), Ref = FormatScalar(value) };
			string reference = GetReference != null ? GetReference(value) : null;
			if (reference != null || (objFlags & ObjFlags.ReferencedObject) != 0)
				return new Node { Ref = reference ?? "" };
			Node node = new Node { Type = TypeName(type) };
			written[value] = true;
			if (value is Array)
			{
				node.Items = new List<object>();
				foreach (object item in (Array)value)
					node.Items.Add(Write(item, ObjFlags.None));
				return node;
			}
			path.Push(node);
			try
			{
				IPersistable persistable = value as IPersistable;
				if (persistable != null)
					persistable.Serialize(true, this);
				else
					foreach (PropertyInfo p in SimpleProperties(type))
					{
						object v = p.GetValue(value, null);
						if (v != null)
							node.Values[p.Name] = FormatScalar(v);
					}
			}
			finally
			{
				path.Pop();
			}
			// Lists persist their items themselves: each item by its type.
			IList list = value as IList;
			if (list != null)
			{
				node.Items = new List<object>();
				foreach (object item in list)
					node.Items.Add(Write(item, ObjFlags.None));
			}
			return node;
		}

		static IEnumerable<PropertyInfo> SimpleProperties(Type type)
		{
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsScalar(p.PropertyType))
					yield return p;
		}

		// By "full name, assembly name"; else the first loaded assembly that has the full name.
		public static Type FindType(string typeName)
		{
			Type type = Type.GetType(typeName, false);
			if (type != null)
				return type;
			string fullName = typeName.Split(',')[0].Trim();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if ((type = a.GetType(fullName, false)) != null)
					return type;
			throw new TypeLoadException("Type not found: " + typeName);
		}

		object Read(object stored, object existing, ObjFlags objFlags)
		{
			Node node = stored as Node;
			if (node == null)
				return null;
			if (node.Type == null)
				return ResolveReference != null && node.Ref != "" ? ResolveReference(node.Ref) : existing;
			Type type = FindType(node.Type);
			if (IsScalar(type))
				return ParseScalar(type, node.Ref);
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, node.Items.Count);
				Array old = existing as Array;
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Read(node.Items[i], old != null && i < old.Length ? old.GetValue(i) : null, ObjFlags.None), i);
				return array;
			}
			// Into the object given when it is of the saved type (or always, for embedded objects), else into a new one.
			object target = existing != null && (existing.GetType() == type || (objFlags & ObjFlags.EmbeddedSerialization) != 0) ? existing : Activator.CreateInstance(type, true);
			path.Push(node);
			try
			{
				IPersistable persistable = target as IPersistable;
				if (persistable != null)
					persistable.Serialize(false, this);
				else
					foreach (PropertyInfo p in SimpleProperties(target.GetType()))
					{
						object v;
						if (node.Values.TryGetValue(p.Name, out v) && v is string)
							p.SetValue(target, ParseScalar(p.PropertyType, (string)v), null);
					}
			}
			finally
			{
				path.Pop();
			}
			IList list = target as IList;
			if (list != null && node.Items != null)
			{
				list.Clear();
				foreach (object item in node.Items)
					list.Add(Read(item, null, ObjFlags.None));
			}
			return target;
		}

		// Whether an object was already written in this store (a part of one saved before).
		public bool WasWritten(object value)
		{
			return written.ContainsKey(value);
		}

		// Top-level records, in the order written: each an object under its name.
		public object Write(string name, object value)
		{
			return Serialize(name, value, null, ObjFlags.None);
		}

		public object Read(string name, object existing)
		{
			return Serialize(name, existing, null, ObjFlags.NoDefaultValue);
		}

		public IEnumerable<string> Names
		{
			get { return new List<string>(Current.Values.Keys); }
		}

		public string GetTypeName(string name)
		{
			object stored;
			return TryRead(name, out stored) && stored is Node ? ((Node)stored).Type : null;
		}

		public void Save(Stream stream)
		{
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(Magic);
			w.Write(fileVersion);
			w.Write((int)flags);
			w.Write(contents);
			WriteValue(w, path.ToArray()[path.Count - 1]);
			w.Flush();
		}

		public static PersistStore Load(Stream stream)
		{
			BinaryReader r = new BinaryReader(stream);
			if (r.ReadInt32() != Magic)
				throw new InvalidDataException("Not a chart file.");
			PersistStore store = new PersistStore(false);
			store.fileVersion = r.ReadInt32();
			store.flags = (ObjFlags)r.ReadInt32();
			store.contents = r.ReadInt32();
			store.path.Clear();
			store.path.Push((Node)ReadValue(r));
			return store;
		}

		static void WriteValue(BinaryWriter w, object v)
		{
			if (v == null)
			{
				w.Write((byte)0);
				return;
			}
			string s = v as string;
			if (s != null)
			{
				w.Write((byte)1);
				w.Write(s);
				return;
			}
			Node n = (Node)v;
			w.Write((byte)2);
			w.Write(n.Type ?? "");
			w.Write(n.Ref ?? "");
			w.Write(n.Values.Count);
			foreach (KeyValuePair<string, object> kv in n.Values)
			{
				w.Write(kv.Key);
				WriteValue(w, kv.Value);
			}
			w.Write(n.Items != null ? n.Items.Count : -1);
			if (n.Items != null)
				foreach (object item in n.Items)
					WriteValue(w, item);
		}

		static object ReadValue(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 0:
					return null;
				case 1:
					return r.ReadString();
			}
			string type = r.ReadString();
			Node n = new Node { Type = type.Length > 0 ? type : null, Ref = r.ReadString() };
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = r.ReadString();
				n.Values[key] = ReadValue(r);
			}
			int items = r.ReadInt32();
			if (items >= 0)
			{
				n.Items = new List<object>(items);
				for (int i = 0; i < items; i++)
					n.Items.Add(ReadValue(r));
			}
			return n;
		}

		sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			bool IEqualityComparer<object>.Equals(object x, object y) { return ReferenceEquals(x, y); }
			int IEqualityComparer<object>.GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
