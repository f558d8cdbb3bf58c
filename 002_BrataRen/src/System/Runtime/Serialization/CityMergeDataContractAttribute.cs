/*
 * Declares DataContract, DataMember and EnumMember attributes in the System.Runtime.Serialization
 * namespace. They only hold settings for marked types, fields, properties and enum members, with
 * no logic of their own. Each attribute can appear at most once per target and is not inherited by
 * subclasses.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.Serialization
{
	/// <summary>
	/// The DataContract is a way to ensure that serialization is not rendered invalid when you change your classes.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1513:ClosingCurlyBracketMustBeFollowedByBlankLine", Justification = "Reviewed. Suppression is OK here.")]
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
	public sealed class DataContractAttribute : Attribute
	{
		public DataContractAttribute() :
			base()
		{
		}

		/// <summary>
		/// Null unless set in the attribute usage.
		/// </summary>
		public string Name { get; set; }

		//! Namespace for serialization context.
		public string Namespace { get; set; }

		/// <summary>
		/// False unless set.
		/// </summary>
		public bool IsReference { get; set; }
	}

	//! Allowed values are properties and fields
	//! \sa: http://msdn.microsoft.com/en-us/library/system.attributetargets.aspx
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class DataMemberAttribute : Attribute
	{
		/// <summary>
		/// Defaults to true, so EmitDefaultValue is true when not given.
		/// </summary>
		private bool emit_default = true;
		private bool is_required;
		/// <summary>
		/// Defaults to -1 when Order is not set.
		/// </summary>
		private int order = -1;
		private string name;

		public DataMemberAttribute() :
			base()
		{
		}

		public bool EmitDefaultValue
		{
			get { return this.emit_default; }
			set { this.emit_default = value; }
		}

		public bool IsRequired
		{
			get { return this.is_required; }
			set { this.is_required = value; }
		}

		public string Name
		{
			set { this.name = value; }
			get { return this.name; }
		}

		public int Order
		{
			get { return this.order; }
			set { this.order = value; }
		}
	}

	/// <summary>
	/// Only enum fields can carry this attribute. Value is null unless set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class EnumMemberAttribute : Attribute
	{
		public EnumMemberAttribute() :
			base()
		{
		}

		//! Enumeration member value.
		public string Value { get; set; }
	}
}
