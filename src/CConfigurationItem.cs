/*
 * Base of the configuration entries. It fixes a name at construction and refuses a null or empty
 * one, because collections file their items under this name as the hashtable key.
 */
using System;

namespace ZenbeFen.WinForms.Configuration
{
    public abstract class CConfigurationItem
    {
        #region Instance fields

        protected string _strName;

        #endregion

        #region Public constructors

        public CConfigurationItem(string strName)
        {
            if (CConfigHelper.IsNullOrEmptyString(strName))
            {
                throw new ArgumentNullException("strName");
            }

            _strName = strName;
        }

        #endregion

        #region Public properties

        public string Name
        {
            get
            {
                return _strName;
            }
        }

        #endregion
    }
}
