using System.Reflection;
using System;
using System.IO;
using System.Windows;

namespace DispManager.Components.Helper
{
	static internal class MyAssemblyInfo
	{
		public static string ProductName()
		{
			Assembly curAssembly = Assembly.GetEntryAssembly();

			Type attType = typeof(AssemblyProductAttribute);
			object[] attributes = curAssembly.GetCustomAttributes(attType, false);
			AssemblyProductAttribute productAttribute = attributes[0] as AssemblyProductAttribute;
			if (productAttribute != null)
				return productAttribute.Product;

			throw new InvalidOperationException("productAttribute");
		}

		public static string ApplicationDataPath()
		{
			// Gets the data path for application settings
			// Example: 
			// C:\Users\<User>\AppData\Local\<Company>\<Assembly>\<version>

			Assembly curAssembly = Assembly.GetEntryAssembly();
			AssemblyName assName = curAssembly.GetName();

			Type attType = typeof(AssemblyCompanyAttribute);
			object[] attributes = curAssembly.GetCustomAttributes(attType, false);
			AssemblyCompanyAttribute companyAttribute = attributes[0] as AssemblyCompanyAttribute;

			string path = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			path += "\\" + companyAttribute.Company;
			path += "\\" + assName.Name;
			path += "\\" + assName.Version.ToString();
			return path;
		}


		/// <summary>
		/// Gets the data path for product specific settings
		/// Example:
		/// C:\Users\<User>\AppData\Local\<Company>\<Product>\<version>
		/// </summary>
		/// <returns> data path</returns>
		public static string ProductDataPath()
		{		
			Assembly curAssembly = Assembly.GetEntryAssembly();
			AssemblyName assName = curAssembly.GetName();

			Type attType = typeof(AssemblyCompanyAttribute);
			object[] attributes = curAssembly.GetCustomAttributes(attType, false);
			AssemblyCompanyAttribute companyAttribute = attributes[0] as AssemblyCompanyAttribute;

			attType = typeof(AssemblyProductAttribute);
			attributes = curAssembly.GetCustomAttributes(attType, false);
			AssemblyProductAttribute productAttribute = attributes[0] as AssemblyProductAttribute;

			string path = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			path += "\\" + companyAttribute.Company;
			path += "\\" + productAttribute.Product;
		    path += "\\" + assName.Version.ToString();
			return path;
		}

		public static string ExecutionPath()
		{
			string executionPath = System.IO.Path.GetDirectoryName(Application.ResourceAssembly.Location);
			return executionPath;
		}
	}
}
