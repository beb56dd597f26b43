using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Marks a stored property that holds personal or test data: the local stores keep it encrypted through
    /// ICryptoToolsService.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SecureAttribute : Attribute
    {
        public SecureAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        /// <summary>
        /// Runs a store's write on a copy of the item with its [Secure] values encrypted, so readers of the item never
        /// see them encrypted; what the write sets on the copy (its id) is copied back.
        /// </summary>
        public static async Task WhileEncryptedAsync<T>(T item, Func<T, Task> write)
        {
            var crypto = Soltenor.Resolve<ICryptoToolsService>();
            var columns = item.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && !p.IsDefined(typeof(IgnoreAttribute))).ToList();
            var copy = (T)Activator.CreateInstance(item.GetType());
            foreach (var column in columns)
                column.SetValue(copy, column.GetValue(item));
            Transform(copy, crypto.Encrypt);
            await write(copy).ConfigureAwait(false);
            foreach (var column in columns.Where(p => !p.IsDefined(typeof(SecureAttribute))))
                column.SetValue(item, column.GetValue(copy));
        }

        /// <summary>
        /// Decrypts the [Secure] values of rows read from a store.
        /// </summary>
        public static List<T> Decrypted<T>(List<T> items)
        {
            var crypto = Soltenor.Resolve<ICryptoToolsService>();
            foreach (var item in items)
                Transform(item, crypto.Decrypt);
            return items;
        }

        private static void Transform(object item, Func<string, string> transform)
        {
            foreach (var property in item.GetType().GetProperties().Where(p => p.IsDefined(typeof(SecureAttribute))))
            {
                var value = (string)property.GetValue(item);
                if (value != null)
                    property.SetValue(item, transform(value));
            }
        }
    }
}
