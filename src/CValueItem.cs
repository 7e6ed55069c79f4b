/*
 * Holds a named configuration value together with its type code. The constructor rejects codes
 * outside the allowed list, null values and values whose runtime type code differs, so TypeCode
 * and Value always agree for the item's lifetime.
 */
#region Using Directives..

using System;

#endregion Using Directives..

namespace ZenbeFen.WinForms.Configuration
{
	/// <summary>
	/// Contains value configuration item.
	/// </summary>
	public class CValueItem : CConfigurationItem
	{
		private TypeCode _enTypeCode;
		private object _oValue;
		/// <summary>
		/// Char, Object, DBNull and Empty are not in this list, so the constructor throws for those
		/// codes.
		/// </summary>
		private readonly TypeCode[] _caAllowedTypeCodes = new TypeCode[] { TypeCode.Boolean, TypeCode.Byte, TypeCode.DateTime, TypeCode.Decimal, TypeCode.Double, TypeCode.Int16, TypeCode.Int32, TypeCode.Int64, TypeCode.SByte, TypeCode.Single, TypeCode.String, TypeCode.UInt16, TypeCode.UInt32, TypeCode.UInt64 };

		#region Constructors..
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="oValue">Value.</param>
		public CValueItem(string strName, TypeCode enTypeCode, object oValue) : base(strName)
		{
			if (Array.IndexOf(_caAllowedTypeCodes, enTypeCode) < 0) {
				throw new ArgumentException(String.Format("The value '{0}' is not allowed.", enTypeCode), "enTypeCode");
			}

			if (oValue == null) {
				throw new ArgumentNullException("oValue");
			}

			// The match is exact, with no widening: passing TypeCode.Int64 with a boxed int 5
			// throws because the value's code is Int32.
			TypeCode enValueTypeCode = Type.GetTypeCode(oValue.GetType());
			if (enValueTypeCode != enTypeCode) {
				throw new ArgumentException(String.Format("The value has different type '{0}' as defined by enTypeCode parameter: '{1}'.", enTypeCode, enValueTypeCode), "oValue");
			}

			_enTypeCode = enTypeCode;
			_oValue = oValue;
		}
		#endregion Constructors..

		#region Public Properties..
		/// <summary>
		/// Type Code.
		/// </summary>
		public TypeCode TypeCode
		{
			get
			{
				return _enTypeCode;
			}
		}
		/// <summary>
		/// Value.
		/// </summary>
		public object Value
		{
			get
			{
				return _oValue;
			}
		}
		#endregion Public Properties..
	}
}
