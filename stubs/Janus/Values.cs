// A stand-in for the Janus Windows Forms controls (no package serves them): value conversion and
// the bound data's lists, for the GridEX stand-in.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace Janus.Windows.Common
{
	internal static class Values
	{
		/// <summary>Converts a value (a typed text among them) to the type; throws when it does not convert.</summary>
		public static object ConvertTo(object value, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull || type.IsInstanceOfType(value)) return value;
			if (value is string) return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.CurrentCulture, (string)value);
			return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
		}

		/// <summary>Compares a to b taken as a's type; null when they do not compare.</summary>
		public static int? Compare(object a, object b)
		{
			if (a == null || a is DBNull || b == null) return null;
			try
			{
				IComparable x = a as IComparable;
				return x == null ? (a.Equals(b) ? 0 : (int?)null) : x.CompareTo(ConvertTo(b, a.GetType()));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static string ToInvariant(object value)
		{
			return value == null ? "" : TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
		}

		public static object FromInvariant(string text, string typeName)
		{
			Type type = typeName.Length == 0 ? null : Type.GetType(typeName);
			return type == null ? null : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}
	}
}

namespace Janus.Windows.GridEX.DataObjects
{
	/// <summary>The child rows of a DataRelation for a parent row.</summary>
	internal class DataRelationInfo
	{
		public DataRelationInfo(DataRelation relation) { Relation = relation; }

		public DataRelation Relation { get; private set; }

		public IList GetChildren(object parent)
		{
			DataRowView view = parent as DataRowView;
			return view == null ? (IList)new object[0] : view.CreateChildView(Relation);
		}

		/// <summary>The list that a data source and member bind to.</summary>
		public static IList GetList(object dataSource, string dataMember)
		{
			return dataSource == null ? null : ListBindingHelper.GetList(dataSource, dataMember ?? "") as IList;
		}
	}
}
