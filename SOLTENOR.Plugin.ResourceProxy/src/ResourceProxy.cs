/*
 * Reads typed values from the running Forms application's resource dictionary and converts each
 * with Convert.ChangeType. When a key is absent, it prints a framed block through the resolved
 * logger service.
 */
using System;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.ResourceProxy
{
	using SOLTENOR.PluginFramework.BaseContracts;

	using Xamarin.Forms;

	public class ResourceProxy : SOLTENORPluginClass, IResourceProxy
	{
		[Obsolete("please use T GetResource<T>(string key, T defaultValue) instead.")]
		public T GetResource<T>(string name)
		{
			object value;
			if (!Application.Current.Resources.TryGetValue(name, out value))
			{
				var logger = Soltenor.Resolve<ILoggerService>();
				logger.Print("==============ERROR=============");
				logger.Print("VALUE MISSING FROM FORMSAPP XAML");
				logger.Print("Missing Value Key : " + name);
				logger.Print("Missing Value Type: " + typeof(T));
				logger.Print("==============ERROR=============");
			}

			// Runs whether or not the key was found. A found value is converted to T; for example,
			// a stored int 5 read as double gives 5.0.
			var output = (T)Convert.ChangeType(value, typeof(T));
			return output;
		}

		public T GetResource<T>(string key, T defaultValue)
		{
			object resource;
			if (Application.Current.Resources.TryGetValue(key, out resource))
			{
				return (T)Convert.ChangeType(resource, typeof(T));
			}

			// The logger is resolved only on a miss. The default is returned without conversion.
			var logger = Soltenor.Resolve<ILoggerService>();
			logger.Print("==============WARNING============");
			logger.Print("VALUE MISSING FROM FORMSAPP XAML");
			logger.Print("Missing Value Key : " + key);
			logger.Print("Missing Value Type: " + typeof(T));
			logger.Print("Default Value Used: " + defaultValue);
			logger.Print("==============WARNING============");

			return defaultValue;
		}
	}
}
