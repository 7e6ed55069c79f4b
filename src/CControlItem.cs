#region Using Directives..

using System;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Security.Policy;

#endregion Using Directives..

namespace ZenbeFen.WinForms.Configuration
{
	/// <summary>
	/// Contains control configuration item.
	/// </summary>
	public class CControlItem : CConfigurationItem
	{
		private string _strClass;
		private string _strAssembly;

		#region Constructors..
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="strName">Control Name.</param>
		/// <param name="strClass">Class Name.</param>
		/// <param name="strAssembly">Assembly.</param>
		public CControlItem(string strName, string strClass, string strAssembly) : base(strName)
		{
			// Both names are checked here, so CreateInstance always has a class and an assembly to
			// work with.
			if (CConfigHelper.IsNullOrEmptyString(strClass)) {
				throw new ArgumentNullException("strClass");
			}
			if (CConfigHelper.IsNullOrEmptyString(strAssembly)) {
				throw new ArgumentNullException("strAssembly");
			}
			_strClass = strClass;
			_strAssembly = strAssembly;
		}
		#endregion Constructors..

		#region Public Properties..
		/// <summary>
		/// Class Name.
		/// </summary>
		public string Class
		{
			get
			{
				return _strClass;
			}
		}
		/// <summary>
		/// Assembly.
		/// </summary>
		public string Assembly
		{
			get
			{
				return _strAssembly;
			}
		}
		#endregion Public Properties..

		#region Public Methods..
		/// <summary>
		/// Creates instance.
		/// </summary>
		/// <param name="arrSearchPaths">Array of string representations of the paths where the assembly should be searched if the assembly defined in .config file not found.</param> 
		/// <returns>Reference to the created instance.</returns>
		public object CreateInstance(string[] arrSearchPaths)
		{
			// Ignores the case of the class name and passes no binder, arguments or culture, so
			// the parameterless constructor is used.
			return this.CreateInstance(arrSearchPaths, true, BindingFlags.Default, null, null, null, null, null, null);
		}

		/// <summary>
		/// Creates instance.
		/// </summary>
		/// <param name="arrSearchPaths">Array of string representations of the paths where the assembly should be searched if the assembly defined in .config file not found.</param> 
		/// <param name="arrArgs">Array of arguments that match in number, order, and type the parameters of the constructor to invoke.</param>
		/// <returns>Reference to the created instance.</returns>
		public object CreateInstance(string[] arrSearchPaths, object[] arrArgs)
		{
			return this.CreateInstance(arrSearchPaths, true, BindingFlags.Default, null, arrArgs, null, null, null, null);
		}

		/// <summary>
		/// Creates instance.
		/// </summary>
		/// <param name="arrSearchPaths">Array of string representations of the paths where the assembly should be searched if the assembly defined in .config file not found.</param> 
		/// <param name="bIgnoreCase">A Boolean value indicating whether to ignore the case of the type name.</param>
		/// <param name="arrArgs">Array of arguments that match in number, order, and type the parameters of the constructor to invoke.</param>
		/// <returns>Reference to the created instance.</returns>
		public object CreateInstance(string[] arrSearchPaths, bool bIgnoreCase, object[] arrArgs)
		{
			return this.CreateInstance(arrSearchPaths, bIgnoreCase, BindingFlags.Default, null, arrArgs, null, null, null, null);
		}

		/// <summary>
		/// Creates instance.
		/// </summary>
		/// <param name="arrSearchPaths">Array of string representations of the paths where the assembly should be searched if the assembly defined in .config file not found.</param> 
		/// <param name="bIgnoreCase">A Boolean value indicating whether to ignore the case of the type name.</param>
		/// <param name="enBindingFlags">A combination of zero or more bit flags that affect the search for typeName.</param>
		/// <param name="pBinder">An object that enables the binding, coercion of argument types, invocation of members, and retrieval of MemberInfo objects.</param>
		/// <param name="arrArgs">Array of arguments that match in number, order, and type the parameters of the constructor to invoke.</param>
		/// <param name="pCulture">Used to govern the coercion required when binding parameter types to signature types.</param>
		/// <param name="arrActivationAttributes">An array of one or more attributes that can participate in activation.</param>
		/// <param name="evdSecurityInfo">Evidence used for loading the assembly.</param>
		/// <param name="evdLoadAssembly">Not used.</param>
		/// <returns>Reference to the created instance.</returns>
		public object CreateInstance(string[] arrSearchPaths, bool bIgnoreCase, BindingFlags enBindingFlags, Binder pBinder, object[] arrArgs, CultureInfo pCulture, object[] arrActivationAttributes, Evidence evdSecurityInfo, Evidence evdLoadAssembly)
		{
			// Stays null when no file is found in any location, so callers must check the result.
			object objResult = null;
			string strAssembly = this.Assembly;

			//Load Assembly, if failed then reload, itterating into
			//specified in configuration location and the EXE location

			bool bLoaded = false;
			// A relative path is resolved against the process's current directory; an existing
			// file there is used as is.
			if (File.Exists(strAssembly)) {
				bLoaded = true;
			}
			else {
				//Add extension if it's missed
				if (!Path.HasExtension(strAssembly)) {
					// ".dll" is added only when the name has no extension, and later steps keep
					// it: "Grid" becomes "Grid.dll" here, and the other folders are searched for
					// "Grid.dll".
					strAssembly += ".dll";
					if (File.Exists(strAssembly)) {
						bLoaded = true;
					}
				}
				// Find assembly in the assembly executable location
				if (!bLoaded) {
					// This is the folder of the library holding this class, not the working
					// directory. Only the file name is kept, so folders in the configured path are
					// dropped.
					string strExecutingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
					string strFilename = Path.GetFileName(strAssembly);
					strAssembly = Path.Combine(strExecutingDirectory, strFilename);
					if (File.Exists(strAssembly)) {
						bLoaded = true;
					}
				}
				// Find the assembly in additinal locations
				if (!bLoaded) {
					string strFilename = Path.GetFileName(strAssembly);
					// The search folders are read only after the steps above fail. They are tried
					// in array order, and the first folder holding the file wins.
					foreach(string strSearchPath in arrSearchPaths) {
						strAssembly = Path.Combine(strSearchPath, strFilename);
						if (File.Exists(strAssembly)) {
							bLoaded = true;
							break;
						}
					}
				}
			}

			if (bLoaded) {
				Assembly pAssembly = System.Reflection.Assembly.LoadFrom(strAssembly, evdSecurityInfo);
				if (pAssembly != null) {
					// Assembly.CreateInstance returns null when the class is not found. Exceptions
					// from the constructor reach the caller.
					objResult = pAssembly.CreateInstance(this.Class, bIgnoreCase, enBindingFlags, pBinder, arrArgs, pCulture, arrActivationAttributes);
				}
			}
			return objResult;
		}
		#endregion Public Methods..
	}
}
