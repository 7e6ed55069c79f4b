/*
 * Holds one named colour setting for a configuration collection. The base class refuses a null or
 * empty name, and this constructor refuses Color.Empty with ArgumentNullException, so Value never
 * returns Color.Empty.
 */
using System.Drawing;

namespace ZenbeFen.WinForms.Configuration
{
    public class CColorItem : CConfigurationItem
    {
        #region Instance fields

        private Color _clrValue;

        #endregion

        #region Public constructors

        public CColorItem(string strName, Color clrValue)
            : base(strName)
        {
            if (clrValue == Color.Empty)
            {
                throw new System.ArgumentNullException("clrValue");
            }

            _clrValue = clrValue;
        }

        #endregion

        #region Public properties

        public Color Value
        {
            get
            {
                return _clrValue;
            }
        }

        #endregion
    }
}
