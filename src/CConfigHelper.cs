/*
 * Static holder of the constants the configuration parser shares: the namespace its elements must
 * carry, the date-time format, the hex colour pattern, and the default font size and unit. It also
 * has a null-or-empty string test.
 */
namespace ZenbeFen.WinForms.Configuration
{
    internal sealed class CConfigHelper
    {
        #region Private constructors

        private CConfigHelper()
        {
        }

        #endregion

        #region Public properties

        public static string KnownConfigurationXmlNamespace
        {
            get
            {
                return "http://www.zenbefen.biz/2007/UIConfiguration";
            }
        }

        public static string KnownDateTimeFormat
        {
            get
            {
                // The backslash makes T a literal separator, so ParseExact accepts only the full
                // form with a T between the date and a seconds-precision time.
                return "yyyy-MM-dd\\THH:mm:ss";
            }
        }

        public static string ColorValuePattern
        {
            get
            {
                return "#[0-9A-Fa-f]{6}";
            }
        }

        public static float DefaultFontSize
        {
            get
            {
                return 8.25F;
            }
        }

        public static System.Drawing.GraphicsUnit DefaultFontUnit
        {
            get
            {
                return System.Drawing.GraphicsUnit.Point;
            }
        }

        #endregion

        #region Public static methods

        public static bool IsNullOrEmptyString(string strValue)
        {
            return strValue == null || strValue == string.Empty;
        }

        #endregion
    }
}
