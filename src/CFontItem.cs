#region Using Directives..

using System;
using System.Drawing;

#endregion Using Directives..

namespace ZenbeFen.WinForms.Configuration
{
	/// <summary>
	/// Contains font configuration item.
	/// </summary>
	public class CFontItem : CConfigurationItem
	{
		private Font _fntValue;

		#region Constructors..
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="strName">Font Name.</param>
		/// <param name="fntValue">Font.</param>
		public CFontItem(string strName, Font fntValue) : base(strName)
		{
			// The font is stored as passed, not cloned. Disposing it elsewhere affects this item.
			if (fntValue == null) {
				throw new ArgumentNullException("fntValue");
			}
			_fntValue = fntValue;
		}
		#endregion Constructors..

		#region Public Properties..
		/// <summary>
		/// Font.
		/// </summary>
		public Font Value
		{
			get
			{
				return _fntValue;
			}
		}
		#endregion Public Properties..
	}
}
